// Stand-in for Katana's System.Web host and Web API's OWIN bridge (not served here): an
// IHttpModule that builds the pipeline once from the app's OWIN startup class and runs it for each
// request, and HttpRequestMessage.GetOwinContext().
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Owin;
using Owin;

namespace Microsoft.Owin.Host.SystemWeb
{
    /// <summary>
    /// Registered in Web.config; the startup class is named by appSettings "owin:AppStartup"
    /// ("Namespace.Type, Assembly") and has a method Configuration(IAppBuilder).
    /// </summary>
    public class OwinHttpModule : IHttpModule
    {
        internal const string ClaveContexto = "owin.Context";
        private static readonly object _bloqueo = new object();
        private static Func<IOwinContext, Task> _pipeline;

        public void Init(HttpApplication context)
        {
            lock (_bloqueo)
            {
                if (_pipeline == null)
                    _pipeline = Construir();
            }
            var ayudante = new EventHandlerTaskAsyncHelper(AutenticarAsync);
            context.AddOnAuthenticateRequestAsync(ayudante.BeginEventHandler, ayudante.EndEventHandler);
        }

        private static Func<IOwinContext, Task> Construir()
        {
            // Only this appSetting names the startup class here; Katana's host also finds it
            // through the OwinStartup assembly attribute or a class named Startup.
            string nombre = ConfigurationManager.AppSettings["owin:AppStartup"];
            Type tipo = Type.GetType(nombre ?? string.Empty, true);
            var app = new AppBuilder();
            tipo.GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(Activator.CreateInstance(tipo), new object[] { app });
            return app.Build();
        }

        private static async Task AutenticarAsync(object sender, EventArgs e)
        {
            var aplicacion = (HttpApplication)sender;
            HttpContext http = aplicacion.Context;
            var owin = new OwinContext();
            owin.Request.Method = http.Request.HttpMethod;
            owin.Request.Scheme = http.Request.Url.Scheme;
            owin.Request.Host = http.Request.Url.Authority;
            owin.Request.Path = new PathString(http.Request.AppRelativeCurrentExecutionFilePath.Substring(1) + http.Request.PathInfo);
            owin.Request.QueryString = http.Request.Url.Query.TrimStart('?');
            foreach (string nombre in http.Request.Headers.AllKeys)
                owin.Request.Headers[nombre] = http.Request.Headers[nombre];
            owin.Request.Body = http.Request.InputStream;
            http.Items[ClaveContexto] = owin;

            await _pipeline(owin);

            if (owin.Request.User != null)
            {
                http.User = owin.Request.User;
                Thread.CurrentPrincipal = owin.Request.User;
            }
            foreach (var cabecera in owin.Response.Headers.Where(c => !c.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                http.Response.Headers[cabecera.Key] = string.Join(",", cabecera.Value);
            if (owin.RequestCompleted)
            {
                http.Response.StatusCode = owin.Response.StatusCode;
                if (owin.Response.ContentType != null)
                    http.Response.ContentType = owin.Response.ContentType;
                owin.Response.Body.Position = 0;
                owin.Response.Body.CopyTo(http.Response.OutputStream);
                aplicacion.CompleteRequest();
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace System.Net.Http
{
    public static class OwinHttpRequestMessageExtensions
    {
        private const string ClaveOwin = "MS_OwinContext";

        /// <summary>The request's OWIN context: the host module's, else one kept with the request.</summary>
        public static IOwinContext GetOwinContext(this HttpRequestMessage request)
        {
            if (request.Properties.TryGetValue(ClaveOwin, out object guardado))
                return (IOwinContext)guardado;

            HttpContextBase http = request.Properties.TryGetValue("MS_HttpContext", out object valor) ? valor as HttpContextBase : null;
            // Without a host context this falls back to a new empty OwinContext kept with the
            // request; Web API's extension returns null when the request carries no OWIN context
            // or environment.
            IOwinContext owin = (http?.Items[Microsoft.Owin.Host.SystemWeb.OwinHttpModule.ClaveContexto] ?? HttpContext.Current?.Items[Microsoft.Owin.Host.SystemWeb.OwinHttpModule.ClaveContexto]) as IOwinContext ?? new OwinContext();
            request.Properties[ClaveOwin] = owin;
            return owin;
        }
    }
}
