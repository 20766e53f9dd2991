/*
 * Sets up Web API formatting and logging, and builds the OWIN security pipeline either as a
 * bearer-token client only or as a full OAuth authorization server. Both entry points build the
 * static Autofac Container, which creates ServicioAuthenticacion instances. OWIN middleware runs
 * in the order it is registered, and in both paths CORS is registered after authentication.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.DataProtection;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json;
using Owin;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.Seguridad.Handlers;
using PrileTia.Servicios.Web.Rest.Seguridad.Helpers;
using PrileTia.Servicios.Web.Rest.Seguridad.Log;
using PrileTia.Servicios.Web.Rest.Seguridad.TokenProviders;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Base
{
    public class ConfiguracionServerAuth
    {
        public static IContainer Container { get; set; }

        /// <summary>
        /// Must run on the HttpConfiguration before it is used: only JSON output remains, and a
        /// request-logging handler and filter are added.
        /// </summary>
        public static void ConfiguraWebApi(System.Web.Http.HttpConfiguration config, JsonSerializerSettings settings, bool withLog = true,ILogHandlerRequest _log=null)
        {
            // Configura Quitar el formato xml a la salida
            config.Formatters.Remove(config.Formatters.XmlFormatter);
            // Configura el Formato del Serializador
            if (settings != null)
                config.Formatters.JsonFormatter.SerializerSettings = settings;

            // Both encodings are added after the formatter's existing ones, so requests or
            // responses in UTF-8 without a BOM or in Latin-1 are accepted while the earlier
            // entries keep priority.
            config.Formatters.JsonFormatter.SupportedEncodings.Add(new UTF8Encoding(false));
            config.Formatters.JsonFormatter.SupportedEncodings.Add(Encoding.GetEncoding("iso-8859-1"));

            ILogHandlerRequest log = _log;
            // A logger passed in by the caller wins; the Log4Net default is created only when
            // withLog is true and no logger was passed.
            if(withLog && log==null )       
                log=new Log4NetLogRequest();
            
            config.MessageHandlers.Add(new LogHandler(log));
            config.Filters.Add(new Handlers.LogFiltro());
        }

        /// <summary>
        /// Client mode: bearer validation first, then CORS, then the container; no token endpoints
        /// are exposed.
        /// </summary>
        public static void ConfigureSeguridadAppOwinClientServer(IAppBuilder app)
        {
            InicializaAuthClient(app);
            InicializaParametros(app);
            InicializaCanalOwin(app);
        }

        /// <summary>
        /// Server mode builds the container first, then adds bearer validation and the
        /// authorization server, with CORS last.
        /// </summary>
        public static void ConfigureSeguridadAppOwinServer(IAppBuilder app, OpcionesImplServer opciones)
        {
            InicializaCanalOwin(app);
            InicializaAuthClient(app);
            InicializaAuthServer(app, opciones);
            InicializaParametros(app);
        }
        /// <summary>
        /// Each call builds a fresh ServicioAuthenticacion with Crear(true) and lets HelperOwin
        /// apply the identity options, including the shared data protection provider.
        /// </summary>
        protected static ServicioAuthenticacion CrearServiciosAutenticacion(IdentityFactoryOptions<ServicioAuthenticacion> options, IOwinContext context)
        {
            return HelperOwin.ConfigSeguridadAspIdenty(options, ServicioAuthenticacion.Crear(true));
        }

        protected static void InicializaCanalOwin(IAppBuilder app)
        {

            // The data protection provider is read from the app once and shared by every service
            // instance the container creates.
            var idFactory = new IdentityFactoryOptions<ServicioAuthenticacion>()
            {
                DataProtectionProvider = app.GetDataProtectionProvider()
            };

            var builder = new ContainerBuilder();
            // The lambda runs on each resolve, so every resolve gets a new service; OnRelease
            // disposes it when the owning lifetime scope ends.
            builder.Register<ServicioAuthenticacion>((c) => CrearServiciosAutenticacion(idFactory, null)).AsSelf()
                .OnRelease(c => c.Dispose());
            // The static Container is replaced on each configure call, and it stays null until one
            // of the two entry points has run.
            Container = builder.Build();

        }

        protected static void InicializaParametros(IAppBuilder app)
        {
            // Every origin, header and method is allowed.
            app.UseCors(CorsOptions.AllowAll);
        }

        protected static void InicializaAuthClient(IAppBuilder app)
        {
            // Configura OWIN para autenticar a los usuario con OAuth
            var opcionesBearer = new OAuthBearerAuthenticationOptions();
            // Default options, so bearer tokens are unprotected with the app's default data
            // protection, the same one used by the authorization server set up in the same
            // pipeline.
            app.UseOAuthBearerAuthentication(opcionesBearer);

        }

        protected static void InicializaAuthServer(IAppBuilder app, OpcionesImplServer opciones)
        {
            var provider = new AuthorizationServerProvider(opciones);
            // A code is accepted only if its ticket has an authenticated identity; otherwise the
            // context is left unvalidated and the grant is refused.
            provider.OnGrantAuthorizationCode = (ctx) =>
            {
                // If the authorization code is valid, continue with the flow
                if (ctx.Ticket != null && ctx.Ticket.Identity != null && ctx.Ticket.Identity.IsAuthenticated)
                {
                    ctx.Validated();
                }
                return Task.FromResult(0);
            };

            // Access tokens last 10 minutes and authorization codes 1 minute. AllowInsecureHttp is
            // true only when the setting equals "true" in any casing; a missing setting gives
            // false.
            var option = new OAuthAuthorizationServerOptions()
            {
                AuthenticationMode = AuthenticationMode.Active,
                AuthorizeEndpointPath = new PathString("/api/Account/Auth"),
                // Solo sin TLS (pruebas, un host local): appSettings owin:AllowInsecureHttp = true
                AllowInsecureHttp = "true".Equals(System.Configuration.ConfigurationManager.AppSettings["owin:AllowInsecureHttp"], StringComparison.OrdinalIgnoreCase),
                TokenEndpointPath = new PathString("/api/Account/Token"),
                AccessTokenExpireTimeSpan = TimeSpan.FromMinutes(10),
                Provider = provider,
                RefreshTokenProvider = new RefreshTokenProvider(),
                AuthorizationCodeProvider=new AuthorizationCodeProvider(),
                AccessTokenProvider=new AccessTokenProvider(),
                AuthorizationCodeExpireTimeSpan = TimeSpan.FromMinutes(1)

            };

            app.UseOAuthAuthorizationServer(option);
        }

    }

    /// <summary>
    /// A fixed set of OAuth error codes; the private constructor means the three static instances
    /// below are the only values.
    /// </summary>
    class OAuthImplicitFlowError
    {
        private readonly string _invariantName;
        private OAuthImplicitFlowError(string invariantName)
        {
            this._invariantName = invariantName;
        }

        public string InvariantName
        {
            get
            {
                return this._invariantName;
            }
        }
        public static readonly OAuthImplicitFlowError Scope = new OAuthImplicitFlowError("invalid_scope");
        public static readonly OAuthImplicitFlowError ServerError = new OAuthImplicitFlowError("server_error");
        public static readonly OAuthImplicitFlowError AccessDenied = new OAuthImplicitFlowError("access_denied");
    }

    /// <summary>
    /// Settings passed to AuthorizationServerProvider when the authorization server is set up.
    /// </summary>
    public class OpcionesImplServer
    {
        public bool AgregarLocalTime { get; set; }
        public bool forzarRefresToken { get; set; }
    }

}
