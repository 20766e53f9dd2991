/*
 * Base for contexts that keep their repositories in a dictionary keyed by name. Subclasses
 * implement RegistraRepositorios and InicializaRepositorios and register each repository through
 * AddRepositorio. CargarRepositorios then has every registered repository run
 * CargarRepositorio(true), and Dispose disposes each repository once.
 */
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using System.Collections.Generic;
using System;
using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Contextos.Base
{
    #pragma warning disable 1591
  
   public  abstract class ContextoAbstract : IDisposable
    {
        protected Dictionary<string,  IRepositorio> _repositorios= new Dictionary<string,  IRepositorio>();
        public List<RepositorioElement> Listadoconfiguracion { get; private set; }

        public ContextoAbstract()
        {
          // Runs whenever any subclass is constructed, before the body of the subclass
          // constructor.
          ConfiguracionHelper.GetConfigListRepositorios();
          
        }

        protected bool disposed = false;

        protected void AddRepositorio(string clave, IRepositorio repositorio)
        {
            // Dictionary.Add throws ArgumentException for a key that is already registered, so
            // each key can be used only once.
            _repositorios.Add(clave,repositorio);
        }

        private void CargaRepositorio(KeyValuePair<string, IRepositorio> item)
        {
            string key=item.Key;
            IRepositorio repositorio=item.Value;
            repositorio.CargarRepositorio(true);
        }

        protected void CargarRepositorios()
        {
            // Repositories load in the dictionary's enumeration order; an exception from one
            // repository stops the loop before the rest are loaded.
            foreach (KeyValuePair<string, IRepositorio> item in _repositorios)
            {
                CargaRepositorio(item);
            }
        }

        /// <summary>
        /// Registra repositorios abstractos
        /// </summary>

        protected abstract void RegistraRepositorios();
        /// <summary>
        /// Inicializar repositorios abstractos
        /// </summary>
        protected abstract void InicializaRepositorios();
        /// <summary>
        /// Dispose de contextos 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~ContextoAbstract()
        {
            Dispose(false);
        }        
        /// <summary>
        /// Liberacion de repositorios
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Note disposing has been done.
                    disposed = true;

                    // Each repository must implement IDisposable, or the cast throws
                    // InvalidCastException. Only the disposing path releases repositories, so a
                    // call from the finalizer does nothing, and the disposed flag turns later
                    // Dispose calls into no-ops.
                    foreach (KeyValuePair<string, IRepositorio> item in _repositorios)
                    {
                       ((IDisposable)item.Value).Dispose();
                    }
                }
            }
        }


    }
}
#pragma warning restore 1591
