using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using PrileTia.Utilidades.Generales.Enumeraciones;
using PrileTia.Utilidades.Generales.Excepciones;
using PrileTia.Utilidades.Generales.Seguridad.Auth;

namespace PrileTia.Utilidades.Generales.Archivos
{
    /// <summary>
    ///     Clase para encapsular operaciones de manejar Archivos.
    /// </summary>
    public static class ManejadorArchivos
    {
        #region Métodos

        /// <summary>
        ///     Elimina un directorio de forma recursiva.
        /// </summary>
        /// <param name="directorioBase">Información del directorio base.</param>
        public static void BorradoRecursivo(DirectoryInfo directorioBase)
        {
            // A null or missing directory is ignored rather than treated as an error.
            if (null == directorioBase || !directorioBase.Exists)
                return;

            // Subdirectories are removed first, then the base itself with recursive delete.
            foreach (var dir in directorioBase.EnumerateDirectories())
            {
                BorradoRecursivo(dir);
            }
            // Delete(true) also removes any files still inside this directory.
            directorioBase.Delete(true);
        }

        /// <summary>
        ///     Elimina los archivos no bloqueados que coinciden con el patrón de búsqueda.
        /// </summary>
        /// <param name="directorioBase">Información del directorio base.</param>
        /// <param name="patronBusqueda">Valor que indica el patrón de búsqueda.</param>
        public static void BorradoArchivos(DirectoryInfo directorioBase, string patronBusqueda)
        {
            // A null or missing directory deletes nothing and raises no error.
            if (null == directorioBase || !directorioBase.Exists)
                return;

            foreach (var file in directorioBase.EnumerateFiles(patronBusqueda))
            {
                // Files that another handle holds open are skipped, so they stay on disk.
                if (file.EstaBloqueadoArchivo())
                {
                    continue;
                }

                file.Delete();
            }
        }

        /// <summary>
        ///     Crea un directorio recursivamente
        /// </summary>
        /// <param name="directorio"></param>
        public static string CrearDirectorio(string directorio, string directorioDefecto)
        {
            // The returned path is the requested one whenever it exists or could be created.
            var directorioSalida = directorio;

            if (!Directory.Exists(directorioSalida))
            {
                try
                {
                    Directory.CreateDirectory(directorioSalida);
                }
                catch (Exception ex)
                {
                    // This assignment only changes the text of the message, because the method
                    // throws right after it.
                    directorioSalida = directorioDefecto;
                    throw new PrileTiaException("Archivos.ManejadorArchivos.CrearDirectorio",
                        string.Format(CultureInfo.CurrentCulture, "El archivo {0} no existe.", directorioSalida),
                        TIPOSMENSAJELOG.Error, ex);
                }
            }


            return directorioSalida;
        }

        /// <summary>
        ///     Copia un sub directorio completo incluyendo subcarpetas.
        /// </summary>
        /// <param name="nombreDirectorioOrigen">Nombre de directorio a copiar.</param>
        /// <param name="nombreDirectorioDestino">Nombre de directorio destino.</param>
        /// <param name="copiarSubDirectorios">Indica que deban copiarse también los subdirectorios. Copia recursiva.</param>
        public static void CopiarDirectorio(string nombreDirectorioOrigen, string nombreDirectorioDestino,
            bool copiarSubDirectorios)
        {
            var dir = new DirectoryInfo(nombreDirectorioOrigen);

            // Si el directorio origen no existe lanza una excepción.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    string.Format(CultureInfo.CurrentCulture, "El directorio {0} no existe.", nombreDirectorioOrigen));
            }
            var dirs = dir.GetDirectories();

            // Si el directorio destino no existe lo crea. 
            if (!Directory.Exists(nombreDirectorioDestino))
            {
                // CreateDirectory also creates any missing parent folders of the destination.
                Directory.CreateDirectory(nombreDirectorioDestino);
            }

            // Obtiene los archivos y los copia al directorio de destino.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var temppath = Path.Combine(nombreDirectorioDestino, file.Name);
                // An existing file of the same name in the destination is overwritten.
                file.CopyTo(temppath, true);
            }

            // Si se indica copia los subdirectorios recursivamente.
            if (copiarSubDirectorios)
            {
                foreach (var subdir in dirs)
                {
                    var temppath = Path.Combine(nombreDirectorioDestino, subdir.Name);
                    // Recursion always passes true, so every level below the first is copied in
                    // full.
                    CopiarDirectorio(subdir.FullName, temppath, true);
                }
            }
        }

        /// <summary>
        ///     Compara dos rutas de directorio.
        /// </summary>
        /// <param name="directorioA">Directorio base.</param>
        /// <param name="directorioB">Directorio a comparar.</param>
        public static bool CompararDirectorio(string directorioA, string directorioB)
        {
            var diBase = new DirectoryInfo(directorioA);
            var diCompara = new DirectoryInfo(directorioB);

            // Both listings include every subfolder, and the order of the two lists decides the
            // result.
            IEnumerable<FileInfo> files1 = diBase.GetFiles("*.*", SearchOption.AllDirectories);
            IEnumerable<FileInfo> files2 = diCompara.GetFiles("*.*", SearchOption.AllDirectories);

            var comparar = new CompararArchivo();
            // Files match on name and length only, in sequence; same content under a different
            // order or folder can still compare unequal.
            return files1.SequenceEqual(files2, comparar);
        }

        /// <summary>
        ///     Determina si el archivo está bloqueado o no.
        /// </summary>
        /// <param name="archivo">Archivo actual.</param>
        public static bool EstaBloqueadoArchivo(this FileInfo archivo)
        {
            FileStream stream = null;

            try
            {
                // A null or missing file counts as not locked.
                if (null != archivo)
                    if (archivo.Exists)
                    {
                        // FileShare.None fails with IOException when any other handle has the file
                        // open.
                        stream = archivo.Open(FileMode.Open, FileAccess.Read, FileShare.None);
                    }
                    else
                        return false;
                return false;
            }
            catch (IOException)
            {
                // Only IOException means locked; errors such as denied access propagate to the
                // caller.
                return true;
            }
            finally
            {
                if (stream != null) stream.Close();
            }
        }

        /// <summary>
        ///     Genera el archivo plano en la ruta indicada.
        ///     <returns>Indica el estado de la generación del archivo.</returns>
        /// </summary>
        /// <param name="tablaDatos">Tabla con la información del archivo.</param>
        /// <param name="rutaArchivoPlano">Ruta de generación del archivo.</param>
        /// <param name="mensaje">Mensaje de estado de la generación.</param>
        public static bool GenerarArchivoPlano(DataTable tablaDatos, string rutaArchivoPlano, ref string mensaje)
        {
            try
            {
                // An existing file is deleted so the append-mode writer below starts from an empty
                // file.
                if (rutaArchivoPlano != null && Directory.Exists(Path.GetDirectoryName(rutaArchivoPlano)))
                {
                    // Si ya existe el archivo se borra primero.
                    if (File.Exists(rutaArchivoPlano))
                        File.Delete(rutaArchivoPlano);
                }
                else
                {
                    // A null path skips every step and the method still returns true.
                    if (rutaArchivoPlano != null) Directory.CreateDirectory(Path.GetDirectoryName(rutaArchivoPlano));
                }

                if (rutaArchivoPlano != null)
                {
                    // The second argument true opens in append mode, which writes a new file here
                    // because any old one was removed.
                    using (var swSeq = new StreamWriter(rutaArchivoPlano, true)) //create archivo con el stream writer
                    {
                        //Escribo en el archivo creado
                        if (tablaDatos.Rows.Count > 0)
                        {
                            var drFilaOrigen = tablaDatos.Rows;
                            foreach (DataRow row in drFilaOrigen)
                            {
                                // Only the first column of each row is written, one row per line.
                                swSeq.WriteLine(row[0].ToString());
                            }
                        }

                        // An empty table still produces an empty file with this success message.
                        mensaje = "El archivo plano se ha generado correctamente.";
                    }
                }
            }
            catch (Exception ex)
            {
                mensaje = "Ha ocurrido un error generando el archivo plano.";
                // The message is set before throwing, so a caller that catches the exception can
                // still read it through the ref parameter.
                throw new PrileTiaException("Archivos.ManejadorArchivos.GenerarArchivoPlano",
                    mensaje, ex);
            }

            // The method either returns true or throws; it never returns false.
            return true;
        }

        /// <summary>
        ///     Mueve un archivo.
        /// </summary>
        /// <param name="rutaOrigen">Ruta de origen.</param>
        /// <param name="rutaDestino">Ruta de destino.</param>
        public static void MoverArchivo(string rutaOrigen, string rutaDestino)
        {
            if (File.Exists(rutaOrigen))
            {
                // Directory.Move also moves a single file to a new path on the same volume.
                Directory.Move(rutaOrigen, rutaDestino);
                return;
            }

            throw new PrileTiaException(
                string.Format(CultureInfo.InvariantCulture, "El directorio {0} no existe.", rutaOrigen));
        }

        /// <summary>
        ///     Obtiene los archivos dentro de determinada ruta de directorio.
        /// </summary>
        /// <param name="rutaDirectorio">Ruta de directorio.</param>
        /// <param name="filtro">Filtro a aplicar</param>
        public static ReadOnlyCollection<string> ObtenerArchivosDirectorio(string rutaDirectorio, string filtro)
        {
            if (!Directory.Exists(rutaDirectorio))
            {
                throw new PrileTiaException(
                    string.Format(CultureInfo.InvariantCulture, "El directorio {0} no existe.", rutaDirectorio));
            }

            var archivosDir = Directory.EnumerateFiles(rutaDirectorio, filtro);
            // An empty match gives null, not an empty collection, so callers must check for null.
            if (null != archivosDir && archivosDir.Any())
            {
                return new ReadOnlyCollection<string>(archivosDir.ToList());
            }

            return null;
        }

        /// <summary>
        ///     Obtiene un listado de archivos de la propiedad Name de un objeto de tipo FileInfo
        /// </summary>
        /// <param name="rutaDirectorio">Ruta del directorio de busuqeda</param>
        /// <param name="filtro">Filtro dde busqueda; Ejemplo: *.txt</param>
        /// <param name="top">Cantidad de archivos a obtener. Ejemplo: 10 primeros archivos</param>
        /// <param name="opcion">Busqueda en directorio o dentro de subdirectorios</param>
        /// <returns></returns>
        public static ICollection<string> ObtenerListaArchivos(string rutaDirectorio, string filtro, int top,
            SearchOption opcion)
        {
            if (Directory.Exists(rutaDirectorio))
            {
                var dinfo = new DirectoryInfo(rutaDirectorio);

                // Take(top) stops the enumeration early; a top of zero gives an empty array.
                return dinfo.EnumerateFiles(filtro, opcion).Take(top).Select(x => x.Name).ToArray();
            }

            throw new PrileTiaException(
                string.Format(CultureInfo.InvariantCulture, "El directorio {0} no existe.", rutaDirectorio));
        }

        /// <summary>
        ///     Obtiene un listado de archivos de la propiedad Name de un objeto de tipo FileInfo
        /// </summary>
        /// <param name="rutaDirectorio">Ruta del directorio de busuqeda</param>
        /// <param name="filtro">Filtro dde busqueda; Ejemplo: *.txt</param>
        /// <returns></returns>
        public static List<string> ObtenerListaArchivos(string rutaDirectorio, string filtro)
        {
            if (Directory.Exists(rutaDirectorio))
            {
                var archivos = Directory.EnumerateFiles(rutaDirectorio, filtro, SearchOption.AllDirectories);

                if (null != archivos && archivos.Any())
                {
                    return archivos.ToList();
                }

                // Like the read-only variant, no matches gives null instead of an empty list.
                return null;
            }

            throw new PrileTiaException(
                string.Format(CultureInfo.InvariantCulture, "El directorio {0} no existe.", rutaDirectorio));
        }

        /// <summary>
        /// Consulta los procesos que bloquean en uso un archivo.
        /// </summary>
        /// <param name="rutaArchivoBloqueado">Ruta del archivo bloqueado.</param>
        public static string ObtenerProcesodelArchivo(string rutaArchivoBloqueado, string rutaManejador)
        {
            using (Process p = new Process())
            {
                p.StartInfo.FileName = rutaManejador;
                p.StartInfo.Arguments = "\"" + rutaArchivoBloqueado + "\"";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.Start();

                // The output is read before waiting, so a tool that fills the pipe buffer doesn't block.
                string salida = p.StandardOutput.ReadToEnd();
                if (!p.HasExited)
                {
                    p.Refresh();
                    p.WaitForExit();
                }

                return salida;
            }
        }

        /// <summary>
        ///     Realiza copia de un archivo.
        /// </summary>
        /// <param name="archivoOrigen">Archivo origen.</param>
        /// <param name="archvioDestino">Archivo de destino.</param>
        /// <param name="credenciales">Credenciales para la copia.</param>
        /// <param name="usarInterpersonalizacion">Usar copia con impersonalización.</param>
        public static string CopiarArchivos(FileInfo archivoOrigen, FileInfo archvioDestino,
            NetworkCredential credenciales, bool usarInterpersonalizacion)
        {
            string resultado = string.Empty;

            try
            {
                // Impersonation applies only when it is requested and credentials are given;
                // otherwise the copy runs as the current user.
                if (usarInterpersonalizacion && credenciales != null)
                {
                    using (new Impersonation(credenciales.Domain, credenciales.UserName, credenciales.Password,
                        ImpersonationLevel.Delegation))
                    {
                        // The copy runs inside the using block so it happens under the
                        // impersonated identity, which ends on dispose.
                        archivoOrigen.CopyTo(archvioDestino.FullName, true);
                    }
                }
                else
                    archivoOrigen.CopyTo(archvioDestino.FullName, true);
            }
            catch (Exception exception)
            {
                // Errors are returned as text, not thrown; an empty string means the copy
                // succeeded.
                resultado = string.Format("Error :  Tipo {0} Mensaje {1} ", exception.GetType(), exception.Message);
            }

            return resultado;
        }

        /// <summary>
        ///     Valida existencia del archivo.
        /// </summary>
        /// <param name="path">Path del archivo.</param>
        /// <returns>Retorna indicador de existencia.</returns>
        public static bool ValidarExistenciaArchivo(string path)
        {
            bool r = false;
            try
            {
                // The path goes through the same fallback lookup as RetornarFullPath, in the same
                // order.
                FileInfo info = new FileInfo(RetornarFullPath(path));

                r = info.Exists;
            }
            catch (Exception)
            {
            }

            // Any exception while resolving the path gives false.
            return r;
        }

        /// <summary>
        ///     Retorna fullname de la ruta de un archivo.
        /// </summary>
        /// <param name="path">Path del archivo.</param>
        /// <returns></returns>
        public static string RetornarFullPath(string path)
        {
            // On an exception the result is the last path built, or empty if none was.
            string r = string.Empty;
            try
            {
                FileInfo info = new FileInfo(path);
                r = info.FullName;

                // Si no existe es porque el path es relativo a este componente:
                if (!info.Exists)
                {
                    // Ruta cuando el archivo está en el path de ejecución del proceso:
                    string directorioEjecucion = Environment.CurrentDirectory;
                    // Combine returns the path unchanged when it is already rooted.
                    info = new FileInfo(Path.Combine(directorioEjecucion, path));
                    r = info.FullName;

                    if (!info.Exists)
                    {
                        // Ruta de ejecución del directorio del assembly:
                        string codeBase = System.Reflection.Assembly.GetExecutingAssembly().Location;

                        string directorioEnsamblado = Path.GetDirectoryName(codeBase);
                        char separadorDir = Path.DirectorySeparatorChar;

                        // Plain concatenation, unlike Combine, joins even a rooted path after the
                        // assembly folder; this path is returned whether it exists or not.
                        info = new FileInfo(directorioEnsamblado + separadorDir + path);
                        r = info.FullName;
                    }
                }
            }
            catch (Exception)
            {
            }

            return r;
        }
        #endregion
    }
}
