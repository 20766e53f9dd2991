/*
 * Abstract base for repositories that hold a database connection and run raw SQL on it.
 * Constructors either load the configured repository list or register a configuration entry, and
 * they record a key, a connection string or a mapping attribute. The static ConectarRepositorio
 * factories create the concrete subclass by reflection with matching constructor arguments and
 * call CargarRepositorio(true) before returning it. Every SQL method builds its command through
 * ConfigurarComando. Dispose lets the subclass release its resources first and then closes the
 * connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Dapper;
using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.Constantes;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    public abstract class Repositorio : IDisposable, IRepositorio
    {
        protected bool disposed = false;

        protected string sql = string.Empty;

        public abstract void ClearPool();

        #region Constructor
        /// <summary>
        /// Loads the list of configured repositories; every constructor except the one taking a
        /// RepositorioElement chains here first.
        /// </summary>
        public Repositorio()
        {
            ConfiguracionHelper.GetConfigListRepositorios();
        }

        /// <summary>
        /// Registers the given element under ambiente and uses the element's Name as this
        /// repository's key, without loading the full list.
        /// </summary>
        public Repositorio(string ambiente, RepositorioElement configuracionElement)
        {
            ConfiguracionHelper.AgregarConfiguracionRepositorios(ambiente, configuracionElement);

            this.keyConfiguracion = configuracionElement.Name;
        }

        public Repositorio(string keyConfiguracion) : this()
        {
            this.keyConfiguracion = keyConfiguracion;
        }

        public Repositorio(string connectionString, string keyConfiguracion = null) : this()
        {
            this.connectionString = connectionString;
        }

        public Repositorio(Attribute at, string keyConfiguracion) : this()
        {
            this.atributoMap = at;
            this.keyConfiguracion = keyConfiguracion;
        }


        #endregion

        #region Atributos Publicos

        public System.Data.IDbConnection conexion { get; protected set; }

        public int? CommandTimeOut { get; set; }

        public string keyConfiguracion { get; set; }

        public Attribute atributoMap { get; set; }

        public string connectionString { get; set; }

        public TIPO_MOTOR_SQL tipoMotorSQL { get; set; }

        #endregion

        #region Metodos Estaticos

        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor on T.
        /// </summary>
        public static T ConectarRepositorio<T>() where T : IRepositorio
        {
            T repositorio = Activator.CreateInstance<T>();


            // Each factory overload calls CargarRepositorio(true) on the new instance before
            // handing it out.
            repositorio.CargarRepositorio(true);


            return repositorio;
        }

        public static T ConectarRepositorio<T>(string ambiente, RepositorioElement configuracionElement) where T : IRepositorio
        {
            // The argument array must match a public constructor declared on T, or Activator
            // throws MissingMethodException.
            T repositorio = (T)Activator.CreateInstance(typeof(T), new object[] {
                                                                                     ambiente,
                                                                                     configuracionElement
                                                                                    });

            repositorio.CargarRepositorio(true);


            return repositorio;
        }

        public static T ConectarRepositorio<T>(string keyConfiguracion) where T : IRepositorio
        {
            T repositorio = (T)Activator.CreateInstance(typeof(T), new object[] { keyConfiguracion });

            repositorio.CargarRepositorio(true);


            return repositorio;
        }

        /// <summary>
        /// A call with a single string binds to the keyConfiguracion overload above, because C#
        /// prefers the overload that needs no default parameter; to pass only a connection string,
        /// give the second argument or name the parameter.
        /// </summary>
        public static T ConectarRepositorio<T>(string connectionString, string keyConfiguracion = null) where T : IRepositorio
        {
            T repositorio = (T)Activator.CreateInstance(typeof(T), new object[] { connectionString, keyConfiguracion });

            repositorio.CargarRepositorio(true);


            return repositorio;
        }

        public static T ConectarRepositorio<T>(Attribute at, string keyConfiguracion) where T : IRepositorio
        {
            T repositorio = (T)Activator.CreateInstance(typeof(T), new object[] { at, keyConfiguracion });

            repositorio.CargarRepositorio(true);


            return repositorio;
        }

        #endregion

        #region Métodos Abstractos y Virtuales

        public abstract bool AbrirConexionBD();

        /// <summary>
        /// Returns false unless a subclass overrides it to open the given connection.
        /// </summary>
        public virtual bool AbrirConexionBD(IDbConnection c)
        {
            return false;
        }

        public virtual void InicializaRepositoriosAux()
        {

        }

        public virtual void GenerarTablasParametricas()
        {

        }

        #endregion



        #region Métodos Manejo de atributo mapper

        /// <summary>
        /// Indica si actualmente tiene un atributo mapper
        /// </summary>
        public bool SiExisteAtributoMapper()
        {

            return atributoMap != null;
        }

        #endregion

        #region Métodos de ejecución SQL

        /// <summary>
        /// The command is disposed once the statement has run, and the connection is left open.
        /// </summary>
        public void EjecutarComando(string ssql)
        {
            IDbCommand command = ConfigurarComando(ssql);
            command.ExecuteNonQuery();
            command.Dispose();
        }



        public object EjecutarComandoScalar(string ssql)
        {
            IDbCommand command = ConfigurarComando(ssql);
            object resultado = command.ExecuteScalar();
            command.Dispose();
            return resultado;

        }

        /// <summary>
        /// The command is not disposed here; the caller owns the returned reader, which keeps the
        /// connection busy until it is closed.
        /// </summary>
        public IDataReader EjecutarComandoReader(String ssql)
        {
            IDbCommand command = ConfigurarComando(ssql);
            return command.ExecuteReader();
        }


        /// <summary>
        /// All rows are copied into memory, and the using blocks dispose the reader and the command
        /// even if Load throws.
        /// </summary>
        public DataTable EjecutarComandoDataTable(string ssql)
        {
            DataTable tabla = new DataTable();
            using (IDbCommand command = ConfigurarComando(ssql))
            using (IDataReader reader = command.ExecuteReader())
                tabla.Load(reader);
            return tabla;

        }

        /// <summary>
        /// Configura el comando para la ejecución de Peticiones SQL.
        /// </summary>
        private IDbCommand ConfigurarComando(string ssql)
        {
            // An NHibernate repository runs its commands on the connection of its session.
            if (this is IRepositorioNHibernate repositorioNHibernate)
                this.conexion = repositorioNHibernate.Session.Connection;

            // When no connection is set, null is returned to the calling method.
            if (this.conexion == null)
                return null;

            // Only a Closed connection is opened; a connection in any other state is used as it
            // is.
            if (this.conexion.State == ConnectionState.Closed)
                this.conexion.Open();

            IDbCommand command = this.conexion.CreateCommand();
            // An unset CommandTimeOut gives 0, which for SqlClient means waiting without a time
            // limit.
            command.CommandTimeout = CommandTimeOut ?? 0;
            command.CommandText = ssql;

            return command;
        }

        #endregion

        #region Implementacion IDisposable

        /// <summary>
        /// Subclass cleanup runs first through Dispose(true). The connection is then closed and
        /// disposed only if it was not already closed, and any exception while closing is swallowed
        /// so Dispose does not throw from that step.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            if (this.conexion != null)
                try
                {
                    if (this.conexion.State != System.Data.ConnectionState.Closed)
                    {
                        this.conexion.Close();
                        this.conexion.Dispose();
                    }
                }
                catch (Exception)
                {
                }

            // Finalization is suppressed because cleanup has already run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer only calls Dispose(false) and never touches the connection.
        /// </summary>
        ~Repositorio()
        {
            Dispose(false);
        }

        protected abstract void Dispose(bool disposing);

        #endregion

    }
}
