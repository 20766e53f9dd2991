/*
 * Wraps one Autofac ContainerBuilder and the container built from it. Registrations go in through
 * RegistrarInstancia, then Build creates the container once under the shared lock. Container stays
 * null until Build runs.
 */
using Autofac;
using System;

namespace PrileTia.Servicios.Web.Rest.AuthServer.Util
{
    public class HelperContainerIOC
    {
        #region Miembros Privados

        private IContainer _container;

        /// <summary>
        /// This single lock object guards both building and registering, so the two never overlap.
        /// </summary>
        private readonly object _lock;

        private ContainerBuilder _builder;
        #endregion

        #region Constructores
        public HelperContainerIOC()
        {
            _lock = new object();
            _builder = new ContainerBuilder();

        }
        #endregion

        #region Propiedades Miembros
        public IContainer Container
        {
            get { return _container; }
        }

        public ContainerBuilder Builder
        {
            get { return _builder; }
        }

        #endregion

        #region Metodos Publicos

        public void Build()
        {
            lock (_lock)
            {
                try { 
                    // Only the first Build creates the container, and later calls return without
                    // rebuilding, so registrations added afterwards never reach Container.
                    if (_container == null)
                        _container = _builder.Build();
                } 
                catch (Exception ex) {
                    throw new InvalidOperationException("No se pudo construir el contenedor", ex);
                 }
            }
        }

        public void RegistrarInstancia<T>(T dato) where T : class
        {
            lock (_lock)
            {
               
                try {
                    // Registers the instance as T and as its own type unless T is already
                    // registered, so the first instance given for a type wins. Any exception here
                    // is discarded and the call returns normally.
                    _builder.Register(ca => dato).As<T>().AsSelf().IfNotRegistered(typeof(T));
                }
                catch (Exception) {
                }
            }
        }
        #endregion


    }
}
