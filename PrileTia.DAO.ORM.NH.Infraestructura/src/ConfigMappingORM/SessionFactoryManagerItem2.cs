using System;
using System.Data.Common;
using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.Constantes;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using NHibernate;

namespace PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM
{
    /// <summary>
    ///     Clase para definir la factory de NHIBERNATE para
    ///     la conexi&oacute;n a un datasource
    /// </summary>
    public class SessionFactoryManagerItem2 : SessionFactoryManagerItem
    {
        public SessionFactoryManagerItem2()
        {
        }

        /// <summary>
        ///     Constructor para obtener la configuraci&oacute;n desde
        ///     el archivo de configuraci&oacute;n
        /// </summary>
        /// <param name="pkeyConfiguracion">
        ///     Llave o Reposiorio a cargar desde el Archivo de Configuraci&oacute;n
        /// </param>
        public SessionFactoryManagerItem2(string pkeyConfiguracion) : this()
        {
            // The helper takes the key by ref and may rewrite it, so keyConfiguracion is assigned
            // afterwards to store the value the helper settled on.
            configuracionXML = ConfiguracionHelper.SetConfiguracionRepositorioFromNameCnx(ref pkeyConfiguracion);
            keyConfiguracion = pkeyConfiguracion;
        }

        /// <summary>
        ///     Constructor para obtener la configuraci&oacute;n
        ///     con losVALORES proporcionados
        /// </summary>
        /// <param name="connectionString">Cadena de Conexi&oacute;n</param>
        /// <param name="ptipoBd">Motor de Base de datos a ser trabajado</param>
        public SessionFactoryManagerItem2(DbConnectionStringBuilder connectionString, TIPO_MOTOR_SQL ptipoBd)
            : this()
        {
            // cnString and tipoBd are set before the helper call and are kept on the item
            // alongside the returned element.
            cnString = connectionString.ToString();
            tipoBd = ptipoBd;
            configuracionXML = ConfiguracionHelper.SetConfiguracionRepositorioFromCnxString(cnString, ptipoBd);
        }

        /// <summary>
        ///     Constructor para obtener la configuraci&oacute;n desde el archivo
        ///     de forma PARCIAL es decir el mapeo de la cadena de conexi&oacute;n
        ///     se toma desde los VALORES
        /// </summary>
        /// <param name="attrMapping">
        ///     Clase con informaci&oacute;n para mapear esta conexi&oacute;n,
        ///     mas informaci&oacute;n del uso debe leer: MappingHelper
        /// </param>
        /// <param name="connectionString">Cadena de Conexi&oacute;n</param>
        /// <param name="ptipoBd">Motor de Base de Datos a ser utilizado</param>
        public SessionFactoryManagerItem2(Attribute attrMapping, DbConnectionStringBuilder connectionString,
            TIPO_MOTOR_SQL ptipoBd) : this(connectionString, ptipoBd)
        {
            // The chained constructor has already built configuracionXML; only the mapping
            // attribute is added here.
            atributoMapping = attrMapping;
        }

        /// <summary>
        ///     Constructor para obtener la configuraci&oacute;n desde el archivo
        ///     de forma PARCIAL es decir el mapeo de la cadena de conexi&oacute;n
        ///     se toma desde el ARCHIVO DE CONFIGURACI&Oacute;N
        /// </summary>
        /// <param name="attrMapping">
        ///     Clase con informaci&oacute;n para mapear esta conexi&oacute;n,
        ///     mas informaci&oacute;n del uso debe leer: MappingHelper
        /// </param>
        /// <param name="pkeyConfiguracion">Llave o Nombre del repositorio a ser usado</param>
        public SessionFactoryManagerItem2(Attribute attrMapping, string pkeyConfiguracion) : this(pkeyConfiguracion)
        {
            // Runs after the file-based constructor, so the attribute is layered on top of the
            // configuration loaded by key.
            atributoMapping = attrMapping;
        }

        /// <summary>
        ///     Constructor para obtener la configuraci&oacute;n donde se proceder&aacute;
        ///     a tomar los valores desde el archivo de configuraci&oacute;n
        /// </summary>
        /// <param name="configuracionElement">
        ///     Objeto con los datos
        ///     del repositorio
        /// </param>
        public SessionFactoryManagerItem2(RepositorioElement configuracionElement) : this()
        {
            // keyConfiguracion is left unset here; GetNombreCnx later falls back to
            // configuracionXML.Name.
            configuracionXML = ConfiguracionHelper.SetConfiguracionRepositorioFromElement(configuracionElement);
        }

        /// <summary>
        ///     Constructor para obtener la configuraci&oacute;n donde se proceder&aacute;
        ///     a tomar los valores desde el archivo de configuraci&oacute;n pero
        ///     de forma parcial es decir el atributo de mapeo viene por fuera.
        /// </summary>
        /// <param name="attrMapping">
        ///     Clase con informaci&oacute;n para mapear esta conexi&oacute;n,
        ///     mas informaci&oacute;n del uso debe leer: MappingHelper
        /// </param>
        /// <param name="configuracionElement">
        ///     Objeto con los datos del
        ///     repositorio a ser utilizado
        /// </param>
        public SessionFactoryManagerItem2(Attribute attrMapping, RepositorioElement configuracionElement) :
            this(configuracionElement)
        {
            atributoMapping = attrMapping;
        }

        /// <summary>
        ///     Constructor para usar una Factory de NHibernate
        ///     ya pre establecida en lo externo
        /// </summary>
        /// <param name="factory">Factory de NHibernate a ser usada</param>
        public SessionFactoryManagerItem2(ISessionFactory factory)
        {
            // This constructor does not chain to this(), so no configuration element is built; the
            // item carries only the given factory.
            factorySession = factory;
        }
    }
}
