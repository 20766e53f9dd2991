using System.Collections.Generic;
using System.Data.Common;
using NHibernate;

namespace PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM
{
    /// <summary>
    ///     Clase que Gestiona las conexiones desde el plano del archivo
    ///     de configuraci&oacute;n
    /// </summary>
    public class ConfigCnxOrm
    {
        /// <summary>
        /// Cache of built factories keyed by nombreCnx; every access locks on this dictionary
        /// instance, so the field must not be reassigned while in use.
        /// </summary>
        private volatile Dictionary<string, ISessionFactoryManagerItem> _factoryItems =
            new Dictionary<string, ISessionFactoryManagerItem>();

        public ConfigCnxOrm()
        {
            // Replaces the instance created by the field initializer before any lock can be taken
            // on it.
            _factoryItems = new Dictionary<string, ISessionFactoryManagerItem>();
        }

        /// <summary>
        ///     Elimina o quita una conexion de la cache
        /// </summary>
        /// <param name="name">Id o llave a ser limpiada</param>
        public void QuitarCache(string name)
        {
            // Closes and disposes the factory before removing its entry, so a factory in the cache
            // is never left open without an owner.
            lock (_factoryItems)
            {
                if (_factoryItems.ContainsKey(name))
                {
                    var item = _factoryItems[name];
                    var factory = item.factorySession;
                    if (!factory.IsClosed)
                        factory.Close();
                    factory.Dispose();
                    _factoryItems.Remove(name);
                }
            }
        }

        /// <summary>
        ///     Realiza la limpieza completa de las conexiones
        ///     que se encuentran en cache
        /// </summary>
        public void LimpiarCache()
        {
            lock (_factoryItems)
            {
                foreach (var kp in _factoryItems)
                {
                    // A factory that is already closed is still disposed.
                    if (!kp.Value.factorySession.IsClosed)
                        kp.Value.factorySession.Close();
                    kp.Value.factorySession.Dispose();
                }
                _factoryItems.Clear();
            }
        }

        /// <summary>
        ///     Intenta obtener la Factory Item para un repositorio del archivo
        /// </summary>
        /// <param name="nombre">Llave del Repositorio</param>
        /// <returns>Factory de NHibernate ya sea nueva o de cache</returns>
        public ISessionFactory GetFromCache(string nombre)
        {
            // Builds an item carrying only a name; GetFromCache derives the lookup key through
            // GetNombreCnx, which may overwrite this name.
            var sessionFactory = new SessionFactoryManagerItem {nombreCnx = nombre};
            return GetFromCache(sessionFactory);
        }

        /// <summary>
        /// Leaves factorySession null so the evicted item cannot hand out a disposed factory.
        /// </summary>
        private void CerrarFactory(ISessionFactoryManagerItem itemCnx)
        {
            itemCnx.factorySession.Close();
            itemCnx.factorySession.Dispose();
            itemCnx.factorySession = null;
        }

        /// <summary>
        ///     Intenta obtener la Factory Item para un repositorio del archivo
        /// </summary>
        /// <param name="item">Item con Factory y llave del Repositorio</param>
        /// <returns>Factory de NHibernate ya sea nueva o de cache</returns>
        public ISessionFactory GetFromCache(ISessionFactoryManagerItem item)
        {
            ISessionFactory result = null;
            ISessionFactoryManagerItem itemCnx = null;
            lock (_factoryItems)
            {
                // GetNombreCnx also sets item.nombreCnx, so the Remove and Add calls below use the
                // same key as this lookup.
                var valueCnx = item.GetNombreCnx();
                if (_factoryItems.ContainsKey(valueCnx))
                {
                    itemCnx = _factoryItems[valueCnx];
                }
                if (itemCnx != null)
                {
                    result = itemCnx.factorySession;
                    if (result != null)
                    {
                        // A cached factory that was closed externally is discarded and rebuilt
                        // rather than returned.
                        if (result.IsClosed)
                        {
                            CerrarFactory(itemCnx);
                            _factoryItems.Remove(item.nombreCnx);
                            itemCnx = null;
                        }
                    }
                }

                if (itemCnx == null)
                {
                    // Mapping classes must be generated before the Fluent configuration is built,
                    // and the build happens inside the lock so two callers never create a factory
                    // for the same key. If the build throws, nothing is added to the cache.
                    item.GenerarClasesMapping();
                    item.configuracion = NhibernateHelper.CreateSessionFactory(item);
                    item.factorySession = item.configuracion.BuildSessionFactory();
                    // Add throws if the key already exists, but the checks above guarantee it was
                    // absent or removed.
                    _factoryItems.Add(item.nombreCnx, item);
                    result = item.factorySession;
                }
                else
                    result = itemCnx.factorySession;
            }
            return result;
        }

        /// <summary>
        ///     Intenta obtener la Factory o crear una nueva desde los
        ///     datos de la conexi&oacute;n
        /// </summary>
        /// <param name="item">Datos para la Factory de la conexi&oacute;n</param>
        /// <returns>Factory de NHibernate ya sea nueva o de cache</returns>
        public ISessionFactory CreateSessionHibernateFactory(ISessionFactoryManagerItem item)
        {
            return GetFromCache(item);
        }
    }
}
