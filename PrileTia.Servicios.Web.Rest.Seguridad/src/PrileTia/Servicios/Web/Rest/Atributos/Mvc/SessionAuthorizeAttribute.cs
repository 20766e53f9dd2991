/*
 * An MVC authorization filter that repeats the Web API version's database check. An empty identity
 * name goes straight to the base AuthorizeAttribute. A named user is loaded through
 * ServicioAuthenticacion and rejected if iResetToken or LockoutEnabled is nonzero or if the lookup
 * throws. Otherwise the base check runs. There is no explicit AllowAnonymous check, so the lookup
 * also runs on anonymous-allowed actions whenever a name is present.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Microsoft.Owin;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;

namespace PrileTia.Servicios.Web.Rest.Atributos.Mvc
{
    public class SessionAuthorizeAttribute : AuthorizeAttribute
    {
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            if (HttpContext.Current.User.Identity.Name == null || HttpContext.Current.User.Identity.Name == string.Empty)
            {
                base.OnAuthorization(filterContext);
            }
            else
            {

                // Comprobacion contra la BD
                bool accessOk = true;
                string identException = string.Empty;

                try
                {
                    // A new service is created and disposed for every authorized request, separate
                    // from the Autofac container.
                    using (ServicioAuthenticacion servicioAutenticacion = ServicioAuthenticacion.Crear(true))
                    {
                        User user = servicioAutenticacion.FindUserName(HttpContext.Current.User.Identity.Name);

                        if (user.iResetToken != 0 || user.LockoutEnabled != 0)
                        {
                            identException = "Token no es valido";
                            accessOk = false;
                        }

                    }

                }
                catch (Exception e)
                {
                    // Any exception, including a null user from FindUserName, leads to a denial,
                    // and the exception message becomes the status description.
                    identException = e.Message;
                    accessOk = false;
                }

                if (accessOk)
                {
                    // A rejection sets Result, which stops the action from running and returns a
                    // 401 status.
                    base.OnAuthorization(filterContext);
                }
                else
                {
                    // Caso no Valido rechaza el acceso
                    filterContext.Result = new HttpUnauthorizedResult(identException);
                }
            }

        }
    }
}
