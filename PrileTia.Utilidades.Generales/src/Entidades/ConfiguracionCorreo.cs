/*
 * Carries the settings of one mail message: recipients, copy, sender, subject, body with an HTML
 * flag, a password and attachment entries.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class ConfiguracionCorreo
    {
        public string Para { get; set; }
        public string Cc { get; set; }
        public string De { get; set; }
        public string Asunto { get; set; }
        public string Cuerpo { get; set; }
        public bool CuerpoEsHtml { get; set; }
        public string Contrasena { get; set; }
        public string[] ArchivosAdjunto { get; set; }
    }
}
