using System.Configuration;

namespace PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig
{
    /// <summary>
    ///     Clase para cargar la seccion de la configuracion sea de
    ///     una DLL o del Archivo .config
    /// </summary>
    public class ConfiguracionORMSection : ConfigurationSection
    {
        [ConfigurationProperty("Repositorios")]
        public RepositorioElementCollection Repositorios
        {
            get
            {
                return (RepositorioElementCollection) base["Repositorios"];
            }
            set
            {
                base["Repositorios"] = value;
            }
        }

        /// <summary>
        /// Required attribute; a section without "ambiente" fails when the configuration is read.
        /// </summary>
        [ConfigurationProperty("ambiente", IsRequired = true)]
        public string ambiente => (string) base["ambiente"];
    }
}
