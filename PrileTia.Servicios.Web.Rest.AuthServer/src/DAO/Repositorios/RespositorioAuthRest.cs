/*
 * Repository for the OAuth-style auth server data, built on an NHibernate base repository.
 * Constructors configure the session factory and mapping, then query methods join link tables
 * (UserRole, UserAppClient) to attach roles and app clients to users. Authorization codes and
 * refresh tokens are written either through a stateless session or through the typed repositories,
 * depending on the configured database engine. Both are consumed with TryRemoveRegistro, which
 * reads and deletes in one transaction.
 */
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using System.Data;
using Autofac;
using System.Collections.Concurrent;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Repositorios
{
    /// <summary>
    /// Each IRepositorioEntity property below is used as a typed table accessor. None is assigned
    /// in the shown constructors, so they must be set before the methods that use them run.
    /// </summary>
    public class RespositorioAuthRest: RepositorioNHibernate2
    {
        public IRepositorioEntity<User> Usuarios { get; set; }
        public IRepositorioEntity<Role> Roles { get; set; }
        public IRepositorioEntity<AppClient> AppClientes { get; set; }
        public IRepositorioEntity<UserRole> UsuarioRoles { get; set; }
        public IRepositorioEntity<UserAppClient> UsuarioAppCliente { get; set; }
        public IRepositorioEntity<SoatWsUsuariosPermisos> PermisosAppCliente { get; set; }
        public IRepositorioEntity<SoatWsUsuarios> UsuariosWsAppCliente { get; set; }

        public IRepositorioEntity<AuthorizationCode> tablaCodigos { get; set; }
        public IRepositorioEntity<RefreshToken> refreshToken { get; set; }


        public RespositorioAuthRest(ISessionFactoryManagerItem configuracion)
            : base(configuracion)
        {
            ConfigMapping();
        }
        public RespositorioAuthRest()
        {
            // The factory key is the runtime type name, so a subclass gets its own key while
            // sharing the same configuration key.
            base.Configuracion = new SessionFactoryManagerItem2() { keyConfiguracion = "repositorio_bd_auth_ws", keyFactory = base.GetType().Name };
            ConfigMapping();
        }

        /// <summary>
        /// Runs from both constructors after Configuracion exists, so the mapping assembly and
        /// attribute mapping are set before any session is used.
        /// </summary>
        protected override void ConfigMapping()
        {
            //Agrego los ensamblados que se escanean para las clases Dto
            base.Configuracion.AddLibreriaMapping(new[] { Assembly.GetExecutingAssembly().FullName });

            //Leo tipo de mapping a ejecutar
            base.Configuracion.atributoMapping = new AttrMappingAuthDtos();

            // The schema is only set when an XML configuration is present and its engine name
            // starts with SQL_SERVER. Other engines keep whatever default the base class uses.
            base.Configuracion.CommandTimeout = 0;
            if (base.Configuracion.configuracionXML != null && base.Configuracion.configuracionXML.MotorBD.StartsWith("SQL_SERVER"))
                base.Configuracion.esquema = "Sec";
        }
        /// <summary>
        /// Joins UserRole to Role on RoleId for the given user and projects only the names. It
        /// returns an empty list when the user has no roles. user must not be null because user.Id
        /// is read.
        /// </summary>
        public IList<string> GetRolesUsuario(User user)
        {
            var roles = (from a in Session.Query<UserRole>()
                         join b in Session.Query<Role>() on a.RoleId equals b.Id
                         where a.UserId == user.Id
                         select b).Select(b => b.Name).ToList();

            return roles;
        }
        /// <summary>
        /// Same join as GetRolesUsuario but returns the link rows themselves. The join drops links
        /// whose RoleId has no matching Role.
        /// </summary>
        public IList<UserRole> GetRolesUsuarioAll(User user)
        {
            var roles = (from a in Session.Query<UserRole>()
                         join b in Session.Query<Role>() on a.RoleId equals b.Id
                         where a.UserId == user.Id
                         select a).ToList();

            return roles;
        }
        public IList<Role> GetRolesUsuarioInfoRol(User user)
        {
            var roles = (from a in Session.Query<UserRole>()
                         join b in Session.Query<Role>() on a.RoleId equals b.Id
                         where a.UserId == user.Id
                         select b).ToList();

            return roles;
        }
        /// <summary>
        /// There is no ordering, so if a user is linked to several app clients, which one is
        /// returned is not defined. It returns null when there is no link.
        /// </summary>
        public AppClient GetAppUsuarioNombre(User user)
        {
            var appclient = (from a in Session.Query<UserAppClient>()
                             join b in Session.Query<AppClient>() on a.ClientId equals b.Id
                             where a.UserId == user.Id
                             select b).FirstOrDefault();

            return appclient;
        }
        public UserAppClient GetAppUsuarioAll(User user)
        {
            var appclient = (from a in Session.Query<UserAppClient>()
                             join b in Session.Query<AppClient>() on a.ClientId equals b.Id
                             where a.UserId == user.Id
                             select a).FirstOrDefault();

            return appclient;
        }
        /// <summary>
        /// Reverse of GetAppUsuarioNombre: it lists every user linked to the given client through
        /// UserAppClient.
        /// </summary>
        public List<User> FindAppUsers(AppClient appClient)
        {
            return (from UserssAppClients in Session.Query<UserAppClient>()
                    join users in Session.Query<User>() on UserssAppClients.UserId equals users.Id
                    where UserssAppClients.ClientId == appClient.Id
                    select users).ToList();
        }

        /// <summary>
        /// Takes the first user with an exact UserName match and then fills Roles and appClient
        /// with two more queries. It returns null without extra queries when no user matches.
        /// </summary>
        public User GetUser(string userName)
        {
            var user = Usuarios.GetList(usr => usr.UserName == userName).FirstOrDefault();
            if (user != null)
            {
                user.Roles = this.GetRolesUsuario(user);
                user.appClient = this.GetAppUsuarioNombre(user);
            }
            return user;
        }

        public List<User> ListUsers()
        {
            // After loading the user list, one more query runs per user to fill appClient, so the
            // number of queries grows with the user count.
            var users = Usuarios.GetList(null);
            foreach (var usr in users)
            {
                usr.appClient = this.GetAppUsuarioNombre(usr);
            }
            return users.ToList();
        }
        public void AddAuthorizationCode(AuthorizationCode authorizationCode)
        {
            // For SYBASE the code is inserted through a stateless session opened on Factory
            // instead of the repository. Any other engine value takes the repository path.
            if (Configuracion.configuracionXML.MotorBD == "SYBASE")
            {
                try
                {
                    using (var session = Factory.OpenStatelessSession())
                    {
                        session.Insert(authorizationCode);
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                try
                {
                    this.tablaCodigos.Insertar(authorizationCode);

                }
                catch (Exception exc)
                {
                    // On failure the entity is passed to Evict before rethrowing. On success it is
                    // not evicted, unlike AddRefreshToken.
                    Evict(authorizationCode);
                    throw exc;
                }
            }
        }

        public bool TryRemoveAuthorizationCode(string id, out AuthorizationCode authorizationCode)
        {
            return TryRemoveRegistro(id, out authorizationCode);
        }

        public void AddRefreshToken(RefreshToken token)
        {
            if (Configuracion.configuracionXML.MotorBD == "SYBASE")
            {
                try
                {
                    using (var session = Factory.OpenStatelessSession())
                    {
                        session.Insert(token);
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                try
                {
                    try
                    {
                        this.refreshToken.Insertar(token);
                    }
                    catch (Exception exc)
                    {
                        throw exc;
                    }
                   
                }
                finally
                {
                    // The finally block runs whether the insert succeeds or fails, so the token is
                    // always passed to Evict on the non-SYBASE path.
                    Evict(token);
                }
            }
        }

        public bool TryRemoveRefreshToken(string id, out RefreshToken token)
        {
            return TryRemoveRegistro(id, out token);
        }

        public List<SoatWsUsuariosPermisos> ListadoPermisosSoat()
        {
            try
            {
                List<SoatWsUsuariosPermisos> lstaux = PermisosAppCliente.GetList(null).ToList();
                return lstaux.ToList();
            }
            catch (Exception exc)
            {
                throw exc;
            }
            
        }
        /// <summary>
        /// Generic read-then-delete by string id inside one stateless-session transaction. removed
        /// becomes true whenever the commit succeeds, even if no row had that id. Callers must
        /// therefore check the out value for null to know whether a record actually existed.
        /// </summary>
        private bool TryRemoveRegistro<T>(string id, out T token) where T : class, new()
        {
            token = null;
            var removed = false;

            using (var session = Factory.OpenStatelessSession())
            {
                // ReadUncommitted is the isolation level the Get and Delete run under.
                using (var transaction = session.BeginTransaction(IsolationLevel.ReadUncommitted))
                {
                    try
                    {
                        token = session.Get<T>(id);

                        if (token != null)
                        {
                            session.Delete(token);
                        }

                        transaction.Commit();

                        removed = true;
                    }
                    catch (Exception ex)    
                    {
                        // On any error the out value is cleared and the transaction rolled back
                        // before rethrowing, so callers never receive a partly removed record.
                        token = null;
                        transaction.Rollback();
                        throw ex;
                    }

                }
            }
            return removed;
        }
    }
}
