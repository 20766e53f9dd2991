/*
 * Reads the ConfiguracionRabbitMq section: the host name and queue names come back as stored,
 * while userName and password are decrypted through EncryptSymetricManager on each read.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using PrileTia.Utilidades.Generales.Seguridad;

namespace PrileTia.Utilidades.Generales.GestionConfiguracion
{

    /// <summary>
    ///     Esta clase ayuda a extraer la informacion de la seccion de configuracion ConfiguracionRabbitMq
    /// </summary>
    [Obsolete("Usar metodo de extencion NameValueCollection.CargarEnObjeto")]
    public class ConfiguracionRabbitMq
    {
        public static NameValueCollection Parametros
        {
            get { return ConfigurationManager.GetSection("ConfiguracionRabbitMq") as NameValueCollection; }
        }
        public static string hostName { get { return Parametros.Get("hostName"); } }
        public static string userName
        {
            get
            {
                // A new manager is built on every access and Desencriptar runs each time, so the
                // configuration must hold the encrypted text, and callers that read credentials
                // often repeat that work.
                EncryptSymetricManager manager = new EncryptSymetricManager();
                return manager.Desencriptar(Parametros.Get("userName"));
            }
        }
        public static string password
        {
            get
            {
                EncryptSymetricManager manager = new EncryptSymetricManager();
                return manager.Desencriptar(Parametros.Get("password"));
            }
        }
        public static string colaTareasEmail { get { return Parametros.Get("colaTareasEmail"); } }
        public static string colaTareasSMS { get { return Parametros.Get("colaTareasSMS"); } }

		public static string colaErrores { get { return Parametros.Get("colaErrores"); } }
    }
}
