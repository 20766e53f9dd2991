/*
 * The three standard OAuth 2.0 grant_type values, held as string constants.
 */
namespace PrileTia.Servicios.Web.Rest.Seguridad.Enumeraciones
{
    public class GrantType
    {
          public const string Password = "password";
          public const string Refresh_token = "refresh_token";
          public const string Authorization_code = "authorization_code";

    }
}
