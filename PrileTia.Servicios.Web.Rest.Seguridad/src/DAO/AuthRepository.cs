/*
 * Wraps an Entity Framework AuthContext and ASP.NET Identity managers to register users against a
 * known client application, look up users, clients and roles, and store, find and delete refresh
 * tokens. The parameterless constructor builds one context and passes it to the user and role
 * stores, so identity calls and the repository's own queries share change tracking and can run
 * inside one database transaction. Static factories build a separately configured user manager
 * with validation rules and a data-protection token provider. Helper hashes client secrets with
 * SHA-256, and RefreshContext maps clients, tokens and user-client links in the Sec schema.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security.DataProtection;
using PrileTia.Servicios.Web.Rest.Seguridad.Dto;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using RefreshToken = PrileTia.Servicios.Web.Rest.AuthServer.DTOs.RefreshToken;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace PrileTia.Servicios.Web.Rest.Seguridad.DAO
{
    public class AuthRepository : IDisposable
    {
        /// <summary>
        /// Used by every query here; with the parameterless constructor it also backs the user and
        /// role stores, and Dispose releases it.
        /// </summary>
        private AuthContext _ctx;

        private UserManager<ApplicationUser> _userManager;
        private RoleManager<IdentityRole> _roleManager;

        public AuthRepository()
        {
            _ctx = new AuthContext();
            _userManager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(_ctx));
            // Runs after _ctx is assigned because CreateRoleManager reads that field.
            this._roleManager = CreateRoleManager();
        }

        /// <summary>
        /// Uses the caller's context and user manager as given and creates no role manager;
        /// FindRole relies on the one built by the parameterless constructor.
        /// </summary>
        public AuthRepository(AuthContext contexto, UserManager<ApplicationUser> usermanager)
        {
            _ctx = contexto;
            _userManager = usermanager;
        }

        public void Refresh<T>(T data) where T : class
        {
            _ctx.Entry(data);
        }

        public static AuthContext CreateContext()
        {
            return new AuthContext();
        }

        /// <summary>
        /// Builds a user manager over the given context with relaxed user-name rules and a strict
        /// password policy: for example "abc12!" fails for lacking an uppercase letter, while
        /// "Abc12!" meets length 6, digit, lowercase, uppercase and symbol.
        /// </summary>
        public static UserManager<ApplicationUser> CreateUserManager(IdentityFactoryOptions<UserManager<ApplicationUser>> options, AuthContext contexto)
        {
            var manager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(contexto));
            #region CofiguracionManager
            var validator = new UserValidator<ApplicationUser>(manager)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = false
            };

            manager.UserValidator = validator;

            manager.PasswordValidator = new PasswordValidator
            {
                RequiredLength = 6,
                RequireNonLetterOrDigit = true,
                RequireDigit = true,
                RequireLowercase = true,
                RequireUppercase = true,
            };
            #endregion

            IDataProtectionProvider dataProtectionProvider = null;
            // The OWIN factory supplies a provider through options; without options the code falls
            // back to the Windows DPAPI provider.
            if (options != null)
            {
            #region GeneraToken    
                dataProtectionProvider = options.DataProtectionProvider;
            }
            else
            {
                dataProtectionProvider = new DpapiDataProtectionProvider();
            }

            // Tokens issued by this provider can only be read back by a protector created with the
            // same purpose string from a compatible provider.
            IDataProtector dataProtector = dataProtectionProvider.Create("ASP.NET Identity");

            manager.UserTokenProvider = new DataProtectorTokenProvider<ApplicationUser>(dataProtector);
        #endregion
            return manager;
        }

        public static UserManager<ApplicationUser> CreateUserManager(IdentityFactoryOptions<UserManager<ApplicationUser>> options)
        {
            // Creates a fresh AuthContext, so the returned manager does not share change tracking
            // with any repository instance.
            return CreateUserManager(options, new AuthContext());
        }

        public RoleManager<IdentityRole> CreateRoleManager()
        {
            return new RoleManager<IdentityRole>(new RoleStore<IdentityRole>(_ctx));
        }

        public void SetResetToken(string usuario, bool estado =true)
        {
            // Sets or clears the user's ResetToken in its own transaction; the change is written
            // by _ctx.SaveChanges, so it reaches the database when the user manager tracks
            // entities through _ctx, as with the parameterless constructor.
            using (var transaccion = _ctx.Database.BeginTransaction())
            {
                var user = _userManager.FindByName(usuario);
                user.ResetToken = estado;
                _ctx.SaveChanges();
                transaccion.Commit();
            }
        }

        public async Task<IdentityResult> RegisterUser(RegisterBindingModel userModel)
        {
            IdentityResult result = new IdentityResult();
            // Registration requires an existing client id; otherwise no user is created and a
            // failed result with that message is returned.
            if (_ctx.Clients.Find(userModel.AppClientId) != null)
            {
                ApplicationUser user = new ApplicationUser
                {
                    UserName = userModel.UserName,
                    ResetToken = false
                };
                // Groups the user insert and the UserClient link so an exception after the user is
                // saved rolls both back.
                using (var transaccion = _ctx.Database.BeginTransaction())
                {
                    try
                    {
                        result = await _userManager.CreateAsync(user, userModel.Password);
                        //Si lo creo todo bien agrego la aplicacion a la que pertenece
                        if (result.Succeeded)
                        {
                            // Each new user is linked to its client with a per-user refresh-token
                            // lifetime of 7000, which FindClient later copies onto the client.
                            UserClient urs = new UserClient()
                            {
                                ClientId = userModel.AppClientId,
                                UserId = user.Id,
                                RefreshTokenLifeTime = 7000
                            };
                            _ctx.UserClients.Add(urs);
                            _ctx.SaveChanges();
                        }
                        // Also reached when CreateAsync fails validation; nothing was written, so
                        // the commit only closes the transaction and the failed result is
                        // returned.
                        transaccion.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaccion.Rollback();
                        // Exceptions become a failed IdentityResult carrying the exception message
                        // instead of propagating.
                        result = IdentityResult.Failed(ex.Message);
                    }
                }
            }
            else {
                result = IdentityResult.Failed("No existe id de aplicacion cliente");
            }
            return result;
        }

        public ApplicationUser FindUserName(string userName)
        {
            return _userManager.FindByName(userName);
        }
        public async Task<ApplicationUser> FindUser(string userName, string password)
        {
            return await _userManager.FindAsync(userName, password);
        }

        public Client FindClient(string clientId, string clientSecret, string userName)
        {
            // Matches only when id and secret equal the stored values and a UserClient row links
            // that client to the value passed as userName; since seeded secrets are stored as
            // GetHash output, the caller passes the hashed secret.
            var clientRes = from c in _ctx.Clients
                            join u in _ctx.UserClients  on c.Id equals u.ClientId
                            where (c.Id == clientId && c.Secret == clientSecret && u.UserId == userName)
                            select new { c, u };
            var clienteCons = clientRes.FirstOrDefault();
            if (clienteCons != null)
            {                
                // Replaces the client's lifetime with the per-user one, e.g. the seeded AppInterna
                // client stored with 14400 comes back with 7000 for a user registered through
                // RegisterUser.
                clienteCons.c.RefreshTokenLifeTime = clienteCons.u.RefreshTokenLifeTime;
                return clienteCons.c;
            }
            else
                return null;
        }
        
        /// <summary>
        /// Agrega un Refresh Token a la BD
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<bool> AddRefreshToken(RefreshToken token)
        {
            //buscar el refresh token y borrarlo
            await RemoveRefreshToken(token.Id);
            // Any stored token with the same Id was deleted just before, so this insert does not
            // collide with an existing key; true means the save wrote at least one row.
            _ctx.RefreshTokens.Add(token);
            return await _ctx.SaveChangesAsync() > 0;
        }

        public async Task<bool> RemoveRefreshToken(string refreshTokenId)
        {
            // Returns false when no token has that id, and true only if the delete affected a row.
            var refreshToken = await _ctx.RefreshTokens.FindAsync(refreshTokenId);
            if (refreshToken != null)
            {
                 _ctx.RefreshTokens.Remove(refreshToken);
                return await _ctx.SaveChangesAsync() > 0;
            }
            return false;
        }
        public AuthContext GetContext()
        {
            return  _ctx;
        }
     
        private bool BorrarToken(RefreshToken refreshToken) {
             _ctx.RefreshTokens.Remove(refreshToken);
            return _ctx.SaveChanges() > 0;
        }

        /// <summary>
        /// Synchronous delete that tolerates concurrent changes: on a concurrency exception it
        /// reloads the entity with store values and retries once if its entry is neither Deleted
        /// nor Detached; any other exception is swallowed and false is returned.
        /// </summary>
        public bool RemoveRefreshToken(RefreshToken refreshToken)
        {
            bool resultado = false;
            try
            {
                resultado = BorrarToken(refreshToken);
            }
            catch (DbUpdateConcurrencyException )
            {
                ((IObjectContextAdapter)_ctx).ObjectContext.Refresh(RefreshMode.StoreWins, refreshToken);
                if (_ctx.Entry(refreshToken).State != EntityState.Deleted && _ctx.Entry(refreshToken).State != EntityState.Detached)
                {
                    resultado = BorrarToken(refreshToken);
                }
            }
            catch (System.Data.Entity.Core.OptimisticConcurrencyException)
            {
                ((IObjectContextAdapter)_ctx).ObjectContext.Refresh(RefreshMode.StoreWins, refreshToken);
                if (_ctx.Entry(refreshToken).State != EntityState.Deleted && _ctx.Entry(refreshToken).State != EntityState.Detached)
                {
                    resultado = BorrarToken(refreshToken);
                }
            }
            catch (Exception)
            {
            }
            return resultado;
        }
        public async Task<bool> RemoveRefreshTokenAsync(RefreshToken refreshToken)
        {
            // Unlike the synchronous overload, exceptions from SaveChangesAsync reach the caller.
            _ctx.RefreshTokens.Remove(refreshToken);
            return await _ctx.SaveChangesAsync() > 0;
        }
        public async Task<RefreshToken> FindRefreshToken(string refreshTokenId)
        {
            var refreshToken = await _ctx.RefreshTokens.FindAsync(refreshTokenId);

            return refreshToken;
        }

        public int DeleteExpiredRefreshTokens()
        {
            // Runs a set-based delete on the server against its UTC clock and returns the number
            // of rows removed, without loading any tokens into the context.
            return _ctx.Database.ExecuteSqlCommand("delete   sec.RefreshTokens  where  ExpiresUtc < GETUTCDATE() ");
        }

        public List<RefreshToken> GetExpiredRefreshTokens()
        {
            // The filter runs in the database query; the returned entities are tracked by _ctx, so
            // they can be passed straight to the RemoveRefreshToken overloads.
            return _ctx.RefreshTokens.Where(c => c.ExpiresUtc < DateTime.UtcNow).ToList();
        }

        public List<RefreshToken> GetAllRefreshTokens()
        {
            return _ctx.RefreshTokens.ToList();
        }

        public async Task<ApplicationUser> FindAsync(UserLoginInfo loginInfo)
        {
            ApplicationUser user = await _userManager.FindAsync(loginInfo);

            return user;
        }

        public async Task<IdentityResult> CreateAsync(ApplicationUser user)
        {
            var result = await _userManager.CreateAsync(user);

            return result;
        }

        public async Task<IdentityResult> AddLoginAsync(string userId, UserLoginInfo login)
        {
            var result = await _userManager.AddLoginAsync(userId, login);

            return result;
        }

        public IdentityRole FindRole(string roleId)
        {
            return _roleManager.FindById(roleId);
        }

        public void AgregaAplicaciones()
        {
            // Seeds client applications only when the Clients table is empty, so repeated calls
            // never duplicate or overwrite existing clients.
            if (_ctx.Clients.Any())
                return;
            // Secrets are stored as Base64 SHA-256 hashes of the given strings, and lifetimes here
            // are the per-client defaults that FindClient overrides per user.
            var clientes = new List<Client>() {
                new Client { Id = "AppGiroProtegido", Secret= Helper.GetHash("<CLIENT_SECRET_GIRO_PROTEGIDO>"), Name="Giro Protegido", ApplicationType =  ApplicationTypes.NativeConfidential, Active = true, RefreshTokenLifeTime = 7200, AllowedOrigin = "*"},
                new Client { Id = "AppInterna", Secret=Helper.GetHash("<CLIENT_SECRET_APP_INTERNA>"), Name="Aplicaciones Internas", ApplicationType =  ApplicationTypes.NativeConfidential, Active = true, RefreshTokenLifeTime = 14400, AllowedOrigin = "*"}
            };

            _ctx.Clients.AddRange(clientes);
            _ctx.SaveChanges();
        }
        public void Dispose()
        {
            // Disposes the context and user manager; the role manager built by the parameterless
            // constructor uses the same _ctx.
            _ctx.Dispose();
            _userManager.Dispose();
        }
    }

    /// <summary>
    /// Clase con metodos genericos para encriptar 
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Hashes the UTF-8 bytes of input with SHA-256 and Base64-encodes them: the 32-byte digest
        /// always yields a 44-character string ending in one "=", and equal inputs give equal
        /// output, which lets FindClient compare secrets by equality.
        /// </summary>
        public static string GetHash(string input)
        {
            // Create a SHA256   
            HashAlgorithm hashAlgorithm = new System.Security.Cryptography.SHA256CryptoServiceProvider();

            byte[] byteValue = System.Text.Encoding.UTF8.GetBytes(input);

            byte[] byteHash = hashAlgorithm.ComputeHash(byteValue);

            return Convert.ToBase64String(byteHash);
        }
    }

    /// <summary>
    /// Contexto especial para insertar Refresh Token
    /// </summary>
    public class RefreshContext : DbContext
    {
        /// <summary>
        /// Passes the name AuthContext, which DbContext resolves to a connection string of that
        /// name or else a database of that name.
        /// </summary>
        public RefreshContext() : base("AuthContext")
        {
        }
        public DbSet<Client> Clients { get; set; }

        public DbSet<RefreshToken> RefreshTokens { get; set; }
        public DbSet<UserClient> UserClients { get; set; }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Places every table of this model in the Sec schema instead of the default dbo.
            modelBuilder.HasDefaultSchema("Sec");

            // Composite key: a user can be linked to a given client only once, while still
            // belonging to several clients.
            modelBuilder.Entity<UserClient>().HasKey(c => new { c.ClientId, c.UserId });

            base.OnModelCreating(modelBuilder);
        }
    }
}
