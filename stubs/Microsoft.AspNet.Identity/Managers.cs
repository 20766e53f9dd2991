// Stand-in for ASP.NET Identity 2's UserManager and RoleManager (the package is not served here):
// validation, security stamp, password hashing and the store calls that the project makes.
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public class UserManager<TUser> : IDisposable where TUser : class, IUser<string>
    {
        public UserManager(IUserStore<TUser> store)
        {
            Store = store ?? throw new ArgumentNullException("store");
            // PasswordValidator is left null, so CreateAsync(user, password) checks no password
            // rule until one is assigned; the library's constructor sets a minimum-length
            // validator of six characters.
            UserValidator = new UserValidator<TUser>(this);
            PasswordHasher = new PasswordHasher();
        }

        protected internal IUserStore<TUser> Store { get; set; }

        public IIdentityValidator<TUser> UserValidator { get; set; }

        public IIdentityValidator<string> PasswordValidator { get; set; }

        public PasswordHasher PasswordHasher { get; set; }

        public IUserTokenProvider<TUser, string> UserTokenProvider { get; set; }

        private IUserPasswordStore<TUser> PasswordStore
        {
            get { return Store as IUserPasswordStore<TUser> ?? throw new NotSupportedException("Store does not implement IUserPasswordStore<TUser>."); }
        }

        private IUserLoginStore<TUser> LoginStore
        {
            get { return Store as IUserLoginStore<TUser> ?? throw new NotSupportedException("Store does not implement IUserLoginStore<TUser>."); }
        }

        public virtual async Task<IdentityResult> CreateAsync(TUser user)
        {
            IdentityResult result = await UserValidator.ValidateAsync(user);
            if (!result.Succeeded)
                return result;

            if (Store is IUserSecurityStampStore<TUser> stampStore)
                await stampStore.SetSecurityStampAsync(user, Guid.NewGuid().ToString());
            await Store.CreateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> CreateAsync(TUser user, string password)
        {
            if (PasswordValidator != null)
            {
                IdentityResult result = await PasswordValidator.ValidateAsync(password);
                if (!result.Succeeded)
                    return result;
            }
            await PasswordStore.SetPasswordHashAsync(user, PasswordHasher.HashPassword(password));
            return await CreateAsync(user);
        }

        public virtual async Task<IdentityResult> UpdateAsync(TUser user)
        {
            IdentityResult result = await UserValidator.ValidateAsync(user);
            if (!result.Succeeded)
                return result;

            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> DeleteAsync(TUser user)
        {
            await Store.DeleteAsync(user);
            return IdentityResult.Success;
        }

        public virtual Task<TUser> FindByIdAsync(string userId)
        {
            return Store.FindByIdAsync(userId);
        }

        public virtual Task<TUser> FindByNameAsync(string userName)
        {
            return Store.FindByNameAsync(userName);
        }

        /// <summary>The user with this name whose stored hash matches the password, else null.</summary>
        public virtual async Task<TUser> FindAsync(string userName, string password)
        {
            TUser user = await FindByNameAsync(userName);
            if (user == null)
                return null;

            string hash = await PasswordStore.GetPasswordHashAsync(user);
            return PasswordHasher.VerifyHashedPassword(hash, password) ? user : null;
        }

        public virtual Task<TUser> FindAsync(UserLoginInfo login)
        {
            return LoginStore.FindAsync(login);
        }

        public virtual async Task<IdentityResult> AddLoginAsync(string userId, UserLoginInfo login)
        {
            // An unknown id gives a failed result here, and the login is added without checking
            // whether another user already has it and without saving the user; the library's
            // method throws InvalidOperationException for an unknown id, fails when the login is
            // taken, and ends with UpdateAsync(user).
            TUser user = await FindByIdAsync(userId);
            if (user == null)
                return IdentityResult.Failed(string.Format("UserId {0} not found.", userId));

            await LoginStore.AddLoginAsync(user, login);
            return IdentityResult.Success;
        }

        public void Dispose()
        {
            Store.Dispose();
        }
    }

    public class RoleManager<TRole> : IDisposable where TRole : class, IRole<string>
    {
        public RoleManager(IRoleStore<TRole> store)
        {
            Store = store ?? throw new ArgumentNullException("store");
        }

        protected IRoleStore<TRole> Store { get; private set; }

        /// <summary>A role needs a name that no other role has.</summary>
        private async Task<IdentityResult> ValidateAsync(TRole role)
        {
            if (string.IsNullOrWhiteSpace(role.Name))
                return IdentityResult.Failed("Name cannot be null or empty.");

            TRole otro = await Store.FindByNameAsync(role.Name);
            if (otro != null && otro.Id != role.Id)
                return IdentityResult.Failed(string.Format("Name {0} is already taken.", role.Name));
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> CreateAsync(TRole role)
        {
            IdentityResult result = await ValidateAsync(role);
            if (result.Succeeded)
                await Store.CreateAsync(role);
            return result;
        }

        public virtual async Task<IdentityResult> UpdateAsync(TRole role)
        {
            IdentityResult result = await ValidateAsync(role);
            if (result.Succeeded)
                await Store.UpdateAsync(role);
            return result;
        }

        public virtual async Task<IdentityResult> DeleteAsync(TRole role)
        {
            await Store.DeleteAsync(role);
            return IdentityResult.Success;
        }

        public virtual Task<TRole> FindByIdAsync(string roleId)
        {
            return Store.FindByIdAsync(roleId);
        }

        public void Dispose()
        {
            Store.Dispose();
        }
    }

    /// <summary>
    /// PBKDF2 (HMAC-SHA1, 1000 rounds) over a random 16-byte salt; the stored text is
    /// base64(0x00 | salt | 32-byte key).
    /// </summary>
    public class PasswordHasher
    {
        public virtual string HashPassword(string password)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, 16, 1000))
            {
                var salida = new byte[49];
                Buffer.BlockCopy(pbkdf2.Salt, 0, salida, 1, 16);
                Buffer.BlockCopy(pbkdf2.GetBytes(32), 0, salida, 17, 32);
                return Convert.ToBase64String(salida);
            }
        }

        /// <summary>
        /// Returns bool here; the library's PasswordHasher implements IPasswordHasher and returns
        /// PasswordVerificationResult, Failed or Success.
        /// </summary>
        public virtual bool VerifyHashedPassword(string hashedPassword, string password)
        {
            if (hashedPassword == null || password == null)
                return false;

            byte[] guardado;
            try { guardado = Convert.FromBase64String(hashedPassword); }
            catch (FormatException) { return false; }
            if (guardado.Length != 49 || guardado[0] != 0)
                return false;

            var sal = new byte[16];
            Buffer.BlockCopy(guardado, 1, sal, 0, 16);
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, sal, 1000))
            {
                byte[] clave = pbkdf2.GetBytes(32);
                int diferencia = 0;
                for (int i = 0; i < 32; i++)
                    diferencia |= clave[i] ^ guardado[17 + i];
                return diferencia == 0;
            }
        }
    }

    /// <summary>Synchronous forms of the manager calls.</summary>
    public static class ManagerExtensions
    {
        public static TUser FindByName<TUser>(this UserManager<TUser> manager, string userName) where TUser : class, IUser<string>
        {
            return Task.Run(() => manager.FindByNameAsync(userName)).GetAwaiter().GetResult();
        }

        public static TUser FindById<TUser>(this UserManager<TUser> manager, string userId) where TUser : class, IUser<string>
        {
            return Task.Run(() => manager.FindByIdAsync(userId)).GetAwaiter().GetResult();
        }

        public static TUser Find<TUser>(this UserManager<TUser> manager, string userName, string password) where TUser : class, IUser<string>
        {
            return Task.Run(() => manager.FindAsync(userName, password)).GetAwaiter().GetResult();
        }

        public static TRole FindById<TRole>(this RoleManager<TRole> manager, string roleId) where TRole : class, IRole<string>
        {
            return Task.Run(() => manager.FindByIdAsync(roleId)).GetAwaiter().GetResult();
        }
    }
}
