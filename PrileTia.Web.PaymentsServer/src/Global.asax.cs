/*
 * Starts the application: log4net from the configuration file first, then Web API with attribute
 * routes and the security library's settings, then the MVC default route.
 */
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;
using PrileTia.Servicios.Web.Rest.Seguridad.Configuracion;

namespace PrileTia.Web.PaymentsServer
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            log4net.Config.XmlConfigurator.Configure();

            GlobalConfiguration.Configure(config =>
            {
                config.MapHttpAttributeRoutes();
                ConfiguracionServerAuth.ConfiguraWebApi(config, ConfiguracionJsonSerializer.Settings());
            });

            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // A path such as /Home/Index/5 gives controller Home, action Index and id 5; an empty
            // path falls to Home/Index.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }
    }
}
