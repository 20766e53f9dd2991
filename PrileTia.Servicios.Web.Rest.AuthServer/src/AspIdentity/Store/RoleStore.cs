/*
 * Stores identity roles through the shared repository connection behind ASP.NET Identity's
 * IRoleStore<TRole>. Create, update and delete each run on a Task.Run worker inside a transaction
 * on that connection, rolling back and rethrowing on any exception. Creation assigns the role's
 * key itself. Deletion first clears the user-role rows that point at the role, so both go in the
 * same transaction. The non-generic RoleStore fixes TRole to Role.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using PrileTia.Servicios.Web.Rest.AuthServer.DAO.Repositorios;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;

namespace PrileTia.Servicios.Web.Rest.AuthServer.AspIdentity.Store
{
    public class RoleStore : RoleStore<Role>
    {
        public RoleStore(RespositorioAuthRest cnx) : base(cnx)
        {
        }
    }

    public class RoleStore<TRole> : IRoleStore<TRole>
        where TRole : Role
    {
        /// <summary>
        /// Single connection used both for the queries and for the Begin, Commit and RollBack calls
        /// of every method.
        /// </summary>
        private RespositorioAuthRest _cnx;

        public RoleStore(RespositorioAuthRest cnx)
        {
            _cnx = cnx;
        }

        /// <summary>
        /// Create Role
        /// </summary>
        /// <param name="role"/>
        /// <returns/>
        public Task CreateAsync(TRole role)
        {
            // Checked before Task.Run, so a null role throws synchronously rather than faulting
            // the returned task.
            if (role == null) throw new ArgumentNullException("role");

            return Task.Run(() =>
            {
                _cnx.BeginTransaction();
                try
                {
                    // Any Id set by the caller is overwritten with a fresh GUID string. The role
                    // mapping uses an assigned id, so this is the only key the row gets.
                    role.Id = Guid.NewGuid().ToString();
                    _cnx.Roles.Insertar((Role)role);
                    _cnx.CommitTransaction();
                }
                catch (Exception e)
                {
                    _cnx.RollBackTransaction();
                    throw e;
                }
            });
        }

        /// <summary>
        /// Delete Role
        /// </summary>
        /// <param name="role"/>
        /// <returns/>
        public Task DeleteAsync(TRole role)
        {
            if (role == null) throw new ArgumentNullException("role");
            return Task.Run(() =>
                             {
                                 _cnx.BeginTransaction();
                                 try
                                 {
                                     // The matching rows are read into a list before anything is
                                     // deleted. Removing them before the role means no user-role
                                     // row with this RoleId remains once the transaction commits.
                                     var UsuariosRolList =
                                         _cnx.UsuarioRoles.GetList(c => c.RoleId == role.Id).ToList();
                                     foreach (var item in UsuariosRolList)
                                     {
                                        _cnx.UsuarioRoles.Borrar(item, true);
                                     }

                                     _cnx.Roles.Borrar((Role)role, true);
                                     _cnx.CommitTransaction();
                                 }
                                 catch (Exception e)
                                 {
                                     // Rolling back here also restores any user-role rows already
                                     // deleted in the loop.
                                     _cnx.RollBackTransaction();
                                     throw e;
                                 }
                             });
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Find Role by Id
        /// </summary>
        /// <param name="roleId"/>
        /// <returns/>
        public Task<TRole> FindByIdAsync(string roleId)
        {
            // Null, empty or whitespace ids are rejected up front. Unlike the client store, no
            // active flag is checked, so whatever the repository returns is cast and passed back.
            if (String.IsNullOrWhiteSpace(roleId)) throw new ArgumentNullException("roleId");
            return Task.Run(() =>
                             {
                                 return (TRole) _cnx.Roles.GetById(roleId);
                             });
        }

        /// <summary>
        /// Find Role by RoleName 
        /// </summary>
        /// <param name="roleName"/>
        /// <returns/>
        public Task<TRole> FindByNameAsync(string roleName)
        {
            if (String.IsNullOrWhiteSpace(roleName)) throw new ArgumentNullException("roleName");
            // Exact name comparison; with several matches the first one returned is used, and no
            // match yields null.
            return Task.Run(() => (TRole)_cnx.Roles.GetList( c => c.Name ==  roleName ).FirstOrDefault());

        }

        /// <summary>
        /// Update Role
        /// </summary>
        /// <param name="role"/>
        /// <returns/>
        public Task UpdateAsync(TRole role)
        {
            if (role == null) throw new ArgumentNullException("roleName");
            return Task.Run(() =>
                             {
                                 _cnx.BeginTransaction();

                                 try
                                 {
                                     _cnx.Roles.Actualizar ((Role)role);
                                     _cnx.CommitTransaction();
                                 }
                                 catch (Exception e)
                                 {
                                     _cnx.RollBackTransaction();
                                    
                                     throw e;
                                 }
                             });
                
        }
    }
}
