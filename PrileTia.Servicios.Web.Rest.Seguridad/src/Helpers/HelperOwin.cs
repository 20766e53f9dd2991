/*
 * Configures the Identity user manager held by a ServicioAuthenticacion. It sets the user name
 * rules, the password rules and a token provider for user tokens backed by a data protector. The
 * passed service is changed in place and the same instance is returned.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security.DataProtection;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using System.Security.Principal;
using System.Web.Http;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Helpers
{
    public class HelperOwin
    {
        /// <summary>
        /// Método que configura usuario manager
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static ServicioAuthenticacion ConfigSeguridadAspIdenty(IdentityFactoryOptions<ServicioAuthenticacion> options, ServicioAuthenticacion servicio)
        {
            var userManager = servicio.UserManagment;

            // Configure validation logic for usernames
            userManager.UserValidator = new UserValidator<User>(servicio.UserManagment)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = false,
            };

            // Configure validation logic for passwords
            servicio.UserManagment.PasswordValidator = new PasswordValidator
            {
                RequiredLength = 6,
                RequireNonLetterOrDigit = true,
                RequireDigit = true,
                RequireLowercase = true,
                RequireUppercase = true,
            };

            // When factory options are given, the host's data protection provider is used; when
            // options is null, DPAPI is used, which ties protected tokens to the local machine or
            // user account.
            IDataProtectionProvider provider = null;
            if (options != null)
            {
                provider = options.DataProtectionProvider;
            }
            else
            {
                provider = new DpapiDataProtectionProvider();
            }

            // Token issue and validation must use the same purpose string, otherwise tokens issued
            // earlier no longer validate.
            IDataProtector dataProtector = provider.Create("ASP.NET Identity");

            servicio.UserManagment.UserTokenProvider =
                new DataProtectorTokenProvider<User>(dataProtector);


            return servicio;
        }


    }
}
