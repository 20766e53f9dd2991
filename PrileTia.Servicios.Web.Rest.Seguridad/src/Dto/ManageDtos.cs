/*
 * Plain data shapes: account info with its list of external logins, one login's provider and key,
 * and the user name, password and client id sent to register a user.
 */
using Microsoft.Owin;
using System.Collections.Generic;
using System.Security.Claims;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Dto
{
    public class ManageInfoViewModel
    {
        public string LocalLoginProvider { get; set; }

        public string Email { get; set; }

        public IEnumerable<UserLoginInfoViewModel> Logins { get; set; }

    }
    public class UserLoginInfoViewModel
    {
        public string LoginProvider { get; set; }

        public string ProviderKey { get; set; }
    }
    public class RegisterBindingModel
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string AppClientId { get; set; }
    }
}
