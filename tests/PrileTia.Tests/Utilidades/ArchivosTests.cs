/*
 * Exercises the file helpers against a throwaway directory tree under the system temp folder. Each
 * test instance builds its own root name from a fresh GUID, and Dispose deletes that tree after
 * the test, so tests never see each other's files. The tests cover copying and comparing
 * directories, listing and deleting files by pattern, reading a tool's full output for a file,
 * picking an unused file name, detecting a lock, writing a flat file from a table and copying
 * single files.
 */
using System;
using System.Data;
using System.IO;
using PrileTia.Utilidades.Generales.Archivos;
using PrileTia.Utilidades.Generales.Excepciones;
using PrileTia.Utilidades.Generales.Extenciones;
using PrileTia.Utilidades.Generales.Seguridad;
using Xunit;

namespace PrileTia.Tests.Utilidades
{
    public class ArchivosTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the root is one path segment such
        /// as pt- followed by those digits.
        /// </summary>
        private readonly string _raiz = Path.Combine(Path.GetTempPath(), "pt-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // xUnit calls Dispose after each test method, so this removes whatever that test wrote
            // below _raiz.
            ManejadorArchivos.BorradoRecursivo(new DirectoryInfo(_raiz));
        }

        [Fact]
        public void CopiarYCompararDirectorios()
        {
            // The nested path a/sub is created and returned, so f.txt lands two levels down and
            // the copy below must recurse to reach it.
            string origen = ManejadorArchivos.CrearDirectorio(Path.Combine(_raiz, "a", "sub"), null);
            File.WriteAllText(Path.Combine(origen, "f.txt"), "hola");
            string destino = Path.Combine(_raiz, "b");

            ManejadorArchivos.CopiarDirectorio(Path.Combine(_raiz, "a"), destino, true);
            Assert.True(ManejadorArchivos.CompararDirectorio(Path.Combine(_raiz, "a"), destino));

            // Only the content changes here, from "hola" to "hola mundo", so the false result
            // shows the comparison looks past file names.
            File.WriteAllText(Path.Combine(destino, "sub", "f.txt"), "hola mundo");
            Assert.False(ManejadorArchivos.CompararDirectorio(Path.Combine(_raiz, "a"), destino));
            // The only txt file sits in destino/sub, yet listing from destino finds it, so the
            // search reaches subfolders.
            Assert.Single(ManejadorArchivos.ObtenerListaArchivos(destino, "*.txt"));

            ManejadorArchivos.BorradoArchivos(new DirectoryInfo(Path.Combine(destino, "sub")), "*.txt");
            // After the delete the listing is null rather than empty, so callers must check for
            // null.
            Assert.Null(ManejadorArchivos.ObtenerListaArchivos(destino, "*.txt"));
            // A missing folder is reported differently by each helper: this one wraps it in
            // PrileTiaException, while CopiarDirectorio below throws DirectoryNotFoundException
            // with "no existe" in its message.
            Assert.Throws<PrileTiaException>(() => ManejadorArchivos.ObtenerArchivosDirectorio(Path.Combine(_raiz, "no"), "*"));
            Assert.Contains("no existe", Assert.Throws<DirectoryNotFoundException>(() => ManejadorArchivos.CopiarDirectorio(Path.Combine(_raiz, "no"), destino, true)).Message);
        }

        [Fact]
        public void ObtenerProcesodelArchivo_LeeTodaLaSalidaDeLaHerramienta()
        {
            Directory.CreateDirectory(_raiz);
            string archivo = Path.Combine(_raiz, "con espacio.txt");
            // 200,000 characters is more than a pipe usually buffers, so output must be read while
            // the tool runs; the space in the name checks that the path reaches the tool as one
            // argument.
            File.WriteAllText(archivo, new string('x', 200000));

            // Running on a task turns a hang into a failed 20-second Wait instead of a stuck test
            // run.
            var lectura = System.Threading.Tasks.Task.Run(() => ManejadorArchivos.ObtenerProcesodelArchivo(archivo, "cat"));

            Assert.True(lectura.Wait(20000));
            Assert.Equal(200000, lectura.Result.Length);
        }

        [Fact]
        public void NombreLibreYArchivoBloqueado()
        {
            Directory.CreateDirectory(_raiz);
            var archivo = new FileInfo(Path.Combine(_raiz, "a.pdf"));
            File.WriteAllText(archivo.FullName, "x");

            // With a.pdf present, the free name adds -1 before the extension in the same folder.
            Assert.Equal(Path.Combine(_raiz, "a-1.pdf"), archivo.RecuperarNombreArchivoNoExistente().FullName);
            Assert.False(archivo.EstaBloqueadoArchivo());
            // FileShare.None holds an exclusive handle until the using block ends, which
            // EstaBloqueadoArchivo must report as locked.
            using (archivo.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.True(archivo.EstaBloqueadoArchivo());
        }

        [Fact]
        public void GenerarArchivoPlano_EscribeLaPrimeraColumna()
        {
            var tabla = new DataTable();
            tabla.Columns.Add("linea");
            tabla.Columns.Add("otra");
            tabla.Rows.Add("uno", "x");
            tabla.Rows.Add("dos", "y");
            // The plano folder is never created by the test, so GenerarArchivoPlano has to create
            // the parent directory itself.
            string ruta = Path.Combine(_raiz, "plano", "salida.txt");
            string mensaje = null;

            Assert.True(ManejadorArchivos.GenerarArchivoPlano(tabla, ruta, ref mensaje));
            // Only the first column is written, one row per line; the values x and y from "otra"
            // do not appear.
            Assert.Equal(new[] { "uno", "dos" }, File.ReadAllLines(ruta));
            Assert.Equal("El archivo plano se ha generado correctamente.", mensaje);
        }

        [Fact]
        public void CopiarArchivos_SinImpersonarCopiaYLosErroresVuelvenComoTexto()
        {
            Directory.CreateDirectory(_raiz);
            var origen = new FileInfo(Path.Combine(_raiz, "o.txt"));
            File.WriteAllText(origen.FullName, "contenido");

            // Success is an empty string; failures come back as text starting with "Error" instead
            // of an exception, as the missing no.txt shows.
            Assert.Equal(string.Empty, ManejadorArchivos.CopiarArchivos(origen, new FileInfo(Path.Combine(_raiz, "d1.txt")), null, false));
            Assert.Equal(string.Empty, AdministracionArchivos.CopiarArchivos(origen, new FileInfo(Path.Combine(_raiz, "d2.txt")), null, true));
            Assert.Equal("contenido", File.ReadAllText(Path.Combine(_raiz, "d2.txt")));
            Assert.StartsWith("Error", AdministracionArchivos.CopiarArchivos(new FileInfo(Path.Combine(_raiz, "no.txt")), origen, null, false));
        }
    }
}
