/*
 * Exposes the ConfiguracioServidorCorreoElectronico configuration section as static string
 * properties, each reading one key by name. Every property goes through Parametros, which calls
 * ConfigurationManager.GetSection on each access. The Obsolete attribute makes each use a compiler
 * warning pointing to NameValueCollection.CargarEnObjeto.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;

namespace PrileTia.Utilidades.Generales.GestionConfiguracion
{

    /// <summary>
    ///     Esta clase ayuda a extraer la informacion de la seccion de configuracion ConfiguracioServidorCorreoElectronico
    /// </summary>
    [Obsolete("Usar metodo de extencion NameValueCollection.CargarEnObjeto")]
    public class ConfiguracioServidorCorreoElectronico
    {
        public static NameValueCollection Parametros
        {
            // The as cast gives null when the section is missing or of another type, and then any
            // property below throws NullReferenceException; a missing key instead returns null.
            get { return ConfigurationManager.GetSection("ConfiguracioServidorCorreoElectronico") as NameValueCollection; }
        }
        public static string patronAsunto { get { return Parametros.Get("patronAsunto"); } }

        public static string pathPlantillaHtmlCorreo { get { return Parametros.Get("pathPlantillaHtmlCorreo"); } }


        public static string pathPlantillaHtmlCorreoAnulacion { get { return Parametros.Get("pathPlantillaHtmlCorreoAnulacion"); } }

        public static string patronCamposEmmbebidos { get { return Parametros.Get("patronCamposEmmbebidos"); } }
        public static string imgEncabezado { get { return Parametros.Get("imgEncabezado"); } }
        public static string imgPiePagina { get { return Parametros.Get("imgPiePagina"); } }
        public static string imgFirma { get { return Parametros.Get("imgFirma"); } }
        public static string video1 { get { return Parametros.Get("video1"); } }
        public static string video2 { get { return Parametros.Get("video2"); } }
        public static string servidorSmtp { get { return Parametros.Get("servidorSmtp"); } }
        public static string from { get { return Parametros.Get("from"); } }
    }
}
