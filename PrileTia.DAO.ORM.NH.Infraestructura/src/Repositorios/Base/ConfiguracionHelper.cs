using PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig;
using PrileTia.DAO.ORM.NH.Infraestructura.Constantes;
using PrileTia.Utilidades.Generales.Patterns;
using System;
using System.Data.Common;
using System.Linq;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    /// <summary>
    /// Clase con metodos estaticos para establecer la configuracion de los repositorios de datos
    /// </summary>
    public static class ConfiguracionHelper
    {
        /// <summary>
        /// Establece la configuracion de los repositorios desde un objeto <see cref="RepositorioElement"/>
        /// </summary>
        /// <param name="element">Objeto elemento de configuracion</param>
        /// <returns>Objeto de configuracion establecida</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromElement(RepositorioElement element)
        {
            // Marking the entry as not coming from the file keeps
            // SetConfiguracionRepositorioFromNameCnx loading the file section later. This overload
            // adds the entry even if an equal one is already registered.
            element.origenFileConfig = false;
            SingletonProvider<ConfiguracionSingleton>.Instance.Add(element);
            return element;
        }

        /// <summary>
        /// Establece la configuracion de los repositorios desde un objeto <see cref="RepositorioElement"/>
        /// </summary>
        /// <param name="nombre">nombre que se asigna al repositorio en el singlenton</param>
        /// <param name="element">Objeto elemento de configuracion</param>
        /// <returns>Objeto de configuracion establecida</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromElement(string nombre, RepositorioElement element)
        {
            // The name is set before the lookup, so the lookup matches on the new name together
            // with the connection string.
            element.Name = nombre;
            RepositorioElement rep = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios where c.connectionString == element.connectionString && c.Name == element.Name select c).FirstOrDefault();
            // When a match exists, the registered instance is returned and the passed element is
            // not added, apart from its Name having been changed.
            if (rep == null)
            {
                element.origenFileConfig = false;
                rep = element;
                SingletonProvider<ConfiguracionSingleton>.Instance.Add(element);
            }
            return rep;
        }

        /// <summary>
        /// Establece la configuracion de los repositorios desde un string con la cadena de conexion y el nombre del motor de base de datos
        /// </summary>
        /// <param name="cnString">cadena de conexion</param>
        /// <param name="tipo_motor">motor de base de datos</param>
        /// <returns>Objeto de configuracion de repositorio</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromCnxString(string cnString, TIPO_MOTOR_SQL tipo_motor)
        {
            // The engine is stored and compared as the enum member's name text, not as its numeric
            // value.
            string textoTipoMotor = Enum.GetName(typeof(TIPO_MOTOR_SQL), tipo_motor);
            // A match needs both the same connection string and the same engine name. The same
            // string with another engine gets a separate entry.
            RepositorioElement rep = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios 
                                      where c.connectionString == cnString && c.MotorBD == textoTipoMotor select c).FirstOrDefault();
            RepositorioElement r = null;
            if (rep != null)
                r = rep;
            else
            {
                // A random Guid name keeps generated entries from colliding with named ones.
                // Because of that, callers can find them again only by connection string or
                // through the returned object.
                r = new RepositorioElement { Name = Guid.NewGuid().ToString(), connectionString = cnString, MotorBD = textoTipoMotor};
                SingletonProvider<ConfiguracionSingleton>.Instance.Add(r);
            }
            return r;
        }

        /// <summary>
        /// Establece la configuracion de los repositorios desde un string con la cadena de conexion
        /// </summary>
        /// <param name="cnString">cadena de conexion</param>
        /// <returns>Objeto de configuracion de repositorio</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromCnxString(string cnString)
        {
            // The engine is not compared here, so any entry with this connection string is reused,
            // whatever its MotorBD.
            RepositorioElement rep = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios where c.connectionString == cnString select c).FirstOrDefault();
            RepositorioElement r = null;
            if (rep != null)
                r = rep;
            else
            {
                r = new RepositorioElement { Name = Guid.NewGuid().ToString(), connectionString = cnString };
                SingletonProvider<ConfiguracionSingleton>.Instance.Add(r);
            }
            return r;
        }

        /// <summary>
        /// Establece la configuracion de los repositorios desde un string con la cadena de conexion
        /// </summary>
        /// <param name="nombre">nombre que se asigna al repositorio en el singlenton</param>
        /// <param name="cnString">cadena de conexion</param>
        /// <returns>Objeto de configuracion de repositorio</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromCnxString(string nombre, string cnString)
        {
            // The lookup compares only the connection string, so the given name plays no part in
            // finding an existing entry.
            RepositorioElement rep = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios 
                                      where c.connectionString == cnString select c).FirstOrDefault();
            RepositorioElement r = rep;
            if (rep == null)
            {
                r = new RepositorioElement { Name = nombre, connectionString = cnString };
                SingletonProvider<ConfiguracionSingleton>.Instance.Add(r);
            }
            return r;
        }

        /// <summary>
        /// Establece la configuracion de los repositorios desde un string con la cadena de conexion y la fabrica del proveedor de datos
        /// </summary>
        /// <param name="nombre">nombre que se asigna al repositorio en el singlenton</param>
        /// <param name="cnString">cadena de conexion</param>
        /// <param name="factory">fabrica del proveedor de base de datos</param>
        /// <returns>Objeto de configuracion de repositorio</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromCnxString(string nombre, string cnString, DbProviderFactory factory)
        {
            // The lookup compares only the connection string, so neither the name nor the factory
            // plays a part in finding an existing entry.
            RepositorioElement rep = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios 
                                      where c.connectionString == cnString select c).FirstOrDefault();
            RepositorioElement r = rep;
            if (rep == null)
            {
                r = new RepositorioElement { Name = nombre, connectionString = cnString, factoryBD = factory };
                SingletonProvider<ConfiguracionSingleton>.Instance.Add(r);
            }
            return r;
        }

        /// <summary>
        /// Establece la configuracion de los repositorios desde un string con la cadena de conexion y el nombre invariante del proveedor
        /// </summary>
        /// <param name="nombre">nombre que se asigna al repositorio en el singlenton</param>
        /// <param name="cnString">cadena de conexion</param>
        /// <param name="providerInvariantName">nombre invariante del proveedor de base de datos</param>
        /// <returns>Objeto de configuracion de repositorio</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromCnxString(string nombre, string cnString, string providerInvariantName)
        {
            // The lookup compares only the connection string, so neither the name nor the provider
            // name plays a part in finding an existing entry.
            RepositorioElement rep = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios where c.connectionString == cnString select c).FirstOrDefault();
            RepositorioElement r = rep;
            if (rep == null)
            {
                r = new RepositorioElement { Name = nombre, connectionString = cnString, providerInvariantName = providerInvariantName };
                SingletonProvider<ConfiguracionSingleton>.Instance.Add(r);
            }
            return r;
        }

        /// <summary>
        /// Establece la configuracion de los repositorios desde el nombre que contiene la cadena de conexion
        /// </summary>
        /// <param name="clave">clave que especifica la cadena de conexion</param>
        /// <returns>Objeto de configuracion establecida</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromNameCnx(ref string clave)
        {
            // The file section is loaded only while no entry from the configuration file is in the
            // registry. Entries added through the other helpers have origenFileConfig set to
            // false, so they never stop this load.
            if (!(from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios where c.origenFileConfig == true select c).Any())
                SingletonProvider<ConfiguracionSingleton>.Instance.CargarConfigFromAppConfig("ConfiguracionORMSection");

            RepositorioElement RepositorioDefault = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios where c.Name == "default" select c).FirstOrDefault();
            RepositorioElement configNH = null;
            string nombreClase = string.Empty;
            //Si la clave viene en blanco asignar el defaul
            if (string.IsNullOrWhiteSpace(clave))
            {
                // Because the parameter is passed by ref, the caller's variable also becomes
                // "default".
                clave = "default";
            }
            // The key is split on dots to separate the namespace parts from the class name. A key
            // with no dot gives a single segment.
            string[] arr = clave.Split(new char[] { '.' });
            // For "A.B.Repo" this is "Repo". A key ending in a dot gives an empty string, which
            // falls back to the default entry.
            nombreClase = arr[arr.Length - 1];
            //Obtener la configuracion del objeto asi no haya fichero de configuracion, para que ya este cargada la configuracion de la clase en el singlenton, 
            //de neuva forma si el fichero existe y ya se cargo no lo vuelve a cargar por la condicion en el if
            //si no esta el defaul asignar el de la configuracion directamente de la llave que aparece
            if (string.IsNullOrEmpty(nombreClase) || nombreClase == "default")
            {
                // This is null when no entry is named "default", and then the check below throws.
                configNH = RepositorioDefault;
            }
            else
            {
                //EL namespace mas la clase de la clave con el fichero de configuracion
                string cadena = string.Empty;
                // The segments are joined with dots, so "A.B.Repo" is tried as "A", then "A.B",
                // then "A.B.Repo". The shortest prefix with a matching Name wins, and the loop
                // stops there.
                foreach (string str in arr)
                {
                    cadena += (cadena.Length > 0 ? "." : string.Empty) + str;
                    // This is reset before each lookup, so a miss on the last prefix leaves it
                    // null and the method throws below.
                    configNH = null;
                    configNH = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios where c.Name == cadena select c).FirstOrDefault();
                    //Si se encontro la cadena se finaliza el ciclo y se termina la busqueda
                    if (configNH != null)
                        break;
                }
            }
            // An unresolved key throws ArgumentException instead of returning null.
            if (configNH == null)
                throw new ArgumentException("No existe cadena de conexion");
            return configNH;
        }

        /// <summary>
        /// Establece la configuracion de los repositorios a partir del nombre del repositorio
        /// </summary>
        /// <param name="nombre">nombre del repositorio</param>
        /// <returns>Objeto de configuracion establecida</returns>
        public static RepositorioElement SetConfiguracionRepositorioFromName(string nombre)
        {
            RepositorioElement configNH = null;
            // A null, empty or whitespace name resolves to the entry named "default".
            if (string.IsNullOrWhiteSpace(nombre))
                configNH = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios where c.Name == "default" select c).FirstOrDefault();
            else
                configNH = (from c in SingletonProvider<ConfiguracionSingleton>.Instance.listadoConfiguracionRepositorios where c.Name == nombre select c).FirstOrDefault();
            // An unknown name, or a missing default entry, throws ArgumentException.
            if (configNH == null)
                throw new ArgumentException("No existe cadena de conexion");
            return configNH;
        }

        /// <summary>
        /// obtiene y carga las configuraciones en una lista
        /// </summary>
        public static void GetConfigListRepositorios()
        {
            // This loads the section every time it is called, with no check for entries already
            // loaded from the file.
            SingletonProvider<ConfiguracionSingleton>.Instance.CargarConfigFromAppConfig("ConfiguracionORMSection");
        }

        /// <summary>
        /// Agrega la configuraciones a una llave
        /// </summary>
        public static void AgregarConfiguracionRepositorios(string ambiente, RepositorioElement repositorio)
        {
            // The single repository is wrapped in a list because AgregarConfigFromObjects takes a
            // collection together with the environment key.
            var l = new System.Collections.Generic.List<RepositorioElement>();
            l.Add(repositorio);
            SingletonProvider<ConfiguracionSingleton>.Instance.AgregarConfigFromObjects(ambiente, l);
        }
    }
}
