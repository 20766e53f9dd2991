using System;
using System.Data;
using System.Data.Common;
using FluentNHibernate.Conventions;
using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using PrileTia.Utilidades.Generales.Patterns;

namespace PrileTia.DAO.ORM.NH.Infraestructura.ConfiguracionORM
{
    /// <summary>
    /// Connection settings for one repository, resolved from the configuration list or from values
    /// supplied in code.
    /// </summary>
    public class ConfiguracionConexion
    {
        private RepositorioElement _configXml;
        private DbProviderFactory _factory;
        private IDbConnection _cnx;

        /// <summary>
        ///     Obtiene la <c>DbProviderFactory</c> de acuerdo a
        ///     los datos del archivo de configuracion
        /// </summary>
        /// <returns>
        ///     El datasource a ser utilizado para la conexion o NULL
        ///     si no se logra crear el mismo desde los datos de configuracion.
        /// </returns>
        public DbProviderFactory GetFactory()
        {
            // The provider factory is resolved lazily from providerInvariantName on first use; it
            // returns null when no configuration is set or no provider name is given.
            if (_configXml != null && _configXml.factoryBD == null)
                _configXml = SingletonProvider<ConfiguracionSingleton>.Instance.SetFactory(_configXml);
            return _configXml?.factoryBD;
        }

        /// <summary>
        ///     Generar la cadena de conexion para realizar la conexion
        /// </summary>
        /// <returns></returns>
        public string GetCnxString()
        {
            return _configXml.connectionString;
        }

        /// <summary>
        ///     Configuraci&oacute;n obtenida desde el archivo
        ///     de configuraci&oacute;n de la app
        /// </summary>
        public RepositorioElement configuracionXML
        {
            get { return _configXml; }
            set { _configXml = value; }
        }

        public string keyFactory { get; set; }
        public string keyConfiguracion { get; set; }

        public bool useCache { get; set; }
        public string nombreCnx { get; set; }
        public virtual string esquema { get; set; }

        public string cnString => _configXml?.connectionString;

        /// <summary>
        ///     Obtiene el providerInvariantName del
        ///     archivo de configuracion
        /// </summary>
        public string provider { get; set; }

        /// <summary>
        ///     Obtiene el valor correspondiente al campo factoryTypeName
        ///     del archivo de configuracion
        /// </summary>
        public string factoryTypeName { get; set; }

        //////////////////// CONSTRUCTORES ///////////////

        public ConfiguracionConexion()
        {
            // Every constructor first makes sure the repository list from the config file is
            // loaded.
            ConfiguracionHelper.GetConfigListRepositorios();
        }

        /// <summary>
        ///     Constructor para obtener la factoria de conexion a una base de datos por parte de
        ///     nhibernate desde el archivo de configuracion
        /// </summary>
        /// <param name="nombre">Nombre del atributo name</param>
        public ConfiguracionConexion(string nombre) : this()
        {
            configuracionXML = ConfiguracionHelper.SetConfiguracionRepositorioFromName(nombre);
            keyConfiguracion = nombre;
        }

        /// <summary>
        ///     Constructor para obtener la factoria de conexion a una base de datos por parte de
        ///     nhibernate desde una cadena de conexion y la factoria de acceso a la BD
        /// </summary>
        /// <param name="nombre"></param>
        /// <param name="connectionString">Cadena de Conexion</param>
        /// <param name="factory">Instancia del proveedor de conexion de BD</param>
        public ConfiguracionConexion(string nombre, DbConnectionStringBuilder connectionString,
            DbProviderFactory factory) : this()
        {
            configuracionXML =
                ConfiguracionHelper.SetConfiguracionRepositorioFromCnxString(nombre, connectionString.ToString(),
                    factory);
            // The key is taken from the resulting element name, not from the nombre argument
            // directly.
            keyConfiguracion = configuracionXML.Name;
        }


        /// <summary>
        ///     Constructor para obtener la factoria de conexion a una base de datos por parte de
        ///     nhibernate desde una cadena de conexion y el proveedor de acceso a la BD
        /// </summary>
        /// <param name="nombre"></param>
        /// <param name="connectionString">Cadena de Conexion</param>
        /// <param name="providerInvariantName">
        ///     Proveedor de acceso a la BD
        ///     <c>System.Data.SqlClient</c>
        /// </param>
        public ConfiguracionConexion(string nombre, DbConnectionStringBuilder connectionString,
            string providerInvariantName) : this()
        {
            configuracionXML =
                ConfiguracionHelper.SetConfiguracionRepositorioFromCnxString(nombre, connectionString.ToString(),
                    providerInvariantName);
            keyConfiguracion = configuracionXML.Name;
        }

        /// <summary>
        ///     Constructor para obtener la factoria de conexion a una base de datos por parte de
        ///     nhibernate desde los elementos de configuracion
        /// </summary>
        /// <param name="nombre">Nombre del Atributo name</param>
        /// <param name="configuracionElement"> Elemento Configuracion </param>
        public ConfiguracionConexion(string nombre, RepositorioElement configuracionElement) : this()
        {
            configuracionXML = ConfiguracionHelper.SetConfiguracionRepositorioFromElement(configuracionElement);
            keyConfiguracion = configuracionXML.Name;
        }

        /// <summary>
        ///     Constructor para obtener la factoria de conexion a una base de datos por parte de
        ///     nhibernate desde los datos del cursor de acceso a la base de datos
        /// </summary>
        /// <param name="nombre">Nombre del Atributo name</param>
        /// <param name="cnx">Conexion de Acceso a Base de Datos con acceso a los datos de la BD</param>
        public ConfiguracionConexion(string nombre, IDbConnection cnx) : this()
        {
            // The provider factory is taken from the live connection, so the cast requires cnx to
            // be a DbConnection.
            var configElement = new RepositorioElement
            {
                factoryBD = DbProviderFactories.GetFactory((DbConnection) cnx),
                connectionString = cnx.ConnectionString
            };
            configuracionXML = ConfiguracionHelper.SetConfiguracionRepositorioFromElement(nombre, configElement);
            keyConfiguracion = configuracionXML.Name;
        }

        /// <summary>
        /// Builds the cache key "{keyFactory}_{keyConfiguracion}". When keyFactory is blank a fresh
        /// GUID is used, e.g. "3f2a…_Polizas", so items without an explicit keyFactory never share
        /// a cached factory. The method also stores the key in nombreCnx.
        /// </summary>
        public virtual string GetNombreCnx()
        {
            if (string.IsNullOrWhiteSpace(keyFactory))
                keyFactory = Guid.NewGuid().ToString();
            if (string.IsNullOrWhiteSpace(keyConfiguracion))
                keyConfiguracion = configuracionXML.Name;
            nombreCnx = $"{keyFactory}_{keyConfiguracion}";
            return nombreCnx;
        }

        //<summary>
        //Metodo Equals de comparacion
        //</summary>
        //<param name="obj"></param>
        //<retunrs></retunrs>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var p = obj as ConfiguracionConexion;
            if (p == null)
                return false;
            // Equality is based on the cache key, and calling GetNombreCnx may assign keys on both
            // objects as a side effect.
            if (GetNombreCnx() == p.GetNombreCnx())
                return true;

            return false;
        }

        //<summary>
        //Metodo GetHashCode
        //</summary>
        //<param></param>
        //<retunrs></retunrs>
        public override int GetHashCode()
        {
            return GetNombreCnx().GetHashCode();
        }
    }

    internal class ConvenionNombreTabla : IConvention
    {
        public ConvenionNombreTabla()
        {
        }
    }
}
