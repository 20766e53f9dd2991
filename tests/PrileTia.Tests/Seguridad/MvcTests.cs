/*
 * Runs SessionAuthorizeAttribute through MVC's own authorization filter pipeline, for a test
 * controller whose single action needs role rol-mvc. Users are created through
 * ServicioAuthenticacion first. Each check then builds a fake HttpContext holding a
 * GenericPrincipal, finds the action descriptor and returns the filter result. A null result means
 * the action would run; an HttpUnauthorizedResult means it was refused.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using PrileTia.Servicios.Web.Rest.Atributos.Mvc;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using Xunit;

namespace PrileTia.Tests.Seguridad
{
    public class ControladorPrueba : Controller
    {
        [SessionAuthorize(Roles = "rol-mvc")]
        public ActionResult Accion()
        {
            return Content("ok");
        }
    }

    /// <summary>The security library's MVC SessionAuthorizeAttribute through MVC's authorization filters, against MariaDB.</summary>
    [Collection("BD")]
    public class MvcTests : IDisposable
    {
        /// <summary>
        /// Private static field of ConfigurationManager, read before and written back after the
        /// HttpContext is created.
        /// </summary>
        private static readonly FieldInfo _sistemaConfiguracion = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);

        public void Dispose()
        {
            // Clears the static context so the tests that follow see none.
            HttpContext.Current = null;
        }

        private class Invocador : ControllerActionInvoker
        {
            /// <summary>
            /// Uses the invoker's protected helpers to run only the authorization filters of the
            /// named action and return their result, which is null when none short-circuits.
            /// </summary>
            public ActionResult Autorizar(ControllerContext contexto, string accion)
            {
                var descriptor = GetControllerDescriptor(contexto).FindAction(contexto, accion);
                return InvokeAuthorizationFilters(contexto, GetFilters(contexto, descriptor).AuthorizationFilters, descriptor).Result;
            }
        }

        private static ActionResult Autorizar(string usuario, string rol)
        {
            // Mono's System.Web takes over ConfigurationManager when the first request is built; the test's App.config stays in use.
            object configuracion = _sistemaConfiguracion.GetValue(null);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/ControladorPrueba/Accion", ""), new HttpResponse(new StringWriter()));
            _sistemaConfiguracion.SetValue(null, configuracion);
            // The role goes straight into the principal with Bearer as authentication type, so the
            // attribute sees both the role and a user name to look up.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(usuario, "Bearer"), new[] { rol });
            var contexto = new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), new ControladorPrueba());
            return new Invocador().Autorizar(contexto, "Accion");
        }

        [Fact]
        public void SessionAuthorize_RevisaElUsuarioEnLaBaseAntesDelRol()
        {
            // A random suffix keeps user names unique across runs; bloqueado and reseteado extend
            // the same name.
            string bueno = "m" + Guid.NewGuid().ToString("N").Substring(0, 8), bloqueado = bueno + "b", reseteado = bueno + "r";
            using (var servicio = ServicioAuthenticacion.Crear())
            {
                Assert.True(servicio.UserManagment.CreateAsync(new User { UserName = bueno, RolesUser = new List<Role>() }, "Clave#123").Result.Succeeded);
                // LockoutEnabled and iResetToken set to 1 give the blocked and the reset accounts.
                Assert.True(servicio.UserManagment.CreateAsync(new User { UserName = bloqueado, LockoutEnabled = 1, RolesUser = new List<Role>() }, "Clave#123").Result.Succeeded);
                Assert.True(servicio.UserManagment.CreateAsync(new User { UserName = reseteado, iResetToken = 1, RolesUser = new List<Role>() }, "Clave#123").Result.Succeeded);
            }

            Assert.Null(Autorizar(bueno, "rol-mvc"));
            // A good user without the role is refused, with no status description.
            var sinRol = Assert.IsType<HttpUnauthorizedResult>(Autorizar(bueno, "rol-otro"));
            Assert.Null(sinRol.StatusDescription);
            Assert.IsType<HttpUnauthorizedResult>(Autorizar(bloqueado, "rol-mvc"));
            // The reset user holds the right role yet is refused with Token no es valido, so the
            // stored user state is checked as well as the role.
            Assert.Equal("Token no es valido", Assert.IsType<HttpUnauthorizedResult>(Autorizar(reseteado, "rol-mvc")).StatusDescription);
        }
    }
}
