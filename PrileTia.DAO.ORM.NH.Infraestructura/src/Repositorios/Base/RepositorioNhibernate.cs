using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NHibernate;
using NHibernate.Linq;
using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios;
using PrileTia.Utilidades.Generales.Extenciones;
using PrileTia.Utilidades.Generales.Patterns;
using T = System.Reflection.PropertyInfo;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    /// <summary>
    /// Base repository that owns one factory, one session and one transaction and hands the session
    /// to its IRepositorioEntity properties.
    /// </summary>
    public abstract class RepositorioNHibernate : Repositorio, IRepositorioNHibernate
    {
        #region Propiedades
        private static readonly object _objLock = new object();

        private ISessionFactory _factory;
        private ISession _session;
        private ITransaction _transaccion;

        private ISessionFactoryManagerItem _managerCnx = null;

        /// <summary>
        /// los setting de configuracion que determinan el comportamiento de la sessionFactory. de nhibernate
        /// </summary>
        public ISessionFactoryManagerItem Configuracion {
            get
            {

                // The item is created once and updated on every read, so each access writes the
                // current mapping attribute and timeout into it again.
                if (_managerCnx == null )
                {
                    _managerCnx = new SessionFactoryManagerItem();
                }

                // caso en que no fue llamado algun constructor con los parametros conenxion
                if (string.IsNullOrEmpty(connectionString))
                {
                    // With no connection string the key is resolved through the configuration
                    // list; the ref call may change the key, so it is copied back before naming
                    // the connection.
                    var kc = keyConfiguracion ?? string.Empty;
                    RepositoriosExtencion.SetConfiguracionRepositorioCnx(ref kc, this, SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios);
                    keyConfiguracion = kc;
                    _managerCnx.tipoBd = tipoMotorSQL;
                    _managerCnx.cnString = connectionString;
                    // The connection name joins type and key, e.g. a type Foo with key "prod"
                    // gives "Foo_prod".
                    _managerCnx.nombreCnx = $"{GetType().Name}_{keyConfiguracion}";
                }
                else
                {
                    // When a connection string already exists it is handed on with its engine, its
                    // name and the current factory, which can be null before OpenFactory has run.
                    _managerCnx.factorySession = _factory;
                    _managerCnx.tipoBd = tipoMotorSQL;
                    _managerCnx.cnString = connectionString;
                    _managerCnx.nombreCnx = $"{GetType().Name}_{keyConfiguracion}";
                }

                _managerCnx.atributoMapping = atributoMap;
                _managerCnx.CommandTimeout = CommandTimeOut; 

                return _managerCnx;
            }
        }

        ISessionFactoryManagerItem IRepositorioNHibernate.Configuracion
        {
            get
            {
                return Configuracion;
            }
            set
            {
                _managerCnx = value;
            }
        }

        /// <summary>
        /// Retorna una factory valida y la deja asi en caso que esta no este abierta o nula. 
        /// </summary>
        public ISessionFactory Factory
        {
            get
            {
                // caso en que el repositorio no tenga ninguna conexion abierta. 
                if (_factory == null || _factory.IsClosed)
                {
                    // Reading Configuration here can fill connectionString and keyConfiguracion
                    // before the factory is opened.
                    OpenFactory(Configuracion);
                }

                return _factory;
            }
            set
            {
                _factory = value;
            }
        }

        /// <summary>
        /// Retorna una session valida y la deja asi en caso que esta no este abierta o nula. 
        /// </summary>
        public ISession Session
        {
            get
            {
                // verifica la que la session este abierta, y consulta. 

                // caso en que la session sea absolutamente nula. 
                if (_session == null || _session?.IsOpen == false)
                {
                    // The lock is shared by every instance, so sessions of different repositories
                    // open one at a time; the null check sits outside the lock.
                    lock (_objLock)
                    {
                        _session = Factory.OpenSession();
                        SetCnx(); 
                    }
                   
                }
                return _session;
            }
            set
            {
                _session = value;
            }
        }

     
        public ITransaction Transaccion
        {
            get
            {
                return _transaccion;
            }
            set
            {
                _transaccion = value;
            }
        }
        #endregion

        #region Constructor
        public RepositorioNHibernate() { }

        public RepositorioNHibernate(string connectionString, string keyConfiguracion = null) : base(connectionString, keyConfiguracion) { }

        public RepositorioNHibernate(string keyConfiguracion) : base(keyConfiguracion) { }

        public RepositorioNHibernate(Attribute t, string keyConfiguracion) : base(t, keyConfiguracion) { }

        public RepositorioNHibernate(string ambiente, RepositorioElement configuracionElement) : base(ambiente, configuracionElement) { }
        #endregion
        
        /// <summary>
        /// Metodo que realiza el seteo de a conexion forzosa. 
        /// </summary>
        /// <param name="session"></param>
        /// <param name="factory"></param>
        public void SetConexion(ISession session, ISessionFactory factory)
        {
            AbrirConexionBD(session,factory);
        }

        /// <summary>
        /// Asigna a las clases hijas que sean del tipo IRepositoryEntity, la composicion de la session. 
        /// </summary>
        protected void BindingSession()
        {
            var properties = GetType().GetProperties(BindingFlags.Public|BindingFlags.Instance).ToList();
            foreach (T prop in properties )
            {
                bool encontrado = false;
                var tipoEncontrado = prop.PropertyType.RecuperarTipoGenerico("IRepositorioEntity`1", out encontrado);
                if (encontrado)
                {
                    var type = typeof(RepositorioNHibernateEntity<>);
                    var dynagenericType = type.MakeGenericType(tipoEncontrado); // tipo entity suyo. 
                    // Each entity repository receives the current session plus GetSession, so it
                    // can pick up a new session once this one closes.
                    var parametro = Activator.CreateInstance(dynagenericType,Session,new Func<ISession>(GetSession));
                    prop.SetValue(this,parametro);
                }
            }
        }

        private void OpenFactory(ISessionFactoryManagerItem conf)
        {
            conf.keyConfiguracion = keyConfiguracion;
            // The factory key is the concrete type name, so repositories of the same type are
            // given the same key.
            conf.keyFactory = GetType().Name; 
            conf.OpenFactory(conf);
            _factory = conf.factorySession;
        }

        public ISession GetSession()
        {
            return Session;
        }

        /// <inherited />
        public override bool AbrirConexionBD()
        {
            // determina que la conexion se rompio. 
            BindingSession();
            return Session.IsOpen;
        }

        /// <summary>
        /// Fuerza el cierre de la conexion. 
        /// </summary>
        public override void ClearPool()
        {
            try
            {
                if (_session != null)
                {
                    // The pool is only cleared when the connection is open; a closed connection
                    // leaves the session untouched and still open.
                    if (_session.Connection.State == System.Data.ConnectionState.Open)
                    {
                        _session.Connection.Close();
                        // The provider assembly is loaded by name and ClearPool is called by
                        // reflection; any failure, including a missing assembly, is swallowed.
                        Assembly assembly = Assembly.Load("Sybase.AdoNet2.AseClient");
                        MethodInfo myMethod = assembly.GetType("Sybase.Data.AseClient.AseConnection").GetMethod("ClearPool");
                        myMethod.Invoke(_session.Connection, null);
                        if (_session.IsOpen) _session.Close();
                        _session.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // no se realiza nada. en caso de problemas. 
            }
        }

        public bool AbrirConexionBD(ISession session, ISessionFactory factory)
        {
            _factory = factory;
            _session = session;
            // The session is set before BindingSession so the entity repositories receive this
            // session instead of opening a new one.
            SetCnx();
            BindingSession();
            return true;
        }
 
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // ClearPool can already dispose the session; the second Close and Dispose
                    // below are then called on a disposed session.
                    ClearPool(); 
                    if (_session != null)
                    {
                        if (_session.IsOpen) _session.Close();                      
                        _session.Dispose();
                    }
                }
                // Indicate that the instance has been disposed.
                disposed = true;
            }
        }

        public void BeginTransaction()
        {
            // Session opens a session when none is open yet.
            _transaccion = Session.BeginTransaction();
        }

        public void RollBackTransaction()
        {
            if(_transaccion != null )
                _transaccion.Rollback();
        }

        public void Flush()
        {
            Session.Flush();
        }

        public void CommitTransaction()
        {
            if(_transaccion != null ) _transaccion.Commit();
        }

        public void Evict(object registro)
        {
            try
            {
                // Errors from Evict are swallowed, so an entity the session does not track is
                // ignored.
                Session.Evict(registro);
            }
            catch (Exception e)
            {
                // no se ejecuta. en caso de no tener el registro. 
            }
        }

        /// <summary>
        /// Store procedure y sus administradores. 
        /// </summary>
        /// <typeparam name="Tin"></typeparam>
        /// <typeparam name="Tout"></typeparam>
        /// <param name="attrParametrosIn"></param>
        /// <param name="attrParametrosOut"></param>
        /// <returns></returns>
        public IStoreProcedure<Tout> StoreProcedureWithOutputParam<Tin, Tout>(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager<Tout>(new StoreProcedureParametersOutputBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }

        public IStoreProcedure<Tout> StoreProcedureNormaParam<Tout>(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager<Tout>(new StoreProcedureNormalBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }
        
        public IStoreProcedure<Tout> StoreProcedureWithOutputParam<Tout>(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager<Tout>(new StoreProcedureParametersOutputBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }

        public IStoreProcedure<Tout> StoreProcedureNormalParam<Tout>(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager<Tout>(new StoreProcedureNormalBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }

        public IStoreProcedure StoreProcedureWithOutputParam(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager(new StoreProcedureParametersOutputBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }

        public IStoreProcedure StoreProcedureNormalParam(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager(new StoreProcedureNormalBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }
        /// <summary>
        /// Consultas
        /// </summary>
        /// <returns></returns>
        public ConsultasCriteriosManager ConsultasCriterios()
        {
            return new ConsultasCriteriosManager(Session);
        }

        /// <summary>
        /// agrega a configuracion de las clases que implementaran el mapping. 
        /// </summary>
        /// <param name="tipo"></param>
        protected void AddLibreriaMapping(Type tipo)
        {
            // Mapping types must be added before the factory is first opened to be part of it.
            Configuracion.listadoClasesMapping.Add(tipo);
        }

        /// <summary>
        /// agrega de forma masiva 
        /// </summary>
        /// <param name="tipos"></param>
        protected void AddLibreriaMapping(IEnumerable<Type> tipos)
        {
            Configuracion.listadoClasesMapping.AddRange(tipos);
        }

        /// <summary>
        /// Nombre completo 
        /// </summary>
        /// <param name="nombresLibreriasMapping"></param>
        protected void AddLibreriaMapping(string[] nombresLibreriasMapping)
        {
            foreach (var nombre in nombresLibreriasMapping)
            {
                // Assembly.Load throws for an unknown name, and names listed before it are already
                // added.
                var assembly = Assembly.Load(nombre);
                Configuracion.listadoLibreriasMapping.Add(assembly.GetName());
            }
           
        }

        private void SetCnx()
        {
            
        }
    }
}
