using Owin;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;

namespace PrileTia.Web.PaymentsServer
{
    /// <summary>
    /// OWIN start of the site (appSettings "owin:AppStartup"): the OAuth server, bearer
    /// authentication and CORS of the security library (ConfiguracionServerAuth).
    /// </summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            ConfiguracionServerAuth.ConfigureSeguridadAppOwinServer(app, new OpcionesImplServer());
        }
    }
}
