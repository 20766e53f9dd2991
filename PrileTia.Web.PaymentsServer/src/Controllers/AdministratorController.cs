/*
 * Handles administration requests for users, roles and app clients by passing each request to a
 * static AdministratorHelper method and returning the result as JSON. Two actions only render
 * views. Every JSON action builds a new dictionary that holds the "success" flag and one data
 * entry: lstUsers, lstRoles, lstClients, message, clientId or secret. The controller keeps no
 * state between requests, so the actions can be called in any order.
 */
using PrileTia.Web.PaymentsServer.Helpers;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using System;

namespace PrileTia.Web.PaymentsServer.Controllers
{
    /// <summary>
    /// Every action needs the rol-adminPayment role.
    /// </summary>
    [Authorize(Roles = "rol-adminPayment")]
    public class AdministratorController : Controller
    {
        /// <summary>
        /// Calls View() with no name, so MVC renders the view that shares the action's name,
        /// Index_0.
        /// </summary>
        public ActionResult Index_0()
        {
            return View();
        }

        /// <summary>
        /// Renders the view named PruebaAuth, which the class-level role check guards like every
        /// other action.
        /// </summary>
        public ActionResult PruebaAuth()
        {
            return View();
        }

        /// <summary>
        /// Read actions are POST-only as well, so they are not reachable by GET.
        /// </summary>
        [HttpPost]
        public ActionResult GetUsers()
        {
            List<User> LstUsers = AdministratorHelper.GetListUsers();
            // Json() turns each dictionary key into a property of the JSON object, so clients read
            // the list from lstUsers.
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            // success is always true; failures arrive only as exceptions or inside message.
            dataReturn.Add("success", true);
            dataReturn.Add("lstUsers", LstUsers);
            // Json() without JsonRequestBehavior.AllowGet refuses GET requests, which matches the
            // HttpPost attribute.
            return Json(dataReturn);
        }

        /// <summary>
        /// The model binder fills the User parameter from the posted fields, so the roles returned
        /// depend on what the helper does with that user.
        /// </summary>
        [HttpPost]
        public ActionResult GetRoles(User user)
        {
            List<Role> LstRoles = AdministratorHelper.GetListRoles(user);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("lstRoles", LstRoles);
            return Json(dataReturn);
        }

        [HttpPost]
        public ActionResult GetAppClients()
        {
            List<AppClient> lstClients = AdministratorHelper.GetListAppClients();
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("lstClients", lstClients);
            return Json(dataReturn);
        }

        [HttpPost]
        public async Task<ActionResult> UpdateRole(Role role)
        {
            // If the helper throws, the exception leaves the action before any dictionary is
            // built, so the caller never gets a JSON body with success set to true.
            string message = null;
            // The message is whatever the helper returns and is passed on unchanged.
            message = await AdministratorHelper.UpdateRoleAsync(role);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }

        /// <summary>
        /// Has the same shape as UpdateRole and differs only in the helper it awaits.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CreateRole(Role role)
        {
            string message = null;
            message = await AdministratorHelper.CreateRoleAsync(role);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }

        [HttpPost]
        public async Task<ActionResult> DeleteRole(Role role)
        {
            string message = null;
            message = await AdministratorHelper.DeleteRoleAsync(role);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }

        /// <summary>
        /// The app-client actions bind an AppClient from the posted fields and otherwise mirror the
        /// role actions.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> UpdateAppClient(AppClient appClient)
        {
            string message = null;
            message = await AdministratorHelper.UpdateAppClientAsync(appClient);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }

        [HttpPost]
        public async Task<ActionResult> CreateAppClient(AppClient appClient)
        {
            string message = null;
            message = await AdministratorHelper.CreateAppClientAsync(appClient);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }

        [HttpPost]
        public async Task<ActionResult> DeleteAppClient(AppClient appClient)
        {
            string message = null;
            message = await AdministratorHelper.DeleteAppClientAsync(appClient);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }

        /// <summary>
        /// Takes no input and returns the helper's new value under the key "clientId".
        /// </summary>
        [HttpPost]
        public ActionResult GenerateClientId()
        {
            string clientId = AdministratorHelper.GenerateClientId();
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("clientId", clientId);
            return Json(dataReturn);
        }

        /// <summary>
        /// The key must be posted, because a missing key binds as null and key.ToString() then
        /// throws before the helper runs.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateSecretId(string key)
        {
            // The secret is derived from the given key by AdministratorHelper.GenerateSecret.
            string secretId = AdministratorHelper.GenerateSecret(key.ToString());
            // The result is returned under "secret", not "secretId", so client code must read that
            // key.
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("secret", secretId);
            return Json(dataReturn);
        }

        [HttpPost]
        public async Task<ActionResult> UpdateUser(User user)
        {
            // The user actions follow the same await-then-wrap pattern as the role and app-client
            // actions.
            string message = null;
            message = await AdministratorHelper.UpdateUserAsync(user);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }

        [HttpPost]
        public async Task<ActionResult> CreateUser(User user)
        {
            string message = null;
            message = await AdministratorHelper.CreateUserAsync(user);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }

        [HttpPost]
        public async Task<ActionResult> DeleteUser(User user)
        {
            string message = null;
            // The delete result is reported the same way as update and create: the helper's
            // message string sits beside a success value of true.
            message = await AdministratorHelper.DeleteUserAsync(user);
            Dictionary<string, object> dataReturn = new Dictionary<string, object>();
            dataReturn.Add("success", true);
            dataReturn.Add("message", message);
            return Json(dataReturn);
        }
    }
}
