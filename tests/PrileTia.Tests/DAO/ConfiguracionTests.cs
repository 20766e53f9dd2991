/*
 * Checks the ORM configuration layer against the "Pruebas" setup: repository settings found by
 * name, by a dotted key or by default, settings added from code or from a connection string, and
 * session factories shared by key and then closed by the cache. It runs in the "BD" collection, so
 * it doesn't overlap the other database test classes.
 */
using System;
using MySql.Data.MySqlClient;
using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfiguracionORM;
using PrileTia.DAO.ORM.NH.Infraestructura.Constantes;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using PrileTia.Utilidades.Generales.Patterns;
using Xunit;

namespace PrileTia.Tests.DAO
{
    [Collection("BD")]
    public class ConfiguracionTests
    {
        [Fact]
        public void Seccion_SeLeePorNombreClavePunteadaYDefault()
        {
            // Loads the repository list first, so the singleton and the lookups below read a
            // loaded configuration.
            ConfiguracionHelper.GetConfigListRepositorios();

            Assert.Equal("Pruebas", SingletonProvider<ConfiguracionSingleton>.Instance.ambiente);
            // A null name still resolves to a repository, whose engine is expected to be MYSQL.
            Assert.Equal("MYSQL", ConfiguracionHelper.SetConfiguracionRepositorioFromName(null).MotorBD);
            // A dotted key resolves to the repository whose name is its leading part:
            // "Pruebas.Repositorios.Producto" gives "Pruebas", and once "Tienda.Datos" is
            // registered, "Tienda.Datos.RepositorioTienda" gives "Tienda.Datos".
            string clave = "Pruebas.Repositorios.Producto";
            Assert.Equal("Pruebas", ConfiguracionHelper.SetConfiguracionRepositorioFromNameCnx(ref clave).Name);
            ConfiguracionHelper.AgregarConfiguracionRepositorios("Pruebas", new RepositorioElement { Name = "Tienda.Datos", MotorBD = "MYSQL", connectionString = "Server=127.0.0.1;Database=tienda" });
            string punteada = "Tienda.Datos.RepositorioTienda";
            Assert.Equal("Tienda.Datos", ConfiguracionHelper.SetConfiguracionRepositorioFromNameCnx(ref punteada).Name);
            // An empty key yields the "default" repository, and because it is passed by ref the
            // variable itself is rewritten to "default".
            string vacia = "";
            Assert.Equal("default", ConfiguracionHelper.SetConfiguracionRepositorioFromNameCnx(ref vacia).Name);
            Assert.Equal("default", vacia);
            Assert.NotNull(ConfiguracionHelper.SetConfiguracionRepositorioFromName("Pruebas").factoryBD);
        }

        [Fact]
        public void Seccion_ClaveDesconocidaOMotorInvalidoFallan()
        {
            // Unknown names throw ArgumentException in both lookups instead of falling back to a
            // default.
            string clave = "NoExiste";
            Assert.Throws<ArgumentException>(() => ConfiguracionHelper.SetConfiguracionRepositorioFromNameCnx(ref clave));
            Assert.Throws<ArgumentException>(() => ConfiguracionHelper.SetConfiguracionRepositorioFromName("NoExiste"));

            // The "repositorio_oracle" setting leaves tipoBd at NONE after ArmarParametros, and
            // SetMotorBaseDatos refuses NONE with ArgumentException.
            var item = new SessionFactoryManagerItem2("repositorio_oracle");
            item.ArmarParametros();
            Assert.Equal(TIPO_MOTOR_SQL.NONE, item.tipoBd);
            Assert.Throws<ArgumentException>(() => NhibernateHelper.SetMotorBaseDatos(item));
        }

        [Fact]
        public void Registro_DesdeCodigoYDesdeCadenaDeConexion()
        {
            // A setting added from code under another environment is then found by its name as the
            // very same object.
            var elemento = new RepositorioElement { Name = "desde_codigo", MotorBD = "MYSQL", connectionString = "Server=127.0.0.1;Database=x1" };
            ConfiguracionHelper.AgregarConfiguracionRepositorios("Otro", elemento);
            Assert.Same(elemento, ConfiguracionHelper.SetConfiguracionRepositorioFromName("desde_codigo"));

            var cadena = new MySqlConnectionStringBuilder("Server=127.0.0.1;Database=x2");
            // Two connections built from the same name and connection string share one
            // configuracionXML instance.
            var primera = new ConfiguracionConexion("cnx_x2", cadena, "MySql.Data.MySqlClient");
            var segunda = new ConfiguracionConexion("cnx_x2", cadena, "MySql.Data.MySqlClient");
            Assert.Same(primera.configuracionXML, segunda.configuracionXML);
            Assert.NotNull(primera.GetFactory());

            // The same string and engine return the same object, but changing only the engine
            // returns a different one, so both are part of the cache key.
            var porMotor = ConfiguracionHelper.SetConfiguracionRepositorioFromCnxString("Server=127.0.0.1;Database=x3", TIPO_MOTOR_SQL.MYSQL);
            Assert.Same(porMotor, ConfiguracionHelper.SetConfiguracionRepositorioFromCnxString("Server=127.0.0.1;Database=x3", TIPO_MOTOR_SQL.MYSQL));
            Assert.NotSame(porMotor, ConfiguracionHelper.SetConfiguracionRepositorioFromCnxString("Server=127.0.0.1;Database=x3", TIPO_MOTOR_SQL.SYBASE));
        }

        [Fact]
        public void Fabrica_SeConstruyeUnaVezYSeQuitaDelCache()
        {
            var cache = SingletonProvider<ConfigCnxOrm>.Instance;
            var item = new SessionFactoryManagerItem2("Pruebas") { keyFactory = "cache" };
            item.AddLibreriaMapping(typeof(ProductoMap));
            item.AddLibreriaMapping(typeof(CategoriaMap));
            item.OpenFactory();

            // This item adds no mappings yet gets the same factory, because it shares keyFactory
            // "cache" with the first; QuitarCache then closes that factory, and LimpiarCache later
            // closes the one rebuilt by nuevo.
            var otro = new SessionFactoryManagerItem2("Pruebas") { keyFactory = "cache" };
            otro.OpenFactory();
            Assert.Same(item.factorySession, otro.factorySession);

            cache.QuitarCache(item.GetNombreCnx());
            Assert.True(item.factorySession.IsClosed);
            var nuevo = new SessionFactoryManagerItem2("Pruebas") { keyFactory = "cache" };
            nuevo.AddLibreriaMapping(typeof(ProductoMap));
            nuevo.AddLibreriaMapping(typeof(CategoriaMap));
            nuevo.OpenFactory();
            Assert.False(nuevo.factorySession.IsClosed);
            cache.LimpiarCache();
            Assert.True(nuevo.factorySession.IsClosed);
        }

        [Fact]
        public void Sybase_ArmaSuConfiguracion()
        {
            // Builds the Sybase configuration from an item filled by hand, without a named
            // repository; the properties must give the ASE 15 dialect, the ASE client driver and
            // esquema as default_schema.
            var item = new SessionFactoryManagerItem2 { cnString = "Data Source=127.0.0.1;Port=5000", tipoBd = TIPO_MOTOR_SQL.SYBASE, esquema = "dbo" };

            var configuracion = (FluentNHibernate.Cfg.Db.SQLSybaseAseConfiguration)NhibernateHelper.SetMotorBaseDatos(item);

            var propiedades = configuracion.ToProperties();
            Assert.Equal(typeof(NHibernate.Dialect.SybaseASE15Dialect).AssemblyQualifiedName, propiedades["dialect"]);
            Assert.Contains("SybaseAseClientDriver", propiedades["connection.driver_class"]);
            Assert.Equal("dbo", propiedades["default_schema"]);
        }
    }
}
