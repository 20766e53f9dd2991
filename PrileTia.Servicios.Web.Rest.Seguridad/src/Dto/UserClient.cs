/*
 * Row linking one user to one client, carrying a refresh token lifetime value for that pair.
 */
using System.ComponentModel.DataAnnotations;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Dto
{
    public class UserClient
    {
        public string UserId { get; set; }
        public string ClientId { get; set; }
        public int RefreshTokenLifeTime { get; set; }
    }

}
