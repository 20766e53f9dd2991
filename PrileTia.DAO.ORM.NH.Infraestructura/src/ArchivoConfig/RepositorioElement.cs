/*
 * Describes one repository entry of the ORM configuration section: its name, engine, connection
 * string, schema and provider names, each kept in the ConfigurationElement store under the quoted
 * attribute name. Equality and hashing use only Name, which lets ConfiguracionSingleton.Add skip
 * an entry whose name is already listed. Besides the attributes, each instance carries two runtime
 * properties: origenFileConfig, and factoryBD, which ConfiguracionSingleton.SetFactory fills from
 * providerInvariantName.
 */
using System.Configuration;
using System.Data.Common;

namespace PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig
{
    /// <summary>
    ///     Clase para definir el formatol del campo repositorio
    ///     en el archivo de configuracion
    /// </summary>
    public class RepositorioElement : ConfigurationElement
    {
        public RepositorioElement()
        {
            // The flag starts true even for elements built in code, such as the one
            // ConfiguracionConexion creates from an open connection, and
            // ConfiguracionSingleton.CargarConfigFromAppConfig stops before reading the section
            // when any listed element has it set.
            origenFileConfig = true;
        }

        /// <summary>
        /// Name is both the key RepositorioElementCollection uses for each element and the only
        /// field compared by Equals.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = false, IsKey = true)]
        public string Name
        {
            get
            {
                return (string) base["name"];
            }
            set
            {
                base["name"] = value;
            }
        }

        [ConfigurationProperty("MotorBD", IsRequired = true)]
        public string MotorBD
        {
            get
            {
                return (string) base["MotorBD"];
            }
            set
            {
                base["MotorBD"] = value;
            }
        }

        [ConfigurationProperty("connectionString", IsRequired = true)]
        public string connectionString
        {
            get
            {
                return (string) base["connectionString"];
            }
            set
            {
                base["connectionString"] = value;
            }
        }

        [ConfigurationProperty("esquema", IsRequired = false)]
        public string esquema
        {
            get
            {
                return (string) base["esquema"];
            }
            set
            {
                base["esquema"] = value;
            }
        }

        [ConfigurationProperty("provider", IsRequired = false)]
        public string provider
        {
            get
            {
                return (string) base["provider"];
            }
            set
            {
                base["provider"] = value;
            }
        }

        /// <summary>
        /// When factoryBD is still null and this value is not blank,
        /// ConfiguracionSingleton.SetFactory passes it to DbProviderFactories.GetFactory and stores
        /// the result in factoryBD.
        /// </summary>
        [ConfigurationProperty("providerInvariantName", IsRequired = false)]
        public string providerInvariantName
        {
            get
            {
                return (string) base["providerInvariantName"];
            }
            set
            {
                base["providerInvariantName"] = value;
            }
        }

        [ConfigurationProperty("factoryTypeName", IsRequired = false)]
        public string factoryTypeName
        {
            get
            {
                return (string) base["factoryTypeName"];
            }
            set
            {
                base["factoryTypeName"] = value;
            }
        }

        //<summary>
        //Metodo Equals de comparacion
        //</summary>
        //<param name="obj"></param>
        //<retunrs></retunrs>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var p = obj as RepositorioElement;
            if (p == null)
                return false;
            // Two elements with the same Name are equal even if their connection strings or
            // engines differ, so the later one is not added to the singleton list.
            if (Name == p.Name)
                return true;

            return false;
        }

        //<summary>
        //Metodo GetHashCode
        //</summary>
        //<param></param>
        //<retunrs></retunrs>
        public override int GetHashCode()
        {
            // Uses the same Name as Equals, so equal elements give the same hash code.
            return Name.GetHashCode();
        }

        public bool origenFileConfig { get; set; }

        /// <summary>
        ///     Datasource creado a partir del valor del campo
        ///     <c> providerInvariantName </c>
        /// </summary>
        public DbProviderFactory factoryBD { get; set; }
    }
}
