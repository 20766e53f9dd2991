using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using FluentNHibernate.Cfg;
using NHibernate;
using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.Constantes;

namespace PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM
{
    /// <summary>
    ///     Interface Item a ser procesada por la factory de NHIBERNATE que
    ///     se configurar&aacute; para lograr la conexi&oacute;n a un datasource
    /// </summary>
    public interface ISessionFactoryManagerItem
    {
        /// <summary>
        ///     Usa la cahe para la configuracion actual
        /// </summary>
        bool useCache { get; set; }


        /// <summary>
        ///     Notmbre del configuracion en el repositorio del
        ///     archivo
        /// </summary>
        string keyConfiguracion { get; set; }


        /// <summary>
        ///     Llave maestra para el grupo de factorias de NHIBERNATE que son
        ///     manejadas por la app o programa
        /// </summary>
        string keyFactory { get; set; }


        /// <summary>
        /// Returns the cache key and also assigns nombreCnx.
        /// </summary>
        string GetNombreCnx();

        /// <summary>
        ///     Llave principal para la cache que se ha creado a partir de la 
        ///     configuracion y la llave dada por aplicacion de forma interna
        /// </summary>
        string nombreCnx { get; set; }

        /// <summary>
        ///     Listado de las librerias de mapeo para este contexto de conexion
        /// </summary>
        List<AssemblyName> listadoLibreriasMapping { get; set; }

        /// <summary>
        ///     Listado de las clases de mapeo para esta conexion
        /// </summary>
        List<Type> listadoClasesMapping { get; set; }

        /// <summary>
        ///     Configuracion para la fabrica de conexciones de NHIBERNATE
        /// </summary>
        FluentConfiguration configuracion { get; set; }


        /// <summary>
        ///     Asigna un Timeout global a Command en esta conxion
        /// </summary>
        int? CommandTimeout { get; set; }

        /// <summary>
        ///     Factoria de conexcioens a un de NHIBERNATE
        /// </summary>
        ISessionFactory factorySession { get; set; }

        /// <summary>
        ///     Tipo de Base de Datos a ser usada
        /// </summary>
        TIPO_MOTOR_SQL tipoBd { get; set; }

        /// <summary>
        ///     Cadena de Conexion a la Base de Datos
        /// </summary>
        string cnString { get; set; }

        /// <summary>
        ///     Esquema a Utilizar en la Base de Datos
        /// </summary>
        string esquema { get; set; }

        /// <summary>
        ///     Datos del Xml Items de configuracion COnnectores a utilizar
        /// </summary>
        RepositorioElement configuracionXML { get; set; }

        /// <summary>
        ///     Attributo para el mapeo de las clases dsde la libreria o el ensamblado
        /// </summary>
        Attribute atributoMapping { get; set; }

        /// <summary>
        ///     Metodo que se encarga de mapear las clases a partir del codigo
        /// </summary>
        void GenerarClasesMapping();

        /// <summary>
        ///     Metodo para armar y obtener una lista de clases de mapeo de nhibernate
        /// </summary>
        /// <param name="listadoLibreriasMapping">Listado de librerias con clases de mapeo a ser utilizadas</param>
        /// <param name="listadoClasesMapping">Listado de clases de mapping a ser utilizadas</param>
        /// <param name="atributoMapping">Atributo para seleccionar clases de mapppeo</param>
        /// <param name="listadoClasesMappingForeign">Listado de otros repositorios </param>
        /// <returns>resultado de la operatoria</returns>
        List<Type> GenerarClasesMapping(List<AssemblyName> listadoLibreriasMapping, List<Type> listadoClasesMapping,
            Attribute atributoMapping,
            List<Type> listadoClasesMappingForeign = null);

        /// <summary>
        ///     Metodo para añadir una Libreria de mapeo repositoreios de NHIBERNATE
        /// </summary>
        /// <param name="tipo">Tipo del objeto</param>
        void AddLibreriaMapping(Type tipo);

        void AddLibreriaMapping(IEnumerable<Type> tipo);

        void AddLibreriaMapping(string[] ensamblados);


        /// <summary>
        /// These members are part of the contract that every implementing item must provide.
        /// </summary>
        void OpenFactory(ISessionFactoryManagerItem conf);
        void ArmarParametros();

        /// <summary>
        ///     Abre una Session de FACTORY y asigna la configuracion
        /// </summary>
        void OpenFactory();

        /// <summary>
        ///     Configuracion de mapeo para repositorio actual
        /// </summary>
        Action MappingSettings { get; set; }
    }
}
