/*
 * Builds schema-qualified table names; for example, schema "dbo" and table "Users" give
 * "dbo.Users", while a null, empty or whitespace schema returns the table name unchanged.
 */
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces;

namespace PrileTia.Servicios.Web.Rest.AuthServer.Providers
{
    public class ProviderEsquemaBD : IProviderSchema
    {
        private string _schema = string .Empty;

        public ProviderEsquemaBD(string esquema)
        {
            _schema = esquema;
        }
        public string ArmaNombreTabla(string tabla)
        {
            return string.IsNullOrWhiteSpace(_schema) ? tabla : string.Format("{0}.{1}", _schema, tabla);
        }
    }
}
