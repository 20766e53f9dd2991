/*
 * Gives administration code static access to the users, roles and app clients held by the auth
 * service. One service instance is resolved from the Autofac container when the class is first
 * used, and every method works through it. Read methods return lists or single records straight
 * from the service or its repository. Write methods go through the role, user and client managers
 * and return a text message instead of throwing. Update and delete first look up the stored record
 * by id and then act on that stored copy.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Utilidades.Generales.Hash;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;
using Autofac;

#endregion

namespace PrileTia.Web.PaymentsServer.Helpers
{
    public class AdministratorHelper
    {
        /// <summary>
        /// Resolved once by the static initializer and shared by all calls, so the container must
        /// be built before anything touches this class. An exception thrown here surfaces as a
        /// TypeInitializationException on first use.
        /// </summary>
        private static ServicioAuthenticacion servicioAuth = ConfiguracionServerAuth.Container.Resolve<ServicioAuthenticacion>();

        public static List<User> GetListUsers()
        {

            List<User> Users = servicioAuth.ListUsers();
            // Each listed user gets its role list from a separate repository query, so the number
            // of calls grows with the user count: ten users mean eleven service calls.
            Users.ForEach(usr =>
               {
                   usr.RolesUser = servicioAuth.RepositorioAuthRest.GetRolesUsuarioInfoRol(usr);
               });
            return Users;
        }

        public static List<Role> GetListRoles(User user)
        {
            // With no user, every role is returned; with a user, only the roles that user does not
            // already hold.
            if (user == null) return servicioAuth.RepositorioAuthRest.Roles.GetList().ToList();
            else
            {
                var roles = servicioAuth.RepositorioAuthRest.Roles.GetList();
                // Except uses Role's default equality comparer, so whether a role counts as held
                // depends on how Role defines equality. The result also contains no duplicates.
                roles = roles.Except(user.RolesUser);
                return roles.ToList();
            }
        }
        public static List<AppClient> GetListAppClients()
        {
            List<AppClient> Clientes = servicioAuth.RepositorioAuthRest.AppClientes.GetList().ToList();
            return Clientes;
        }
        public static User GetUserByUserName(string userName)
        {
            return servicioAuth.FindUser(userName);
        }
        /// <summary>
        /// Reads straight from the user repository by key, while the name lookup above goes through
        /// the service's FindUser.
        /// </summary>
        public static User GetUserById(string idUser)
        {
            return servicioAuth.RepositorioAuthRest.Usuarios.GetById(idUser);
        }
        /// <summary>
        /// Loads the stored role by id and copies only Name onto it before saving, so any other
        /// field on the incoming role is ignored. Returns the success text when the IdentityResult
        /// succeeds and the error text otherwise.
        /// </summary>
        public static async Task<string> UpdateRoleAsync(Role role)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();

                var orig = servicioAuth.RolManagment.FindById(role.Id);
                orig.Name = role.Name;
                resultadoGrabacion = await servicioAuth.RolManagment.UpdateAsync(orig);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro grabado correctamente";
                else
                {
                    message = "Error grabando registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error grabando registro";
            }
            return message;
        }

        /// <summary>
        /// Hands the incoming role straight to the role manager, with no lookup by id.
        /// </summary>
        internal static async Task<string> CreateRoleAsync(Role role)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();
                resultadoGrabacion = await servicioAuth.RolManagment.CreateAsync(role);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro grabado correctamente";
                else
                {
                    message = "Error grabando registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error grabando registro";
            }
            return message;
        }

        /// <summary>
        /// The stored instance found by id is deleted rather than the argument, so only the
        /// argument's Id matters.
        /// </summary>
        internal static async Task<string> DeleteRoleAsync(Role role)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();

                var orig = servicioAuth.RolManagment.FindById(role.Id);
                resultadoGrabacion = await servicioAuth.RolManagment.DeleteAsync(orig);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro Eliminado correctamente";
                else
                {
                    message = "Error Eliminado registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error Eliminando registro";
            }
            return message;
        }

        /// <summary>
        /// Copies the editable client settings onto the stored client: name, active flag,
        /// refresh-token and flow flags, status-code flag, external URI, allowed origin and the
        /// three lifetimes. Fields not listed here keep their stored values.
        /// </summary>
        public static async Task<string> UpdateAppClientAsync(AppClient appClient)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();

                var orig = await servicioAuth.ClientManagment.FindByIdAsync(appClient.Id);
                orig.Name = appClient.Name;
                orig.Active = appClient.Active;
                orig.AllowRefreshToken = appClient.AllowRefreshToken;
                orig.AllowFlowCode = appClient.AllowFlowCode;
                orig.AllowFlowPassword = appClient.AllowFlowPassword;
                orig.RequireStatusCode = appClient.RequireStatusCode;
                orig.uriExternal = appClient.uriExternal;
                orig.AllowedOrigin = appClient.AllowedOrigin;
                orig.AccessTokeLifeTime = appClient.AccessTokeLifeTime;
                orig.RefreshTokenLifeTime = appClient.RefreshTokenLifeTime;
                orig.AuthCodeLifeTime = appClient.AuthCodeLifeTime;



                resultadoGrabacion = await servicioAuth.ClientManagment.UpdateAsync(orig);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro grabado correctamente";
                else
                {
                    message = "Error grabando registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error grabando registro";
            }
            return message;
        }

        /// <summary>
        /// Uses the one-argument CreateAsync, so no separate password is passed; the User object is
        /// stored as given.
        /// </summary>
        internal static async Task<string> CreateUserAsync(User user)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();
                resultadoGrabacion = await servicioAuth.UserManagment.CreateAsync(user);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro grabado correctamente";
                else
                {
                    message = "Error grabando registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error grabando registro";
            }
            return message;
        }

        internal static async Task<string> DeleteUserAsync(User user)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();

                // Synchronous lookup by id, as in role deletion; the found instance, not the
                // argument, is deleted.
                var orig = servicioAuth.UserManagment.FindById(user.Id);
                resultadoGrabacion = await servicioAuth.UserManagment.DeleteAsync(orig);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro Eliminado correctamente";
                else
                {
                    message = "Error Eliminado registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error Eliminando registro";
            }
            return message;
        }

        /// <summary>
        /// Overwrites the stored user's hash, stamp, reset tokens, confirmation and lockout flags,
        /// failure count, role collections and client link with the incoming values. Fields not
        /// listed, such as the user name and email, keep their stored values.
        /// </summary>
        internal static async Task<string> UpdateUserAsync(User user)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();

                var orig = await servicioAuth.UserManagment.FindByIdAsync(user.Id);
                orig.PasswordHash = user.PasswordHash;
                orig.SecurityStamp = user.SecurityStamp;
                orig.ResetToken = user.ResetToken;
                orig.iResetToken = user.iResetToken;
                orig.EmailConfirmed = user.EmailConfirmed;
                orig.PhoneNumberConfirmed = user.PhoneNumberConfirmed;
                orig.TwoFactorEnabled = user.TwoFactorEnabled;
                orig.LockoutEnabled = user.LockoutEnabled;
                orig.AccessFailedCount = user.AccessFailedCount;
                // Both role collections are replaced whole, so the incoming user has to carry its
                // complete role set rather than only the changes.
                orig.RolesUser = user.RolesUser;
                orig.Roles = user.Roles;
                orig.passwordPlain = user.passwordPlain;
                orig.ClientId = user.ClientId;
                orig.appClient = user.appClient;



                resultadoGrabacion = await servicioAuth.UserManagment.UpdateAsync(orig);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro grabado correctamente";
                else
                {
                    message = "Error grabando registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error grabando registro";
            }
            return message;
        }

        /// <summary>
        /// Saves the client exactly as given. GenerateClientId and GenerateSecret below produce id
        /// and secret strings, but nothing in this method calls them.
        /// </summary>
        internal static async Task<string> CreateAppClientAsync(AppClient appClient)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();
                resultadoGrabacion = await servicioAuth.ClientManagment.CreateAsync(appClient);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro grabado correctamente";
                else
                {
                    message = "Error grabando registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error grabando registro";
            }
            return message;
        }

        internal static async Task<string> DeleteAppClientAsync(AppClient appClient)
        {
            string message = "";
            try
            {
                var resultadoGrabacion = new IdentityResult();

                // Asynchronous lookup here, unlike the synchronous FindById used for roles and
                // users.
                var orig = await servicioAuth.ClientManagment.FindByIdAsync(appClient.Id);
                resultadoGrabacion = await servicioAuth.ClientManagment.DeleteAsync(orig);
                if (resultadoGrabacion.Succeeded)
                    message = "Registro Eliminado correctamente";
                else
                {
                    message = "Error Eliminado registro";
                }
            }
            catch (Exception ex)
            {
                message = "Error Eliminando registro";
            }
            return message;
        }

        internal static string GenerateClientId()
        {
            // A Guid's default string is 36 characters with four hyphens. Removing the hyphens
            // leaves 32 hex digits, so an id is Cl_ followed by 32 characters, 35 in all, and each
            // call yields a new value.
            return "Cl_" + Guid.NewGuid().ToString().Replace("-", "");
        }

        internal static string GenerateSecret(string key)
        {
            // Delegates entirely to HelperHash.GetHash; no salt or prefix is added here.
            return HelperHash.GetHash(key);
        }
    }

}
