using System.IO;

namespace PrileTia.Utilidades.Generales.Extenciones
{
    public static class FileInfoExtencion
    {
        /// <summary>
        /// Recuperar un información de un archivo con un nuevo nombre (encaso de existir)
        /// </summary>
        /// <returns>Un nuevo objeto con nuevo FullName</returns>
        public static FileInfo RecuperarNombreArchivoNoExistente(this FileInfo file)
        {
            // This holds the extension including its dot, for example ".pdf".
            var filename = Path.GetExtension(file.FullName);
            // Directorio + aptonimbre
            var path = file.Directory.FullName + "\\" + Path.GetFileNameWithoutExtension(file.FullName);
            var pathBase = path;
            int numUltimoNombre = 1;
            // Appends -1, -2 and so on until the name is free. For example, a.pdf, then a-1.pdf,
            // then a-2.pdf. Another process can still create the file after the check.
            while (File.Exists(path + filename))
            {
                path = pathBase + "-" + numUltimoNombre;
                numUltimoNombre++;
            }

            path += filename;

            return new FileInfo(path);
        }
    }
}
