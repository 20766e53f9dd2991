using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;

namespace PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig
{
    /// <summary>
    /// Process-wide holder of repository configurations, used through SingletonProvider.
    /// </summary>
    public class ConfiguracionSingleton
    {
        public string ambiente { get; set; }

        /// <summary>
        ///     Construstor incializa las variables necesarias o requeridas
        /// </summary>
        public ConfiguracionSingleton()
        {
            listadoConfiguracionRepositorios = new List<RepositorioElement>();
        }

        /// <summary>
        ///     Listado de la configuracion de los repositorios
        /// </summary>
        public List<RepositorioElement> listadoConfiguracionRepositorios { get; set; }

        /// <summary>
        ///     Establece y obtiene la Factory desde el proveedor
        ///     si es que no ha sido configurado ya para este repositorio
        /// </summary>
        /// <param name="element">Objeto donde se encuentran los datos de configuracion del repositorio</param>
        /// <returns>el mismo objeto con la factoria ya establecida y configurada</returns>
        public RepositorioElement SetFactory(RepositorioElement element)
        {
            // Leaves factoryBD null when no providerInvariantName is given; an unknown invariant
            // name makes GetFactory throw.
            if (element.factoryBD == null)
            {
                if (!string.IsNullOrWhiteSpace(element.providerInvariantName))
                {
                    var factory = DbProviderFactories.GetFactory(element.providerInvariantName);
                    element.factoryBD = factory;
                }
            }
            return element;
        }

        /// <summary>
        ///     Permite anadir los datos de configuracion del archivo de configuracion a la clase de configuracion
        /// </summary>
        /// <param name="element"></param>
        public void Add(RepositorioElement element)
        {
            lock (listadoConfiguracionRepositorios)
            {
                //Si no existe le anadimos a items.
                if (!listadoConfiguracionRepositorios.Where(c => c.Equals(element)).Any())
                {
                    element = SetFactory(element);
                    listadoConfiguracionRepositorios.Add(element);
                }
            }
        }

        /// <summary>
        ///     Agregamos la configuracion al singleton con respecto al añadido desde los objetos
        ///     de configuracion que se le pasa a esta funcion
        /// </summary>
        /// <param name="pambiente">
        ///     Entorno Application
        ///     <c>( Desarrollo, Test , Calidad, Demo y Produccion )</c>
        /// </param>
        /// <param name="repositorios">Datos de Configuracion para integrar al configurador</param>
        public void AgregarConfigFromObjects(string pambiente, List<RepositorioElement> repositorios)
        {
            // An ambiente that is already set is kept, and pambiente is ignored in that case.
            if (string.IsNullOrEmpty(ambiente))
            {
                if (string.IsNullOrEmpty(pambiente))
                {
                    throw new ArgumentException("Se requiere un nombre de ambiente", nameof(pambiente));
                }
                ambiente = pambiente;
            }
            foreach (var repos in repositorios)
                Add(repos);
        }

        /// <summary>
        ///     Permite cargar el listado de configuracion desde el archivo de configuracion
        /// </summary>
        /// <param name="seccion">
        ///     Nombre de la seccion donde se encuentran los datos de configuracion en el
        ///     archivo app o web del progama ejecutable
        /// </param>
        public void CargarConfigFromAppConfig(string seccion)
        {
            // The file is loaded at most once; after any file-sourced element is present, later
            // calls return immediately.
            lock (listadoConfiguracionRepositorios)
                if (listadoConfiguracionRepositorios.Any(c => c.origenFileConfig)) return;

            RepositorioElementCollection repositorios = null;
            var configSection = ConfigurationManager.GetSection(seccion);
            if (configSection != null)
            {
                repositorios = ((ConfiguracionORMSection) configSection).Repositorios;
                // The file value overwrites any ambiente set earlier from code.
                ambiente = ((ConfiguracionORMSection) configSection).ambiente;
            }
            if (repositorios != null && repositorios.Count > 0)
            {
                for (var i = 0; i < repositorios.Count; i++)
                    Add(repositorios[i]);
            }
        }
    }
}
