/*
 * Implements the ASP.NET Identity user store on top of the RespositorioAuthRest repository. It
 * persists users, their role links and one app-client link per user. CreateAsync, UpdateAsync and
 * DeleteAsync each wrap the user row and its link rows in a single transaction on the shared
 * repository, so a failure rolls back all of them. Role and client names are resolved through a
 * RoleStore and a ClientStore built on that same repository instance. The lookups fill in Roles
 * and ClientId before returning a user. Password hash and security stamp are only set on the
 * object and are saved when CreateAsync or UpdateAsync writes the user.
 */
namespace PrileTia.Servicios.Web.Rest.AuthServer.AspIdentity.Store
{
    using PrileTia.Servicios.Web.Rest.AuthServer.DAO.Repositorios;
    using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Microsoft.AspNet.Identity;

    /// <summary>
    /// TUserRole is the concrete link-row type; the new() constraint lets the AddToRoleAsync
    /// overloads build one per role assignment.
    /// </summary>
    public class UserStore<TUserRole>
        : IUserStore<User>,
        IUserLoginStore<User>,
        IUserPasswordStore<User>,
        IUserSecurityStampStore<User>,
        IUserRoleStore<User>
        where TUserRole : UserRole, new()
    {
        /// <summary>
        /// Both sub-stores are given the same repository instance as _cnx, so their lookups go
        /// through the connection on which this class opens its transactions.
        /// </summary>
        private RoleStore _rolStore;
        private ClientStore _clientStore;
        private RespositorioAuthRest _cnx;
        public UserStore(RespositorioAuthRest cnx)
        {
            _cnx = cnx;
            _rolStore = new RoleStore(_cnx);
            _clientStore = new ClientStore(_cnx);
        }

        public Task AddLoginAsync(User user, UserLoginInfo login)
        {
            throw new NotImplementedException();
        }

        public Task CreateAsync(User user)
        {

            // The Id is assigned before the insert so the role and client link rows written below
            // can reference it; any Id already on the user is overwritten.
            user.Id = Guid.NewGuid().ToString();
            
            

            return Task.Run(async () =>
                {
                    // The user row is inserted before its links because the links carry user.Id.
                    // Any exception, including a NullReferenceException from a null RolesUser,
                    // rolls back every insert and is rethrown.
                    _cnx.BeginTransaction();
                    try
                    {
                        this._cnx.Usuarios.Insertar(user);
                        // This uses the Role overload, which does no lookup by name, so each Role
                        // must already carry its Id.
                        foreach (Role rol in user.RolesUser)
                        {
                            await AddToRoleAsync(user, rol);
                        }
                        // ClientId holds the client's Name, not its key: AddToAppAsync resolves it
                        // through FindByNameAsync, and GetAppsAsync fills it with the Name when
                        // loading.
                        if (!string.IsNullOrWhiteSpace(user.ClientId))
                        {
                            await AddToAppAsync(user, user.ClientId);
                        }
                        _cnx.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        _cnx.RollBackTransaction();
                        throw ex;
                    }
                }
            );
        }

        public Task DeleteAsync(User user)
        {

            if (user == null)
                throw new ArgumentNullException("user");

            return Task.Run(() =>
                {
                    _cnx.BeginTransaction();
                    try
                    {
                        // The link rows are removed before the user row so that no role or client
                        // link is left pointing at a deleted user.
                        IList<UserRole> userRole = _cnx.GetRolesUsuarioAll(user);

                        foreach(UserRole r in userRole)
                        {
                            _cnx.UsuarioRoles.Borrar(r, true);
                        }

                        // Only one app-client link is fetched and removed, matching the single
                        // ClientId a user carries.
                        UserAppClient appClient = _cnx.GetAppUsuarioAll(user);
                        if (appClient != null)
                            _cnx.UsuarioAppCliente.Borrar(appClient, true);

                        _cnx.Usuarios.Borrar(user, true);

                        _cnx.CommitTransaction();



                    }
                    catch (Exception ex)
                    {
                        _cnx.RollBackTransaction();
                        throw ex;
                    }
                }
                );
        }

        public void Dispose()
        {
        }



        public Task<User> FindAsync(UserLoginInfo login)
        {
            throw new NotImplementedException();
        }

        public Task<User> FindByIdAsync(string userId)
        {


            if (string.IsNullOrWhiteSpace(userId))
                throw new ArgumentNullException("userId");

            Guid userIdGuid;

            // The format is checked as a GUID, but the original string, not the parsed Guid, is
            // passed to GetById.
            if (!Guid.TryParse(userId, out userIdGuid))
                throw new ArgumentOutOfRangeException("userId", string.Format("'{0}' is not a valid GUID.", userId));

            return Task.Run(async () =>
                {
                    // A found user is filled with its role names and client name; a missing user
                    // is returned as null without any further queries.
                    User usuario = _cnx.Usuarios.GetById(userId);
                    if (usuario != null)
                    {
                        usuario.Roles = await this.GetRolesAsync(usuario);
                        usuario.ClientId = await this.GetAppsAsync(usuario);
                    }
                    return usuario;

                }
                );

        }

        public Task<User> FindByNameAsync(string userName)
        {

            if (string.IsNullOrWhiteSpace(userName))
                throw new ArgumentNullException("userName");


            return Task.Run(async () =>
                    {
                        // Both sides are lower-cased, so "Admin" matches a stored "admin". If
                        // several users match, the first one returned by GetList is used.
                        User usuario= _cnx.Usuarios.GetList(c => c.UserName.ToLower() == userName.ToLower()).FirstOrDefault();
                        if (usuario != null)
                        {
                            usuario.Roles = await this.GetRolesAsync(usuario);
                            usuario.ClientId = await this.GetAppsAsync(usuario);
                        }
                        return usuario;

                    }
                );

        }

        public Task<IList<UserLoginInfo>> GetLoginsAsync(User user)
        {
            //Este metodo no es de uso para este proyecto
            throw new NotImplementedException();
        }

        public Task<string> GetPasswordHashAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            return Task.FromResult<string>(user.PasswordHash);
        }

        public Task<string> GetSecurityStampAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            return Task.FromResult<string>(user.SecurityStamp);
        }

        public Task<bool> HasPasswordAsync(User user)
        {
            // A non-null hash counts as a password, so an empty string still returns true.
            return Task.FromResult<bool>(user.PasswordHash != null);
        }

        public Task RemoveLoginAsync(User user, UserLoginInfo login)
        {
            //Este metodo no es de uso para este proyecto
            throw new NotImplementedException();
        }

        public Task SetPasswordHashAsync(User user, string passwordHash)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            user.PasswordHash = passwordHash;
            // The completed Task<int> stands in for a plain completed Task; nothing is written to
            // the repository here.
            return Task.FromResult<int>(0);
        }

        public Task SetSecurityStampAsync(User user, string stamp)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            user.SecurityStamp = stamp;
            return Task.FromResult<int>(0);
        }

        public Task UpdateAsync(User user)
        {
            if (user == null)
            {
               throw new ArgumentNullException("user");
            }
            // Links are replaced wholesale: every current role link and the app link are deleted,
            // then rebuilt from RolesUser and ClientId. RolesUser must therefore hold the full
            // desired set. For example, if the stored roles are A and B and RolesUser is [B, C],
            // then A and B are deleted and B and C are inserted. An empty ClientId leaves the user
            // with no app link.
            return Task.Run(async () =>
                {
                    _cnx.BeginTransaction();
                    try
                    {
                        this._cnx.Usuarios.Actualizar(user);

                        IList<UserRole> currentRoles = _cnx.GetRolesUsuarioAll(user);
                        foreach (UserRole r in currentRoles)
                        {
                            _cnx.UsuarioRoles.Borrar(r, true);
                        }

                        UserAppClient appClient = _cnx.GetAppUsuarioAll(user);
                        if (appClient != null)
                            _cnx.UsuarioAppCliente.Borrar(appClient, true);

                        foreach (Role rol in user.RolesUser)
                        {
                            await AddToRoleAsync(user, rol);
                        }
                        if (!string.IsNullOrWhiteSpace(user.ClientId))
                        {
                            await AddToAppAsync(user, user.ClientId);
                        }

                        _cnx.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        _cnx.RollBackTransaction();
                        throw ex;
                    }
                }
                );
        }

        /// <summary>
        /// Resolves the role by name first. An unknown name throws InvalidOperationException
        /// instead of inserting a link to a missing role. No transaction is opened here, and
        /// neither overload checks for an existing link before inserting.
        /// </summary>
        public async Task AddToRoleAsync(User user, string roleName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (string.IsNullOrWhiteSpace(roleName))
            {
                throw new ArgumentException("roleName");
            }

            Role rol = await this._rolStore.FindByNameAsync(roleName);

            if (rol == null)
                throw new InvalidOperationException("Rol no existe : " + roleName);

            var userRol = new TUserRole
            {
                UserId = user.Id,
                RoleId = rol.Id
            };

            this._cnx.UsuarioRoles.Insertar(userRol);
        }

        /// <summary>
        /// This overload skips the name lookup and uses rol.Id directly. The argument checks run
        /// inside Task.Run, so a null argument surfaces as a faulted task when awaited. When called
        /// from CreateAsync or UpdateAsync, the insert runs inside that method's transaction.
        /// </summary>
        public async Task AddToRoleAsync(User user, Role rol)
        {
            await Task.Run(() =>
                {
                    if (user == null)
                    {
                        throw new ArgumentNullException("user");
                    }
                    if (rol == null)
                    {
                        throw new ArgumentException("roleName");
                    }

                    var userRol = new TUserRole
                    {
                        UserId = user.Id,
                        RoleId = rol.Id
                    };

                    this._cnx.UsuarioRoles.Insertar(userRol);
                });
        }

        /// <summary>
        /// Looks up the client by its Name and stores the link with the client's key, so callers
        /// pass the name, as CreateAsync does with user.ClientId.
        /// </summary>
        public async Task AddToAppAsync(User user, string appName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (string.IsNullOrWhiteSpace(appName))
            {
                throw new ArgumentException("roleName");
            }

            AppClient client = await this._clientStore.FindByNameAsync(appName);

            if (client == null)
                throw new InvalidOperationException("Rol no existe : " + appName);

            UserAppClient userClient = new UserAppClient
            {
                ClientId = client.Id,
                UserId = user.Id
            };

            this._cnx.UsuarioAppCliente.Insertar(userClient);
        }

        public async Task RemoveFromRoleAsync(User user, string roleName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (string.IsNullOrWhiteSpace(roleName))
            {
                throw new ArgumentException("roleName");
            }
            // An unknown role name is silently ignored. Otherwise only the first matching link is
            // deleted, in its own transaction.
            Role rol = await this._rolStore.FindByNameAsync(roleName);

            if (rol != null)
            {
                _cnx.BeginTransaction();
                try
                {
                    var userRol
                         = this._cnx.UsuarioRoles.GetList(c => c.UserId == user.Id && c.RoleId == rol.Id).FirstOrDefault();

                    if (userRol != null)
                    {
                        this._cnx.UsuarioRoles.Borrar(userRol, true);
                    }
                    _cnx.CommitTransaction();
                }
                catch (Exception ex)
                {
                    _cnx.RollBackTransaction();
                    throw ex;
                }
            }
        }

        public async Task RemoveFromAppAsync(User user, string appName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (string.IsNullOrWhiteSpace(appName))
            {
                throw new ArgumentException("appName");
            }
            // Mirrors RemoveFromRoleAsync: an unknown client name does nothing, and otherwise the
            // first matching link is removed in a transaction.
            AppClient client = await this._clientStore.FindByNameAsync(appName);

            if (client != null)
            {
                _cnx.BeginTransaction();
                try
                {
                    var userClient
                         = this._cnx.UsuarioAppCliente.GetList(c => c.UserId == user.Id && c.ClientId == client.Id).FirstOrDefault();

                    if (userClient != null)
                    {
                        this._cnx.UsuarioAppCliente.Borrar(userClient, true);
                    }
                    _cnx.CommitTransaction();
                }
                catch (Exception ex)
                {
                    _cnx.RollBackTransaction();
                    throw ex;
                }
            }
        }

        public Task<IList<string>> GetRolesAsync(User user)
        {

            // A null user yields a null list rather than an exception; FindByIdAsync and
            // FindByNameAsync only call this for a found user.
            return Task.Run(() =>
            {
                if (user != null)
                {
                    return _cnx.GetRolesUsuario(user);

                }
                return null;

            }
            );
        }

        public Task<string> GetAppsAsync(User user)
        {

            // Each link's ClientId is turned into the client's Name through AppClientes.GetById.
            // SingleOrDefault gives null when the user has no link and throws
            // InvalidOperationException when there is more than one.
            return Task.Run(() =>
            {
                if (user != null)
                {
                    return (from c in _cnx.UsuarioAppCliente.GetList(c => c.UserId == user.Id)
                            select _cnx.AppClientes.GetById(c.ClientId).Name).SingleOrDefault();

                }
                return null;

            }
            );
        }

        public async Task<bool> IsInRoleAsync(User user, string roleName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (string.IsNullOrWhiteSpace(roleName))
            {
                throw new ArgumentException("roleName");
            }

            Role rol = await this._rolStore.FindByNameAsync(roleName);

            // An unknown role name yields false rather than an exception; otherwise the check
            // matches on both the role key and the user key.
            return rol != null ? this._cnx.UsuarioRoles.Exists(v => v.RoleId == rol.Id && v.UserId == user.Id) : false;


        }

        public async Task<bool> IsInAppAsync(User user, string appName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (string.IsNullOrWhiteSpace(appName))
            {
                throw new ArgumentException("appName");
            }

            AppClient client = await this._clientStore.FindByNameAsync(appName);

            // Same rule as IsInRoleAsync, applied to the client link: an unknown client name
            // returns false.
            return client != null ? this._cnx.UsuarioAppCliente.Exists(v => v.UserId == user.Id && v.ClientId == client.Id) : false;


        }

    }
}
