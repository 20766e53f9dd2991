/*
 * Reflection helpers for locating an attribute's position on a property and reading a property's
 * value with its underlying type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    public static class PropertyInfoExtencion
    {
        /// <summary>
        /// Returns the index, in the array from GetCustomAttributes(true), of the first attribute
        /// whose exact type equals attrTyp, or -1 when there is none. Example: [AttrRequerido,
        /// AttrLongitudMax] queried with typeof(AttrLongitudMax) gives 1. Subclasses do not match.
        /// </summary>
        public static int GetCustumIndexAttr(this PropertyInfo propiedad, Type attrTyp)
        {
            int retorno = -1;

            List<object> attrList = propiedad.GetCustomAttributes(true).ToList();

            if (attrList != null && attrList.Any())
            {
                int indx = 0;
                foreach (object attr in attrList)
                {
                    if (attr.GetType().Equals(attrTyp))
                    {
                        retorno = indx;
                        break;
                    }
                    indx++;
                }
            }

            return retorno;
        }

        public static KeyValuePair<Type, object> GetValorTipo(this PropertyInfo campo, object parametros)
        {
            Type tipoClase = null;
            dynamic valor = null;

            tipoClase = campo.PropertyType;
            valor = campo.GetValue(parametros, null);

            // For a generic type, the first type argument replaces it, e.g. int? gives int and
            // List<string> gives string. The value is still the property's own value, read from
            // parametros.
            if (tipoClase.IsGenericType)
            {
                tipoClase = campo.PropertyType.GetGenericArguments()[0];
            }

            return new KeyValuePair<Type, object>(tipoClase, valor);
        }
    }
}
