using System.Collections.Generic;

using System.IO;
using System.Globalization;

namespace PrileTia.Utilidades.Generales.Archivos
{
    /// <summary>
    ///     Clase para comparar archvios.
    /// </summary>
    public class CompararArchivo : IEqualityComparer<FileInfo>
    {
        /// <summary>
        ///     Determina si los archivos son iguales.
        /// </summary>
        /// <param name="x">Archivo origen.</param>
        /// <param name="y">Archivo destino.</param>
        public bool Equals(FileInfo x, FileInfo y)
        {
            // Nulls never compare equal, not even two nulls.
            return x != null && y != null && (x.Name == y.Name && x.Length == y.Length);
        }

        /// <summary>
        ///     Obtiene código Hash.
        /// </summary>
        /// <param name="obj">Archivo para obtener Hash.</param>
        public int GetHashCode(FileInfo obj)
        {
            if (null != obj)
            {
                // Name and length are joined as text, so equal files give equal hashes, consistent
                // with Equals.
                var prueba = string.Format(CultureInfo.CurrentCulture, "{0}{1}", obj.Name, obj.Length);
                return prueba.GetHashCode();
            }

            // Null gets hash 0 even though Equals never treats it as equal.
            return 0;
        }
    }
}
