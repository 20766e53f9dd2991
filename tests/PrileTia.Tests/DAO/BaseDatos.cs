/*
 * Database helpers for the tests: an empty xUnit collection definition named "BD" that keeps the
 * database test classes from running in parallel, and methods that run raw SQL on the first
 * repository's connection string from the ORM configuration section.
 */
using System.Configuration;
using MySql.Data.MySqlClient;
using Xunit;

namespace PrileTia.Tests.DAO
{
    [CollectionDefinition("BD")]
    public class ColeccionBaseDatos
    {
    }

    internal static class BaseDatos
    {
        /// <summary>Runs SQL straight on the test database, from the "default" repository setting.</summary>
        public static object Ejecutar(string sql)
        {
            var seccion = (PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig.ConfiguracionORMSection)ConfigurationManager.GetSection("ConfiguracionORMSection");
            using (var cnx = new MySqlConnection(seccion.Repositorios[0].connectionString))
            {
                cnx.Open();
                using (var cmd = new MySqlCommand(sql, cnx))
                    return cmd.ExecuteScalar();
            }
        }

        public static void LimpiarProductos()
        {
            Ejecutar("DELETE FROM Producto");
        }
    }
}
