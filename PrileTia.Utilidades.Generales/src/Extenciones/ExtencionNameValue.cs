using System;
using System.Linq;
using System.Collections.Specialized;
using System.Reflection;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    /// <summary>
    /// ExtencionNameValue
    /// </summary>
    public static class ExtencionNameValue
    {
        /// <summary>
        /// Metodo general para realizar el binding de un objeto
        /// </summary>
        /// <typeparam name="T">Clase a realizar el binding</typeparam>
        /// <param name="coleccion">name value collecion generico </param>
        /// <returns>Retorna un objeto de la clase generica con el mapeo del nameValue</returns>
        public static T CargarEnObjeto<T>(this NameValueCollection coleccion) where T : class
        {
            // Only public instance properties are candidates for binding.
            PropertyInfo[] properties = typeof(T).GetProperties();

            // T needs a public parameterless constructor or this throws.
            T respuesta = Activator.CreateInstance(typeof(T)) as T;

            foreach (string key in coleccion.AllKeys)
            {
                // Keys match property names ignoring case, e.g. "NOMBRE" fills Nombre.
                PropertyInfo prop = properties.Where(c => c.Name.ToLower() == key.ToLower()).FirstOrDefault();

                if (prop != null)
                {
                    try
                    {
                        Type TipoFinal = prop.PropertyType;

                        // For Nullable<int> the value is converted to int; any generic type uses
                        // its first generic argument the same way.
                        if (prop.PropertyType.IsGenericType)
                        {
                            TipoFinal = prop.PropertyType.GetGenericArguments()[0];
                        }

                        // Converts with the current culture, so decimal and date text depend on
                        // the thread's culture settings.
                        var valorConvert = Convert.ChangeType(coleccion.Get(key), TipoFinal);

                        prop.SetValue(respuesta, valorConvert, null);
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // Values that fail conversion or assignment are silently skipped and keep their
            // default.
            return respuesta;
        }
    }
}
