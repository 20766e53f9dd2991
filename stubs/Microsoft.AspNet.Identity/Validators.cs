// Stand-in for ASP.NET Identity 2's user and password validators (the package is not served
// here).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// Checks that the user name is present, made of letters, digits, '@', '_' and '.' when
    /// AllowOnlyAlphanumericUserNames is set, and not taken by another user.
    /// </summary>
    public class UserValidator<TUser> : IIdentityValidator<TUser> where TUser : class, IUser<string>
    {
        private readonly UserManager<TUser> _manager;

        public UserValidator(UserManager<TUser> manager)
        {
            _manager = manager;
            AllowOnlyAlphanumericUserNames = true;
        }

        public bool AllowOnlyAlphanumericUserNames { get; set; }

        /// <summary>The stand-in has no e-mail store, so there is no e-mail to check.</summary>
        public bool RequireUniqueEmail { get; set; }

        public virtual async Task<IdentityResult> ValidateAsync(TUser item)
        {
            var errores = new List<string>();
            if (string.IsNullOrWhiteSpace(item.UserName))
                errores.Add("Name cannot be null or empty.");
            else
            {
                if (AllowOnlyAlphanumericUserNames && !Regex.IsMatch(item.UserName, @"^[A-Za-z0-9@_\.]+$"))
                    errores.Add(string.Format("User name {0} is invalid, can only contain letters or digits.", item.UserName));

                TUser otro = await _manager.FindByNameAsync(item.UserName);
                if (otro != null && otro.Id != item.Id)
                    errores.Add(string.Format("Name {0} is already taken.", item.UserName));
            }
            return errores.Any() ? IdentityResult.Failed(errores.ToArray()) : IdentityResult.Success;
        }
    }

    public class PasswordValidator : IIdentityValidator<string>
    {
        public int RequiredLength { get; set; }
        public bool RequireNonLetterOrDigit { get; set; }
        public bool RequireDigit { get; set; }
        public bool RequireLowercase { get; set; }
        public bool RequireUppercase { get; set; }

        public virtual Task<IdentityResult> ValidateAsync(string item)
        {
            var errores = new List<string>();
            // A null password counts as empty here; the library's validator throws
            // ArgumentNullException.
            item = item ?? string.Empty;
            if (item.Length < RequiredLength)
                errores.Add(string.Format("Passwords must be at least {0} characters.", RequiredLength));
            // char.IsLetterOrDigit, IsDigit, IsLower and IsUpper accept any Unicode letter or
            // digit, so 'é' counts as a letter; the library tests only the ASCII ranges '0'-'9',
            // 'a'-'z' and 'A'-'Z'.
            if (RequireNonLetterOrDigit && item.All(char.IsLetterOrDigit))
                errores.Add("Passwords must have at least one non letter or digit character.");
            if (RequireDigit && !item.Any(char.IsDigit))
                errores.Add("Passwords must have at least one digit ('0'-'9').");
            if (RequireLowercase && !item.Any(char.IsLower))
                errores.Add("Passwords must have at least one lowercase ('a'-'z').");
            if (RequireUppercase && !item.Any(char.IsUpper))
                errores.Add("Passwords must have at least one uppercase ('A'-'Z').");
            return Task.FromResult(errores.Any() ? IdentityResult.Failed(errores.ToArray()) : IdentityResult.Success);
        }
    }
}
