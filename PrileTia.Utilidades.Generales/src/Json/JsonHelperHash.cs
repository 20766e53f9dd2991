/*
 * Hashes an object by serializing it to JSON with default settings and passing that text to the
 * caller's hash function.
 */
using Newtonsoft.Json;
using System;

namespace PrileTia.Utilidades.Generales.Json
{
    public static class JsonHelperHash
    {
        public static string GenerarHash<T>(T objeto, Func<string, string> FuncionHash) where T : class
        {
            string cadena = JsonConvert.SerializeObject(objeto);
            return FuncionHash.Invoke(cadena);
        }
    }
}
