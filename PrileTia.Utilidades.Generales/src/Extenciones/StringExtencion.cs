using System.Text.RegularExpressions;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    /// <summary>
    /// StringExtencion
    /// </summary>
    public static class StringExtencion
    {
        /// <summary>
        /// Metodo que me retorna la cadena recortada hasta el parámetro lenMax
        /// </summary>
        /// <param name="dato"></param>
        /// <param name="lenMax"></param>
        /// <returns></returns>
        public static string Recortar(this string dato, int lenMax)
        {
            // Throws NullReferenceException on a null string; a negative lenMax reaches Substring
            // and throws.
            if (dato.Length <= lenMax)
            {
                return dato;
            }

            // Example: "Aseguradora" with lenMax 4 gives "Aseg".
            return dato.Substring(0, lenMax);
        }

        /// <summary>
        /// Método para evaluar la cadena de acuerdo a la equpresion regular ingresada
        /// </summary>
        /// <param name="dato"></param>
        /// <param name="patron"></param>
        public static bool EvaluarExpresionRegular(this string dato, string patron)
        {
            // Matches anywhere in the string unless the pattern is anchored with ^ and $.
            return Regex.IsMatch(dato, patron);
        }
    }    
}
