using System;
using System.Collections.Generic;
using System.Linq;
using PrileTia.Utilidades.Generales.Atributos;
using System.Reflection;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    /// <summary>
    /// AttributeExtencion
    /// </summary>
    public static class AttributeExtencion
    {
        /// <summary>
        /// Método General para obtener los valores de una propiedad del atributo configurado en una clase generica
        /// </summary>
        /// <typeparam name="T">Clase generica de donde se obtendran las propiedas</typeparam>
        /// <typeparam name="Tattr">Clase del atributo que contiene las propieades</typeparam>
        /// <returns>Retorna la property de la clase T y el valor del Atributo Tattr</returns>
        public static List<KeyValuePair<string, string>> GetValoresParametro<T, Tattr>()
            where T : class
            where Tattr : System.Attribute
        {
            // Every public property is listed; those without the attribute use their own name as
            // the value.
            List<KeyValuePair<string, string>> valoresNombre = new List<KeyValuePair<string, string>>();

            Type tipo = typeof(T);

            System.Type tipoattr = typeof(Tattr);

            PropertyInfo[] properties = tipo.GetProperties();

            foreach (PropertyInfo property in properties)
            {
                string valor = (property.Name);

                // Inherited attributes are included; only the first instance found is used.
                if (property.GetCustomAttributes(tipoattr, true).Any())
                {
                    dynamic atributoParametro = property.GetCustomAttributes(tipoattr, true)[0];

                    // Late-bound read: the attribute must expose a member called valor, else a
                    // runtime binder exception is thrown.
                    valor = atributoParametro.valor;
                }

                valoresNombre.Add(new KeyValuePair<string, string>(property.Name, valor));
            }

            return valoresNombre;
        }

        /// <summary>
        /// Metodo que me realiza un marchar de el atributo propiedad enviado por parámetro 
        /// con la que se encuentra en la clase
        /// </summary>
        /// <typeparam name="T">Tipo de la clase que se validara</typeparam>
        /// <typeparam name="Tattr">Atributo con el cual se realizara el marchar</typeparam>
        /// <param name="obj">Objeto de la clase T</param>
        /// <returns>Retorna una lista de los parámetros de la clase T con la comparación del atributo Tattr</returns>
        public static List<KeyValuePair<string, string>> GetValoresParametro<T, Tattr>(this T obj)
            where T : class
            where Tattr : System.Attribute
        {
            // The instance only selects T; its data is never read.
            return AttributeExtencion.GetValoresParametro<T, Tattr>();
        }

        /// <summary>
        /// Método general para obtener los valores de un attributo de una clase genérica y retorna un CLR de la propiedad y el valor de la propiedad en el attributo dado
        /// </summary>
        /// <typeparam name="T">Clase genérica donde se desea retotnar la CLR</typeparam>
        /// <param name="Tattr">Nombre del attr a buscar en la clase @T</param>
        /// /// <param name="binding">Indica si se desea retornar en la llave del diccionario el PropertyInfo.Name de la clase T </param>
        /// <returns>Retorna la property de la clase T y el valor del Atributo @Tattr</returns>
        public static List<KeyValuePair<PropertyInfo, string>> GetValoresCustumAttributosInfo(this System.Type Tin, System.Type Tattr, bool bindingPropiedad = true)
        {
            List<KeyValuePair<PropertyInfo, string>> valoresNombre = new List<KeyValuePair<PropertyInfo, string>>();

            Type tipo = Tin;

            System.Type tipoattr = Tattr;

            PropertyInfo[] properties = tipo.GetProperties();

            foreach (PropertyInfo property in properties)
            {
                // With bindingPropiedad false, properties lacking the attribute get a null value
                // instead of their name.
                string valor = bindingPropiedad ? (property.Name) : null;

                // Properties marked Ignorar are left out of the result entirely.
                bool esIgnorar = property.GetCustomAttributes(typeof(Ignorar), true).Any();
                if (!esIgnorar) // si el atributo es ignora pues step que no debe ir en el dinamico
                {
                    // A null attribute type yields every non-ignored property with its name or
                    // null.
                    if (tipoattr != null)
                    {
                        if (property.GetCustomAttributes(tipoattr, true).Any())
                        {
                            dynamic atributoParametro = property.GetCustomAttributes(tipoattr, true)[0];

                            if (atributoParametro != null)
                            {
                                dynamic propAttrProp = atributoParametro;

                                // Requires a member named valor on the attribute; otherwise a
                                // runtime binder exception is thrown.
                                valor = propAttrProp.valor;
                            }
                        }
                    }

                    valoresNombre.Add(new KeyValuePair<PropertyInfo, string>(property, valor));
                }
            }

            return valoresNombre;
        }

        /// <summary>
        /// Método general para obtener los valores de un attributo de una clase genérica y retorna un CLR de la propiedad y el valor de la propiedad en el attributo dado
        /// </summary>
        /// <typeparam name="T">Clase genérica donde se desea retotnar la CLR</typeparam>
        /// <param name="binding">Indica si se desea retornar en la llave del diccionario el PropertyInfo.Name de la clase T </param>
        /// <returns>Retorna la property de la clase T y el valor del Atributo el valor del attributo</returns>
        public static List<KeyValuePair<PropertyInfo, string>> GetValoresCustumAttributosInfo<T>(System.Type Tattr, bool bindingPropiedad)
        {
            // Uses the static type T, not the runtime type of any instance.
            return GetValoresCustumAttributosInfo(typeof(T), Tattr, bindingPropiedad);
        }


        /// <summary>
        /// Método general para obtener los valores de un attributo de una clase genérica y retorna un CLR de la propiedad y el valor de la propiedad en el attributo dado
        /// </summary>
        /// <typeparam name="T">Clase genérica donde se desea retotnar la CLR</typeparam>
        /// <typeparam name="Tattr">Nombre del attr a buscar en la clase @T</typeparam>
        /// <param name="obj">Objeto de la clase T</param>
        /// <param name="binding">Indica si se desea retornar en la llave del diccionario el PropertyInfo.Name de la clase T </param>
        /// <returns>Retorna la property de la clase T y el valor del Atributo Tattr</returns>
        public static List<KeyValuePair<PropertyInfo, string>> GetValoresCustumAttributosInfo<T, Tattr>(this T obj, bool bindingPropiedad)
            where T : class
            where Tattr : System.Attribute
        {
            System.Type tipoattr = typeof(Tattr);

            // The instance is unused; T and Tattr alone decide the result.
            return AttributeExtencion.GetValoresCustumAttributosInfo<T>(tipoattr, bindingPropiedad);
        }

        /// <summary>
        /// Método general para obtener los valores de un attributo de una clase genérica y retorna un CLR de la propiedad y el valor de la propiedad en el attributo dado
        /// </summary>
        /// <typeparam name="T">Clase genérica donde se desea retotnar la CLR</typeparam>
        /// <typeparam name="Tattr">Nombre del attr a buscar en la clase @T</typeparam>
        /// <param name="obj">Objeto de la clase T</param>
        /// <param name="binding">Indica si se desea retornar en la llave del diccionario el PropertyInfo.Name de la clase T </param>
        /// <returns>Retorna la property de la clase T y el valor del Atributo Tattr</returns>
        public static List<KeyValuePair<PropertyInfo, string>> GetValoresCustumAttributosInfo<T>(this T obj, System.Type tipoAttr, bool bindingPropiedad)
            where T : class
        {
            // Uses the compile-time T, so properties added by a derived runtime type are not
            // listed.
            return AttributeExtencion.GetValoresCustumAttributosInfo<T>(tipoAttr, bindingPropiedad);
        }
    }
}
