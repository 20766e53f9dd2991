using System;
using System.Reflection;
using PrileTia.Utilidades.Generales.Atributos;

namespace PrileTia.Utilidades.Generales.Extenciones {
    /// <summary>
    /// Clase de apoyo para enumeraciones.
    /// </summary>
    public static class EnumExtensions {
        
        /// <summary>
        /// Determina si el objeto cuenta con el atributo especificado, en caso
        /// afirmativo el resultado estará completo, en caso contrario el resultado
        /// estará indefinido.
        /// </summary>
        /// <param name="value">Objeto a evaluar.</param>
        /// <typeparam name="T">Tipo de atributo a evaluar.</typeparam>
        /// <returns>
        /// Retorna el objeto Attribute requerido.
        /// </returns>
        public static T GetAttribute<T>(this Enum value) where T : Attribute {
            var type = value.GetType();
            // Looks up the field whose name matches ToString. For a combined or undefined value
            // there is no such member, so indexing [0] throws.
            var memInfo = type.GetMember(value.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        /// <summary>
        /// Evalúa si grupo endoso resulta con la opción de poner el valor de prima en valor cero
        /// </summary>
        /// <param name="value">Objeto que representa al atributo.</param>
        /// <returns>Verdadero o falso.</returns>
        public static bool aplicaPvCero(this Enumeraciones.GRUPO_ENDOSO value)
        {
            // A group without the AplicaPvCero attribute does not apply the zero-premium option.
            var attribute = value.GetAttribute<AplicaPvCero>();
            return attribute != null ? attribute.snSetPvCero : false;
        }


        /// <summary>
        /// Returns true when the endorsement group value has an attribute of type T, regardless of
        /// what the attribute holds.
        /// </summary>
        public static bool aplicaAtributo<T>(this Enumeraciones.GRUPO_ENDOSO value) where T : Attribute
        {
            var attribute = value.GetAttribute<T>();
            if(attribute != null)
            {
                return true;
            }
            return false;
        }
    }
}
