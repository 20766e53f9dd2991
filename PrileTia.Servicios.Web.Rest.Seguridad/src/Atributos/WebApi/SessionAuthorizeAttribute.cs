/*
 * A Web API authorization filter that adds a database check on top of the standard
 * AuthorizeAttribute. Actions or controllers marked AllowAnonymous are skipped. A request with no
 * identity name goes straight to the base check. A named user is loaded through
 * ServicioAuthenticacion, and the request gets a 401 if the user is flagged or the lookup throws;
 * otherwise the base check still runs, so any Roles or Users set on the attribute still apply.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using Microsoft.Owin;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;
using PrileTia.Servicios.Web.Rest.AuthServer;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Atributos.WebApi
{
    public class SessionAuthorizeAttribute : AuthorizeAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {

            // The filter returns here without touching HttpContext, so anonymous endpoints never
            // cost a database lookup.
            if (SkipAuthorization(actionContext))
            {
                return;
            }

            if (HttpContext.Current.User.Identity.Name == null || HttpContext.Current.User.Identity.Name == string.Empty)
            {
                // With no name there is nothing to look up, and the base filter answers 401 for an
                // unauthenticated principal.
                base.OnAuthorization(actionContext);
            }
            else
            {

                // Comprobacion contra la BD
                bool accessOk = true;
                string identException = string.Empty;

                try
                {
                    using (ServicioAuthenticacion servicioAutenticacion = ServicioAuthenticacion.Crear(true))
                    {
                        User user = servicioAutenticacion.FindUserName(HttpContext.Current.User.Identity.Name);

                        // Any nonzero iResetToken or LockoutEnabled rejects the user, even if the
                        // bearer token itself is still valid.
                        if (user.iResetToken != 0 || user.LockoutEnabled != 0)
                        {
                            identException = "Token no es valido";
                            accessOk = false;
                        }

                    }

                }
                catch (Exception e)
                {
                    // This catches every failure, including a NullReferenceException when
                    // FindUserName returns null, and its message becomes the body of the 401 sent
                    // to the client.
                    identException = e.Message;
                    accessOk = false;
                }

                if (accessOk)
                {
                    base.OnAuthorization(actionContext);
                }
                else
                {
                    // Setting Response stops the pipeline, so the action never runs.
                    actionContext.Response = actionContext.ControllerContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, identException);
                }
            }
        }

        private static bool SkipAuthorization(HttpActionContext actionContext)
        {
            return actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any() ||
                   actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any();
        }

    }
}
