/*
 * Reads the ConfiguracionToken section: service URIs, the base address, the token endpoint and the
 * user names are returned as stored, and the two passwords are decrypted on each read through a
 * fresh EncryptSymetricManager.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using PrileTia.Utilidades.Generales.Seguridad;

namespace PrileTia.Utilidades.Generales.GestionConfiguracion
{

    /// <summary>
    ///     Esta clase ayuda a extraer la informacion de la seccion de configuracion ConfiguracionToken
    /// </summary>
    [Obsolete("Usar metodo de extencion NameValueCollection.CargarEnObjeto")]
    public class ConfiguracionToken
    {
        public static NameValueCollection Parametros
        {
            // The section lookup is repeated on every property read; a missing section makes each
            // property throw NullReferenceException.
            get { return ConfigurationManager.GetSection("ConfiguracionToken") as NameValueCollection; }
        }
        public static string uriNotificacion { get { return Parametros.Get("uriNotificacion"); } }
        public static string uriConsulta { get { return Parametros.Get("uriConsulta"); } }
        public static string uriActualizacion { get { return Parametros.Get("uriActualizacion"); } }
        public static string baseAddress { get { return Parametros.Get("baseAddress"); } }
        public static string tokenEndPoint { get { return Parametros.Get("tokenEndPoint"); } }
        public static string userNameUsrRunt { get { return Parametros.Get("userNameUsrRunt"); } }
        public static string passwordUsrRunt
        {
            get
            {
                // passwordUsrRunt must be stored in encrypted form; the decrypted text is never
                // cached, so each read decrypts again.
                EncryptSymetricManager manager = new EncryptSymetricManager();
                return manager.Desencriptar(Parametros.Get("passwordUsrRunt"));
            }
        }
        public static string userNameUsrMail { get { return Parametros.Get("userNameUsrMail"); } }
        public static string passwordUsrMail
        {
            get
            {
                // The same applies to passwordUsrMail, while userNameUsrMail above stays plain
                // text.
                EncryptSymetricManager manager = new EncryptSymetricManager();
                return manager.Desencriptar(Parametros.Get("passwordUsrMail"));
            }
        }
    }
}
