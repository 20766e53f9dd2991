/*
 * Reads the ConfiguracionNotificacion section as static properties: report template paths and
 * dataset names, SMS settings and NETCO signing settings. Each access goes through Parametros and
 * ConfigurationManager.GetSection. Boolean and integer values are converted on every read, so a
 * bad value fails only when that property is used.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using PrileTia.Utilidades.Generales.Seguridad;

namespace PrileTia.Utilidades.Generales.GestionConfiguracion
{

    /// <summary>
    ///     Esta clase ayuda a extraer la informacion de la seccion de configuracion ConfiguracionNotificacion
    /// </summary>
    [Obsolete("Usar metodo de extencion NameValueCollection.CargarEnObjeto")]
    public class ConfiguracionNotificacion
    {
        public static NameValueCollection Parametros
        {
            get { return ConfigurationManager.GetSection("ConfiguracionNotificacion") as NameValueCollection; }
        }

        public static string pathRdlcSoat { get { return Parametros.Get("pathRdlcSoat"); } }
        public static string pathRdlcSoatAp { get { return Parametros.Get("pathRdlcSoatAp"); } }
        public static string dataSetSoat { get { return Parametros.Get("dataSetSoat"); } }
        public static string dataSetSoatAP { get { return Parametros.Get("dataSetSoatAP"); } }
        public static string pathImagenLibroFiscal { get { return Parametros.Get("pathImagenLibroFiscal"); } }
        public static string pathRdlcPolizaSoatLF { get { return Parametros.Get("pathRdlcPolizaSoatLF"); } }

        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any case and returns false for a missing
        /// key (null); any other text, such as "1", throws FormatException.
        /// </summary>
        public static bool usarFormatoLibroFiscal { get { return Convert.ToBoolean(Parametros.Get("usarFormatoLibroFiscal")); } }

        //Configuracion envio SMS
        public static string userNameSMS { get { return Parametros.Get("userNameSMS"); } }

        /// <summary>
        /// Returned exactly as stored; unlike the password properties in ConfiguracionRabbitMq and
        /// ConfiguracionToken, no decryption is applied here.
        /// </summary>
        public static string passwordSMS { get { return Parametros.Get("passwordSMS"); } }
        public static string textoSMS { get { return Parametros.Get("textoSMS"); } }

        public static string textoSMSAnulacion { get { return Parametros.Get("textoSMSAnulacion"); } }
        //Configuracion firma digital de documnetos NETCO
        public static bool usarFirmaDigitalNetco { get { return Convert.ToBoolean(Parametros.Get("usarFirmaDigitalNetco")); } }

        public static string userNameNetco { get { return Parametros.Get("userNameNetco"); } }

        public static string passwordNetco { get { return Parametros.Get("passwordNetco"); } }

        public static string passwordNetcoWs { get { return Parametros.Get("passwordNetcoWs"); } }

        /// <summary>
        /// Convert.ToInt32 gives 0 for a missing key and throws FormatException for text such as
        /// "abc".
        /// </summary>
        public static int idOperacionNetco { get { return Convert.ToInt32(Parametros.Get("idOperacionNetco")); } }
      
    }
}
