using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using NHibernate;
using PrileTia.DAO.ORM.NH.Infraestructura.Base;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using PrileTia.Utilidades.Generales.Extenciones;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    /// <summary>
    /// Holds one lazily created factory and session per repository instance; the derived class
    /// supplies the mappings through ConfigMapping.
    /// </summary>
    public abstract class RepositorioNHibernate2 : Repositorio, IRepositorioNHibernate
    {
        #region atributos    
        private ISessionFactory _factory;
        private ISession _session;
        private ITransaction _transaccion;
        private static readonly object _objLock = new object();
        private ISessionFactoryManagerItem _configuracion;      

        #endregion atributos

        #region Mapping
        protected abstract void ConfigMapping();
        #endregion
        #region constructores
        public RepositorioNHibernate2()
        {
            // Runs before the derived constructor body, so entity repositories are created while
            // derived fields are still unset.
            ConfigurarIOC();
        }

        public RepositorioNHibernate2(ISessionFactoryManagerItem configuracion) 
        {
            _configuracion = configuracion;
            ConfigurarIOC();
        }
        #endregion


        #region Inteface

        #region Propiedades

        /// <summary>
        /// esta propiedad tiene en cuenta la configuracion del Mapeo
        /// </summary>
        public ISessionFactoryManagerItem Configuracion
        {
            get { return  _configuracion; }
            set { _configuracion = value; }
        }


        public void  Evict(object registro)
            {
              try
                {
                  
                      Session.Evict(registro);
                  
                }
                catch (Exception)
                {
                    
                }
            }
        
        /// <summary>
        /// En caso de error de conexión esta propiedad se cerrar la factoria para crear una nueva.
        /// Esto con el objetivo que en el siguiente intento se habra nueva conexion satisfactoriamente
        ///  buscando la prioridad por el campo orderConnection
        /// </summary>
        public ISessionFactory Factory
        {
            #region NEWCODE
            get
            {
                // The factory is rebuilt after it is closed. This requires Configuracion to be
                // set; the parameterless constructor leaves it null.
                if (_factory == null || _factory.IsClosed)
                {
                    //---> configurando el objeto de mapeo
                    Configuracion.MappingSettings = ConfigMapping;
                    //--> Abriendo la factoria
                    Configuracion.OpenFactory();
                    _factory = Configuracion.factorySession;
                }
                return _factory;
            }
            #endregion NEWCODE            
            set { _factory = value; }
        }

        public ISession Session
        {
            #region NEWCODE
            get
            {
                // The lock is shared by every instance because it is static, but the null check
                // runs outside it, so two threads can each open a session and one overwrites the
                // other.
                if (_session == null || !(_session?.IsOpen ?? false))
                    lock (_objLock)
                        _session = Factory.OpenSession();

                return _session;
                #endregion NEWCODE
            }
            set { _session = value; }
        }

        public ITransaction Transaccion
        {
            get { return _transaccion; }
            set { _transaccion = value; }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// la conexion se abre al momento de obtener la sesion
        /// </summary>
        /// <returns></returns>
        public override bool AbrirConexionBD()
        {
            return true;
        }

        /// <summary>
        /// cierra la conexion abierta y limpia el pool de conexiones del proveedor Sybase
        /// </summary>
        public override void ClearPool()
        {
            try
            {
                // Throws if no session has been opened; the empty catch hides that exception, as
                // well as a provider other than Sybase, where Assembly.Load fails.
                if (_session.Connection.State == ConnectionState.Open)
                {
                    _session.Connection.Close();
                    // The Sybase provider is loaded by reflection so that the project takes no
                    // compile-time reference on it.
                    Assembly ensambladoProveedor = Assembly.Load("Sybase.AdoNet2.AseClient");
                    MethodInfo metodoClearPool = ensambladoProveedor.GetType("Sybase.Data.AseClient.AseConnection").GetMethod("ClearPool");
                    // ClearPool is invoked with the connection as the target, as an instance
                    // method, not as a static one.
                    metodoClearPool.Invoke(_session.Connection, null);
                    if (_session.IsOpen) _session.Close();
                    _session.Dispose();
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion


        #region Transacciones
        public void BeginTransaction()
        {
            _transaccion = Session.BeginTransaction();
        }

        public void RollBackTransaction()
        {
            // These methods do nothing if BeginTransaction was never called. _transaccion is never
            // reset, so after a commit the same finished transaction is reused.
            if (_transaccion != null)
                _transaccion.Rollback();
        }

        public void CommitTransaction()
        {
            if (_transaccion != null)
                _transaccion.Commit();
        }

        public void Flush()
        {
            Session.Flush();
        }
        #endregion
        #region StoreProcedure
        
        /// <summary>
        /// que tiene en cuenta tipos de parametros atributados  como entradas y otros parametros atributados  como salidas (out)
        /// </summary>
        /// <typeparam name="Tin"></typeparam>
        /// <typeparam name="Tout"></typeparam>
        /// <param name="snAddAttParametrosIn"></param>
        /// <param name="snAddAttParametrosOut"></param>
        /// <returns></returns>
        public IStoreProcedure<Tout> StoreProcedureWithOutputParam<Tin, Tout>(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager<Tout>(new StoreProcedureParametersOutputBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }

        public IStoreProcedure<Tout> StoreProcedureNormaParam<Tout>(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager<Tout>(new StoreProcedureNormalBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }

        /// <summary>
        /// conserva todas las caracteristicas de StoreProcedureWithOutputParam pero no posee tipo IN
        /// </summary>
        /// <typeparam name="Tout"></typeparam>
        /// <param name="snAddAttParametrosOut"></param>
        /// <returns></returns>
        public IStoreProcedure<Tout> StoreProcedureWithOutputParam<Tout>(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager<Tout>(new StoreProcedureParametersOutputBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }
        /// <summary>
        /// Solo cuenta con parametros IN
        /// </summary>
        /// <typeparam name="Tout"></typeparam>
        /// <param name="snAddAttParametrosIn"></param>
        /// <returns></returns>
        public IStoreProcedure<Tout> StoreProcedureNormalParam<Tout>(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager<Tout>(new StoreProcedureNormalBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }

        //NO GENERICO
        public IStoreProcedure StoreProcedureWithOutputParam(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager(new StoreProcedureParametersOutputBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }

        public IStoreProcedure StoreProcedureNormalParam(Type attrParametrosIn = null, Type attrParametrosOut = null)
        {
            return new StoreProcedureManager(new StoreProcedureNormalBehavior(), Session, attrParametrosIn, attrParametrosOut);
        }
        #endregion
        #region consultasCriterios
        public ConsultasCriteriosManager ConsultasCriterios()
        {
            return new ConsultasCriteriosManager(Session);
        }
        #endregion
        #region DML
        /// <summary>
        /// OPERACION INSERTAR
        /// </summary>
        /// <param name="obj"></param>
        public void InsertarRegistro(object obj)
        {
            // Every single-record operation flushes immediately, so the list overloads issue one
            // flush per item.
            if (obj != null)
            {
                Session.Save(obj);
                Session.Flush();
            }
        }

        public void InsertarRegistro(IEnumerable<object> tabla)
        {
            // Any() enumerates the sequence once before the loop, so a lazily built sequence is
            // evaluated twice.
            if (tabla != null && tabla.Any())
                foreach (var item in tabla)
                    InsertarRegistro(item);
        }

        /// <summary>
        /// OPERACION INSERTAR O ACTUALIZAR
        /// </summary>
        /// <param name="obj"></param>
        public void InsertarActualizarRegistro(object obj)
        {
            if (obj != null)
            {
                Session.SaveOrUpdate(obj);
                Session.Flush();
            }
        }

        public void InsertarActualizarRegistro(IEnumerable<object> tabla)
        {
            if (tabla != null && tabla.Any())
                foreach (var item in tabla)
                    InsertarActualizarRegistro(item);
        }

        public void ActualizarRegistro(object obj)
        {
            if (obj != null)
            {
                Session.Update(obj);
                Session.Flush();
            }
        }

        public void ActualizarRegistro(IEnumerable<object> tabla)
        {
            if (tabla != null && tabla.Any())
                foreach (var item in tabla)
                    ActualizarRegistro(item);
        }

        /// <summary>
        ///  OPERACION ELIMINAR
        /// </summary>
        /// <param name="obj"></param>
        public void EliminarRegistro(object obj)
        {
            if (obj != null)
            {
                Session.Delete(obj);
                Session.Flush();
            }
        }

        public void EliminarRegistro(IEnumerable<object> tabla)
        {
            if (tabla != null && tabla.Any())
                foreach (var item in tabla)
                    EliminarRegistro(item);
        }
        #endregion
        #region generarID

        /// <summary>
        /// este metodo obtner el ultimo id de la tabla enviada por parametro, desde el Ef
        /// </summary>
        /// <param name="ptabla">Tabla</param>
        /// <returns>ID obtenido del servidor</returns>
        public long GetIdTvariasUltNro(string ptabla)
        {
            try
            {
                WhereIsNotNullOrEmpty<string> whereIsNotNullOrEmpty = new WhereIsNotNullOrEmpty<string>(ptabla);
                // The table name is bound as a parameter. @ult_nro is declared INT, so the value
                // mapped to Int64 never exceeds the Int32 range.
                sql = @"DECLARE @ult_nro INT
                                                            EXEC spiu_tvarias_ult_nro @sn_muestra =0,
                                                                                      @nom_tabla = :nom_tabla,
                                                                                      @ult_nro = @ult_nro output  
                                                        select @ult_nro ult_nro ";
                var query = Session.CreateSQLQuery(sql).AddScalar("ult_nro", NHibernateUtil.Int64)
                    .SetParameter("nom_tabla", whereIsNotNullOrEmpty.tabla);
                return query.UniqueResult<long>();
            }
            catch (Exception ex)
            {
                
                // throw ex resets the stack trace to this point.
                throw ex;
            }
        }        


       
        #region dispose

        ////overiding de Dispose
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (_session != null)
                    {
                        // ClearPool already closes and disposes an open session, and the calls
                        // below repeat that. A second Close call on a disposed session may throw
                        // here.
                        ClearPool();
                        if (_session.IsOpen) _session.Close();
                        _session.Dispose();
                    }

                }
                disposed = true;

            }



        }
        #endregion

        #endregion
       
        #endregion

        #region metodos

        #region hibernate

        protected void AddLibreriaMapping(Type tipo)
        {
            _configuracion.AddLibreriaMapping(tipo);
        }
        protected void AddLibreriaMapping(IEnumerable<Type> tipos)
        {
            _configuracion.AddLibreriaMapping(tipos);
        }
        protected void AddLibreriaMapping(string[] nombresLibreriasMapping)
        {
            _configuracion.AddLibreriaMapping(nombresLibreriasMapping);
        }

        #endregion

        #region Funciones

        /// <summary>
        /// funcion para iniciar el objeto IOC de conexión. 
        /// Este objeto permite que pasado el repositorio, en el setting principal configure toda la conexion!!
        /// La conexión  debe estar separada por "_" ->
        /// ejemplo AA_BB_cc que es igual a AA.BB.cc (puede llegar a tener indefinidamente de niveles de separación)
        /// </summary>
        protected void ConfigurarIOC()
        {

            //-->CARGAR EL OBJETO CONEXION PRINCIPAL
            var propiedadesRepositorioActualGenerico = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(c => c.PropertyType.IsGenericTypeOf(typeof(IRepositorioEntity<>))).ToList();

            ///ahora de las propiedades obtener las que sean repositorios aux y estan inicializadas... para asi setearle el objeto de conexión
            foreach (var propRepoGenericActual in propiedadesRepositorioActualGenerico)
            {
                //--> Obtnemos el tipo de entidad entityModel
                Type entityModel = propRepoGenericActual.PropertyType.GetGenericArguments()[0];

                //-->Preparando el tipo de dato de la clase concreta
                Type genericType = typeof(RepositorioNHibernateEntity2<>);

                // The constructor receives this, so RepositorioNHibernateEntity2<T> must have a
                // constructor that accepts this repository type.
                Type constructedType = genericType.MakeGenericType(new Type[] { entityModel });

                propRepoGenericActual.SetValue(this, Activator.CreateInstance(constructedType, this));//-->se inicializa y envia en el contructor la conexion

            }



        }




        #endregion

        #endregion
    }
}
