/*
 * Wraps Newtonsoft.Json to turn objects into JSON text and back, and builds a fresh settings
 * object for a given type.
 */
using Newtonsoft.Json;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    public static class JsonExtencion
    {
        public static JsonSerializerSettings Settings<T>()
        {
            // Skips reference loops and null members, writes no reference or type metadata, and
            // replaces existing collections and objects instead of merging into them.
            return new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, PreserveReferencesHandling = PreserveReferencesHandling.None, ContractResolver = new ContractResolver<T>(), NullValueHandling = NullValueHandling.Ignore, TypeNameHandling = TypeNameHandling.None, ObjectCreationHandling = ObjectCreationHandling.Replace };
        }

        public static string SerializarObjeto<T>(this T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T DesearizarObjeto<T>(string texto) where T : class
        {
            return JsonConvert.DeserializeObject(texto, typeof(T)) as T;
        }
    }
}
