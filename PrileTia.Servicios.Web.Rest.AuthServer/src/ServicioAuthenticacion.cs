/*
 * Acts as a facade over the auth storage. The constructor takes one RespositorioAuthRest and
 * builds user, client and role managers over stores that all share it, plus a second repository
 * built from its configuration. User, client, code and token lookups go straight to these objects.
 * Permission edits run in a begin, commit or rollback transaction and report failure through an
 * EstadoProceso instead of throwing. Static helpers check redirect URIs and scope strings without
 * storage, and disposing the service disposes the injected repository.
 */
using Microsoft.AspNet.Identity;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using PrileTia.Servicios.Web.Rest.AuthServer.AspIdentity.Management;
using PrileTia.Servicios.Web.Rest.AuthServer.AspIdentity.Store;
using PrileTia.Servicios.Web.Rest.AuthServer.DAO.Repositorios;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.Providers;
using PrileTia.Utilidades.Generales.Entidades;
using PrileTia.Utilidades.Generales.Extenciones;
using PrileTia.Utilidades.Generales.Seguridad;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace PrileTia.Servicios.Web.Rest.AuthServer
{
    #region Clase Principal Servicio de Autenticacion 

    public class ServicioAuthenticacion : IDisposable
    {
        #region Miembros Privados
        private RespositorioAuthRest _repositorioAuthRest;
        private RepositorioAuthWsSoat _repositorioAuthWsSoat;
        private UserManager<User> _manager_user;
        private ClientManager<AppClient> _manager_client;
        private RoleManager<Role> _manager_role;
        private ProviderEsquemaBD _esquema;
        #endregion

        #region Metodos Privados
        /// <summary>
        /// The stores wrap _repositorioAuthRest, so the constructor must assign it before calling
        /// this; the second repository reuses its Configuracion.
        /// </summary>
        private void ConfigDependencias()
        {
            _manager_user = new UserManager<User>(new UserStore(_repositorioAuthRest));
            _manager_client = new ClientManager<AppClient>(new ClientStore(_repositorioAuthRest));
            _manager_role = new RoleManager<Role>(new RoleStore(_repositorioAuthRest));

            _repositorioAuthWsSoat = new RepositorioAuthWsSoat(_repositorioAuthRest.Configuracion);
        }
        #endregion

        #region Constructor
        public ServicioAuthenticacion(RespositorioAuthRest repositorio)
        {
            _repositorioAuthRest = repositorio;
            ConfigDependencias();

        }
        #endregion

        #region Propiedades Publicas 


        /// <summary>
        /// These properties return the same shared instances the service uses internally, so work
        /// done through them runs on the same repository.
        /// </summary>
        public RespositorioAuthRest RepositorioAuthRest { get { return _repositorioAuthRest; } }

        public RepositorioAuthWsSoat RepositorioAuthWsSoat { get { return _repositorioAuthWsSoat; }}

        public UserManager<User> UserManagment { get { return _manager_user; } }

        public ClientManager<AppClient> ClientManagment { get { return _manager_client; } }

        public RoleManager<Role> RolManagment { get { return _manager_role; } }
        #endregion

        #region Metodos Públicos
        /// <summary>
        /// Returns the user only when LockoutEnabled is 0; a missing user and any nonzero
        /// LockoutEnabled both return null.
        /// </summary>
        public User FindUserName(string userName)
        {
            var user = _manager_user.FindByName(userName);
            return user != null && user.LockoutEnabled == 0 ? user : null;
        }

        /// <summary>
        /// Finds the user by name, then the client the repository links to that user, and returns
        /// that client only if the given id and secret match and iActive is nonzero. Any nonzero
        /// iActive passes here, while the two-argument overload requires exactly 1.
        /// </summary>
        public AppClient FindAppClient(string clientId, string clientSecret, string userName)
        {
            User user = _repositorioAuthRest.GetUser(userName);

            AppClient client = _repositorioAuthRest.GetAppUsuarioNombre(user) ;

            if (client.Id != clientId || client.Secret != clientSecret || client.iActive == 0)
                return null;


            return client;
        }

        public AppClient FindAppClient(string clientId, string clientSecret)
        {
            // Returns null through FirstOrDefault when no active client has this id and secret.
            return _repositorioAuthRest.AppClientes.GetList(c => c.Id == clientId && c.Secret == clientSecret && c.iActive == 1).FirstOrDefault();
        }

        public AppClient FindAppClient(string clientId)
        {
            // SingleOrDefault returns null when nothing matches and throws when more than one
            // active client shares the id.
            return _repositorioAuthRest.AppClientes.GetList(c => c.Id == clientId && c.iActive == 1).SingleOrDefault();
        }

        public List<User> FindAppUsers(AppClient appClient)
        {
            return _repositorioAuthRest.FindAppUsers(appClient);
        }

        /// <summary>
        /// Whether the insert succeeds or throws, the finally block calls Evict on the repository
        /// for this code, and any exception still reaches the caller.
        /// </summary>
        public void AddAuthorizationCode(AuthorizationCode authorizationCode)
        {
            try
            {
                _repositorioAuthRest.tablaCodigos.Insertar(authorizationCode);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                _repositorioAuthRest.Evict(authorizationCode);
            }
        }

        public bool TryRemoveAuthorizationCode(string id, out AuthorizationCode authorizationCode)
        {
            return _repositorioAuthRest.TryRemoveAuthorizationCode(id, out authorizationCode);
        }

        public bool TryRemoveRefreshToken(string id, out RefreshToken token)
        {
            return _repositorioAuthRest.TryRemoveRefreshToken(id, out token);
        }

        public void AddRefreshToken(RefreshToken token)
        {
            _repositorioAuthRest.AddRefreshToken(token);
        }

        public List<User> ListUsers()
        {
            return _repositorioAuthRest.ListUsers();
        }

        public List<SoatWsUsuariosPermisos> ListadoPermisos()
        {
            // Sorts by ip first, then by userName within each ip.
            return _repositorioAuthRest.ListadoPermisosSoat().OrderBy(c => c.ip).ThenBy(c => c.userName).ToList();
        }

        /// <summary>
        /// For each user with authToken set and a non-empty clientId, loads the client by that id
        /// and copies its Name, or an empty string when the client or its name is null. Other users
        /// keep their fields as loaded.
        /// </summary>
        public List<SoatWsUsuarios> LoadListUsuariosWS()
        {
            List<SoatWsUsuarios> listado = _repositorioAuthWsSoat.ListUsuarios();
            foreach (SoatWsUsuarios _usuario in listado)
            {
                if (_usuario.authToken && !string.IsNullOrEmpty(_usuario.clientId))
                {
                    _usuario.appClient = _repositorioAuthRest.AppClientes.GetById(_usuario.clientId);
                    _usuario.nomClient = _usuario?.appClient?.Name ?? string.Empty;
                }

            }
            return listado;
        }
        public List<SoatWsUsuariosPermisos> PermisosUsuarioWsSoat(SoatWsUsuarios usuario)
        {
            // Matches permissions on userName alone, across every ip and method.
            return _repositorioAuthWsSoat.Permisos.GetList(c => c.userName == usuario.userName).ToList();
        }

        /// <summary>
        /// Returns the symmetric decryption of the stored value given.
        /// </summary>
        public string VerPasswordUsrWsSoat( string pass)
        {
            EncryptSymetricManager encriptor = new EncryptSymetricManager();
            return encriptor.Desencriptar(pass);
        }

        /// <summary>
        /// Opens the transaction before the check, so a duplicate of the same ip, method and
        /// userName throws inside it. The catch then rolls back, leaves procesadoExitoso false and
        /// puts the error text in mensaje.
        /// </summary>
        public EstadoProceso AddPermiso(SoatWsUsuariosPermisos _permiso)
        {
            var estado = new EstadoProceso();
            _repositorioAuthWsSoat.BeginTransaction();
            try
            { 
                bool _exists = _repositorioAuthWsSoat.Permisos.Exists(c => c.ip == _permiso.ip && c.method == _permiso.method && c.userName == _permiso.userName);
                if(_exists)
                    throw new Exception("registro ya existe");


                _repositorioAuthWsSoat.Permisos.Insertar(_permiso);
                _repositorioAuthWsSoat.CommitTransaction();
                estado.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                _repositorioAuthWsSoat.RollBackTransaction();
                estado.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return estado;
        }

        /// <summary>
        /// Uses the same transaction and error-reporting pattern as AddPermiso, with no duplicate
        /// check before the update.
        /// </summary>
        public EstadoProceso UpdatePermiso(SoatWsUsuariosPermisos _permiso)
        {

            var estado = new EstadoProceso();
            _repositorioAuthWsSoat.BeginTransaction();

            try
            {

                _repositorioAuthWsSoat.Permisos.Actualizar(_permiso);
                _repositorioAuthWsSoat.CommitTransaction();
                estado.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                _repositorioAuthWsSoat.RollBackTransaction();
                estado.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return estado;
        }
        /// <summary>
        /// Uses the same transaction pattern: a commit sets success, and any exception rolls back
        /// and fills mensaje.
        /// </summary>
        public EstadoProceso BorrarPermiso(SoatWsUsuariosPermisos _permiso)
        {

            var estado = new EstadoProceso();
            _repositorioAuthWsSoat.BeginTransaction();

            try
            {

                _repositorioAuthWsSoat.Permisos.Borrar(_permiso, true); 
                _repositorioAuthWsSoat.CommitTransaction();
                estado.procesadoExitoso = true;
            }
            catch (Exception ex)
            {
                _repositorioAuthWsSoat.RollBackTransaction();
                estado.mensaje = ex.RecuperarExceptionInicial().Message;
            }
            return estado;
        }
        protected bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the injected repository is disposed, and only on the first call with disposing
        /// true; disposed is set either way, so later calls do nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _repositorioAuthRest.Dispose();

                }
            }
            disposed = true;
        }

        #endregion

        #region Metodos Estaticos Publicos


        /// <summary>
        /// Builds a service over a new repository, and usarCache is copied into the session factory
        /// item's useCache.
        /// </summary>
        public static ServicioAuthenticacion Crear(bool usarCache = true)
        {
            return new ServicioAuthenticacion(new RespositorioAuthRest(new SessionFactoryManagerItem2("repositorio_auth") { useCache = usarCache }));
        }

        public static EstadoProceso ValidaUrl(AppClient appClient,string redirectUri)
        {
            EstadoProceso _estado= new EstadoProceso() { procesadoExitoso=false};

            Uri redirect_uri;
            Uri.TryCreate(redirectUri, UriKind.Absolute, out redirect_uri);

            Uri url;
            // A null uriExternal makes TryCreate fail, so url stays null and the first branch
            // reports the missing callback.
            Uri.TryCreate(appClient.uriExternal?.ToLower(), UriKind.Absolute, out url);

            if(url == null ||  string.IsNullOrWhiteSpace(appClient.uriExternal?.ToLower() ?? string.Empty))
            {
                _estado.codError = "invalid_grant_type";
                _estado.mensaje = "app requiere callback uri";

                return _estado;
            }
            else if (redirect_uri == null || string.IsNullOrWhiteSpace(redirectUri))
            {
                _estado.codError = "invalid_grant_type";
                _estado.mensaje = "se requiere callback uri en el request";
                return _estado;
            }
            else if (redirect_uri.AbsoluteUri.ToLower() != url.AbsoluteUri.ToLower())
            {
                _estado.codError = "invalid_grant_type";
                // The message shows both lowercased URIs so the mismatch can be seen.
                _estado.mensaje = "redirect_uri no es valido" + " - " + redirect_uri.AbsoluteUri.ToLower() + " - " + url.AbsoluteUri.ToLower();
                return _estado;
            }

            _estado.procesadoExitoso = true;

            return _estado;
        }

        /// <summary>
        /// Valid only when user is non-null and decrypting its stored password gives exactly the
        /// supplied password, compared with ordinal, case-sensitive string equality.
        /// </summary>
        public bool ValidaUsrWs(SoatWsUsuarios user, NetworkCredential credeciales)
        {
            EncryptSymetricManager encriptor = new EncryptSymetricManager();

            bool valido = false;

            if (user != null)
            {

                valido = encriptor.Desencriptar(user.password) == credeciales.Password;

            }
            return valido;
        }

        /// <summary>
        /// Uses the same check as ValidaUsrWs, applied to User.PasswordHash with the same symmetric
        /// manager.
        /// </summary>
        public bool ValidaUsr(User user, NetworkCredential credeciales)
        {
            EncryptSymetricManager encriptor = new EncryptSymetricManager();

            bool valido = false;

            if (user != null)
            {

                valido = encriptor.Desencriptar(user.PasswordHash) == credeciales.Password;

            }
            return valido;
        }

        /// <summary>
        /// Expects "agent|point" with exactly two parts that both parse as long; for example,
        /// "15|302" gives codAgente 15 and codPtoVta 302. "15", "1|2|3" and a null scope fail, and
        /// "15|x" fails with codAgente 15 and codPtoVta 0.
        /// </summary>
        public static EstadoProceso ValidaScope(string scope, Enumeraciones.TIPO_SCOPE tipoScope, out long codAgente, out long codPtoVta)
        {
            EstadoProceso _estado = new EstadoProceso();
            _estado.procesadoExitoso = false;
            codAgente = 0;
            codPtoVta = 0;

            var _scope = (scope?.Split('|'));

            if (_scope != null && _scope.Count() == 2)
            {
                

                var existeAgente = long.TryParse(_scope[0], out codAgente);
                var existePtoVta = long.TryParse(_scope[1], out codPtoVta);

                if (!existeAgente || !existePtoVta)
                {
                    _estado.mensaje = "info de agente o pto_vta no es valido";
                    return _estado;
                }

                _estado.procesadoExitoso = true;
                
            }
            else
            {
                _estado.mensaje = "info de agente o pto_vta no es valido";
                return _estado;
            }

            return _estado;
        }

        public User FindUser(string userName)
        {
            return _repositorioAuthRest.GetUser(userName);
        }

        /// <summary>
        /// Delegates to UserManager.Find, which checks the password through the manager and returns
        /// null when there is no match.
        /// </summary>
        public User FindUser(string userName, string password)
        {
            return this._manager_user.Find(userName, password);
        }

        public SoatWsUsuarios FindUserWs(string userName)
        {
            return _repositorioAuthWsSoat.GetUsuario(userName);
        }

        /// <summary>
        /// Looks up by both user name and ip together.
        /// </summary>
        public SoatWsUsuarios FindUserWsWithIp(string userName, string ip)
        {
            return _repositorioAuthWsSoat.GetUsuarioIp(userName, ip);
        }

        #endregion
    }
    #endregion
}
