/*
 * Identity user entity extended with one boolean flag, ResetToken, stored with the standard user
 * columns.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.ComponentModel.DataAnnotations;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Dto
{
    public class ApplicationUser : IdentityUser
    {
        public bool ResetToken { set; get; }
    }
}
