// Stand-in for Microsoft.Owin.Security.OAuth and Microsoft.Owin.Cors (Katana is not served
// here): the OAuth 2 authorization server (token and authorize endpoints calling the provider's
// hooks), bearer authentication, and CORS for any origin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.DataProtection;
using Microsoft.Owin.Security.Infrastructure;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json;

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthAuthorizationServerOptions : AuthenticationOptions
    {
        public OAuthAuthorizationServerOptions() : base("Bearer")
        {
            AuthorizationCodeExpireTimeSpan = TimeSpan.FromMinutes(5);
            AccessTokenExpireTimeSpan = TimeSpan.FromMinutes(20);
            Provider = new OAuthAuthorizationServerProvider();
        }

        public PathString AuthorizeEndpointPath { get; set; }
        public PathString TokenEndpointPath { get; set; }
        public bool AllowInsecureHttp { get; set; }
        public TimeSpan AuthorizationCodeExpireTimeSpan { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; }
        public OAuthAuthorizationServerProvider Provider { get; set; }
        public AuthenticationTokenProvider AuthorizationCodeProvider { get; set; }
        public AuthenticationTokenProvider AccessTokenProvider { get; set; }
        public AuthenticationTokenProvider RefreshTokenProvider { get; set; }
        public TicketDataFormat AuthorizationCodeFormat { get; set; }
        public TicketDataFormat AccessTokenFormat { get; set; }
        public TicketDataFormat RefreshTokenFormat { get; set; }
    }

    public class OAuthBearerAuthenticationOptions : AuthenticationOptions
    {
        public OAuthBearerAuthenticationOptions() : base("Bearer")
        {
        }

        public TicketDataFormat AccessTokenFormat { get; set; }
    }

    /// <summary>
    /// Hooks can only be changed here by overriding, with OnGrantAuthorizationCode the one delegate
    /// property; Katana's provider has an On… delegate for every hook.
    /// </summary>
    public class OAuthAuthorizationServerProvider
    {
        public OAuthAuthorizationServerProvider()
        {
            // This stub's default grant for a code does nothing, so a code fails with
            // invalid_grant unless the app validates it; Katana's default validates any ticket
            // that has an identity.
            OnGrantAuthorizationCode = context => Task.FromResult(0);
        }

        public Func<OAuthGrantAuthorizationCodeContext, Task> OnGrantAuthorizationCode { get; set; }

        public virtual Task MatchEndpoint(OAuthMatchEndpointContext context) { return Task.FromResult(0); }
        public virtual Task ValidateClientRedirectUri(OAuthValidateClientRedirectUriContext context) { return Task.FromResult(0); }
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context) { return Task.FromResult(0); }
        public virtual Task ValidateAuthorizeRequest(OAuthValidateAuthorizeRequestContext context) { context.Validated(); return Task.FromResult(0); }
        public virtual Task ValidateTokenRequest(OAuthValidateTokenRequestContext context) { context.Validated(); return Task.FromResult(0); }
        public virtual Task GrantAuthorizationCode(OAuthGrantAuthorizationCodeContext context) { return OnGrantAuthorizationCode(context); }
        public virtual Task GrantRefreshToken(OAuthGrantRefreshTokenContext context) { context.Validated(); return Task.FromResult(0); }
        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context) { return Task.FromResult(0); }
        public virtual Task AuthorizeEndpoint(OAuthAuthorizeEndpointContext context) { return Task.FromResult(0); }
        public virtual Task AuthorizationEndpointResponse(OAuthAuthorizationEndpointResponseContext context) { return Task.FromResult(0); }
        public virtual Task TokenEndpoint(OAuthTokenEndpointContext context) { return Task.FromResult(0); }
        public virtual Task TokenEndpointResponse(OAuthTokenEndpointResponseContext context) { return Task.FromResult(0); }
    }

    /// <summary>The two endpoints of the authorization server.</summary>
    internal class AuthorizationServer
    {
        private readonly OAuthAuthorizationServerOptions _options;

        public AuthorizationServer(OAuthAuthorizationServerOptions options)
        {
            _options = options;
        }

        public async Task Invoke(IOwinContext context, Func<Task> next)
        {
            var match = new OAuthMatchEndpointContext(context, _options);
            if (context.Request.Path.Equals(_options.TokenEndpointPath))
                match.MatchesTokenEndpoint();
            else if (context.Request.Path.Equals(_options.AuthorizeEndpointPath))
                match.MatchesAuthorizeEndpoint();
            await _options.Provider.MatchEndpoint(match);

            bool seguro = _options.AllowInsecureHttp || string.Equals(context.Request.Scheme, "https", StringComparison.OrdinalIgnoreCase);
            if (seguro && match.IsTokenEndpoint && string.Equals(context.Request.Method, "POST", StringComparison.OrdinalIgnoreCase))
                await TokenEndpoint(context);
            else if (seguro && match.IsAuthorizeEndpoint)
            {
                if (!await AuthorizeEndpoint(context))
                    await next();
            }
            else
                await next();
        }

        private static void Completar(IOwinContext context)
        {
            if (context is OwinContext owin)
                owin.RequestCompleted = true;
        }

        private async Task TokenEndpoint(IOwinContext context)
        {
            Completar(context);
            var parametros = await context.Request.ReadFormAsync();
            var request = new TokenEndpointRequest(parametros);
            var provider = _options.Provider;

            var cliente = new OAuthValidateClientAuthenticationContext(context, _options, parametros);
            await provider.ValidateClientAuthentication(cliente);
            if (!cliente.IsValidated)
            {
                await Error(context, cliente.HasError ? cliente.Error : "invalid_client", cliente.ErrorDescription);
                return;
            }

            DateTimeOffset ahora = DateTimeOffset.UtcNow;
            AuthenticationTicket recibido = null;
            if (request.GrantType == "authorization_code" || request.GrantType == "refresh_token")
            {
                bool esCodigo = request.GrantType == "authorization_code";
                var recibir = new AuthenticationTokenReceiveContext(context, esCodigo ? _options.AuthorizationCodeFormat : _options.RefreshTokenFormat, esCodigo ? parametros["code"] : parametros["refresh_token"]);
                var proveedorToken = esCodigo ? _options.AuthorizationCodeProvider : _options.RefreshTokenProvider;
                if (proveedorToken != null && recibir.Token != null)
                    await proveedorToken.ReceiveAsync(recibir);
                else if (recibir.Token != null)
                    recibir.DeserializeTicket(recibir.Token);
                // The received code or refresh token is used without comparing its client_id or
                // redirect_uri with this request's; Katana stores both when it issues a code and
                // answers invalid_grant on a mismatch.
                recibido = recibir.Ticket;
                if (recibido != null && recibido.Properties.ExpiresUtc.HasValue && recibido.Properties.ExpiresUtc < ahora)
                    recibido = null;
            }

            var validar = new OAuthValidateTokenRequestContext(context, _options, request, cliente);
            await provider.ValidateTokenRequest(validar);
            if (!validar.IsValidated)
            {
                await Error(context, validar.HasError ? validar.Error : "invalid_request", validar.ErrorDescription);
                return;
            }

            BaseValidatingTicketContext concesion;
            switch (request.GrantType)
            {
                case "password":
                    concesion = new OAuthGrantResourceOwnerCredentialsContext(context, _options, cliente.ClientId, parametros["username"], parametros["password"]);
                    await provider.GrantResourceOwnerCredentials((OAuthGrantResourceOwnerCredentialsContext)concesion);
                    break;
                case "authorization_code":
                    if (recibido == null) { await Error(context, "invalid_grant", null); return; }
                    concesion = new OAuthGrantAuthorizationCodeContext(context, _options, recibido);
                    await provider.GrantAuthorizationCode((OAuthGrantAuthorizationCodeContext)concesion);
                    break;
                case "refresh_token":
                    if (recibido == null) { await Error(context, "invalid_grant", null); return; }
                    concesion = new OAuthGrantRefreshTokenContext(context, _options, recibido, cliente.ClientId);
                    await provider.GrantRefreshToken((OAuthGrantRefreshTokenContext)concesion);
                    break;
                // client_credentials and custom grant types end here as unsupported_grant_type;
                // Katana hands them to GrantClientCredentials and GrantCustomExtension.
                default:
                    await Error(context, "unsupported_grant_type", null);
                    return;
            }
            if (!concesion.IsValidated || concesion.Ticket == null)
            {
                await Error(context, concesion.HasError ? concesion.Error : "invalid_grant", concesion.ErrorDescription);
                return;
            }

            var ticket = new AuthenticationTicket(concesion.Ticket.Identity, concesion.Ticket.Properties.Copiar());
            ticket.Properties.IssuedUtc = ahora;
            ticket.Properties.ExpiresUtc = ahora.Add(_options.AccessTokenExpireTimeSpan);
            await provider.TokenEndpoint(new OAuthTokenEndpointContext(context, _options, ticket, request));

            var crearAcceso = new AuthenticationTokenCreateContext(context, _options.AccessTokenFormat, ticket);
            if (_options.AccessTokenProvider != null)
                await _options.AccessTokenProvider.CreateAsync(crearAcceso);
            string accessToken = crearAcceso.Token ?? crearAcceso.SerializeTicket();

            var respuesta = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                { "access_token", accessToken },
                { "token_type", "bearer" },
            };
            if (ticket.Properties.ExpiresUtc.HasValue)
                respuesta["expires_in"] = (long)(ticket.Properties.ExpiresUtc.Value - ahora).TotalSeconds;

            if (_options.RefreshTokenProvider != null && ticket.Properties.AllowRefresh == true)
            {
                var crearRefresh = new AuthenticationTokenCreateContext(context, _options.RefreshTokenFormat, new AuthenticationTicket(ticket.Identity, ticket.Properties.Copiar()));
                await _options.RefreshTokenProvider.CreateAsync(crearRefresh);
                if (!string.IsNullOrEmpty(crearRefresh.Token))
                    respuesta["refresh_token"] = crearRefresh.Token;
            }

            var adicionales = new Dictionary<string, object>(StringComparer.Ordinal);
            await provider.TokenEndpointResponse(new OAuthTokenEndpointResponseContext(context, _options, ticket, request, accessToken, adicionales));
            foreach (var par in adicionales)
                respuesta[par.Key] = par.Value;

            await Json(context, 200, respuesta);
        }

        /// <summary>True when the request was answered here; false lets it go on down the pipeline.</summary>
        private async Task<bool> AuthorizeEndpoint(IOwinContext context)
        {
            var request = new AuthorizeEndpointRequest(context.Request.Query);
            var provider = _options.Provider;

            var redireccion = new OAuthValidateClientRedirectUriContext(context, _options, request.ClientId, request.RedirectUri);
            await provider.ValidateClientRedirectUri(redireccion);
            if (!redireccion.IsValidated)
            {
                Completar(context);
                await Error(context, redireccion.HasError ? redireccion.Error : "invalid_request", redireccion.ErrorDescription);
                return true;
            }

            // Only the code flow is served here; response_type=token, which Katana answers with
            // the implicit grant, is refused as unsupported_response_type.
            if (request.ResponseType != "code")
            {
                Completar(context);
                Redirigir(context, request.RedirectUri, new Dictionary<string, object> { { "error", "unsupported_response_type" }, { "state", request.State } });
                return true;
            }

            var validar = new OAuthValidateAuthorizeRequestContext(context, _options, request);
            await provider.ValidateAuthorizeRequest(validar);
            if (!validar.IsValidated)
            {
                Completar(context);
                Redirigir(context, request.RedirectUri, new Dictionary<string, object> { { "error", validar.HasError ? validar.Error : "invalid_request" }, { "error_description", validar.ErrorDescription }, { "state", request.State } });
                return true;
            }

            await provider.AuthorizeEndpoint(new OAuthAuthorizeEndpointContext(context, _options, request));
            AuthenticationTicket concedido = (context.Authentication as AuthenticationManager)?.SignInGrant;
            if (concedido == null || concedido.Identity == null)
                return false;

            Completar(context);
            DateTimeOffset ahora = DateTimeOffset.UtcNow;
            var ticket = new AuthenticationTicket(concedido.Identity, concedido.Properties.Copiar());
            ticket.Properties.IssuedUtc = ahora;
            ticket.Properties.ExpiresUtc = ahora.Add(_options.AuthorizationCodeExpireTimeSpan);

            var crear = new AuthenticationTokenCreateContext(context, _options.AuthorizationCodeFormat, ticket);
            if (_options.AuthorizationCodeProvider != null)
                await _options.AuthorizationCodeProvider.CreateAsync(crear);
            string codigo = crear.Token ?? crear.SerializeTicket();

            var respuesta = new OAuthAuthorizationEndpointResponseContext(context, _options, ticket, request, codigo);
            await provider.AuthorizationEndpointResponse(respuesta);

            var parametros = new Dictionary<string, object>(StringComparer.Ordinal) { { "code", codigo } };
            foreach (var par in respuesta.AdditionalResponseParameters)
                parametros[par.Key] = par.Value;
            if (!parametros.ContainsKey("state") && !string.IsNullOrEmpty(request.State))
                parametros["state"] = request.State;
            Redirigir(context, request.RedirectUri, parametros);
            return true;
        }

        private static void Redirigir(IOwinContext context, string uri, IDictionary<string, object> parametros)
        {
            var partes = parametros.Where(p => p.Value != null).Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(Convert.ToString(p.Value)));
            context.Response.Redirect(uri + (uri.Contains("?") ? "&" : "?") + string.Join("&", partes));
        }

        private static Task Error(IOwinContext context, string error, string descripcion)
        {
            var cuerpo = new Dictionary<string, object> { { "error", error } };
            if (descripcion != null)
                cuerpo["error_description"] = descripcion;
            return Json(context, 400, cuerpo);
        }

        private static Task Json(IOwinContext context, int estado, object cuerpo)
        {
            context.Response.StatusCode = estado;
            context.Response.ContentType = "application/json;charset=UTF-8";
            context.Response.Headers["Cache-Control"] = "no-cache";
            return context.Response.WriteAsync(JsonConvert.SerializeObject(cuerpo));
        }
    }
}

namespace Microsoft.Owin.Cors
{
    /// <summary>
    /// Carries no policy in this stub, unlike Katana's CorsOptions, which holds the CORS policy to
    /// apply.
    /// </summary>
    public class CorsOptions
    {
        public static readonly CorsOptions AllowAll = new CorsOptions();
    }
}

namespace Owin
{
    public static class OAuthAppBuilderExtensions
    {
        private static readonly string[] _propositoAcceso = { "Microsoft.Owin.Security.OAuth", "Access_Token", "v1" };

        public static IAppBuilder UseOAuthAuthorizationServer(this IAppBuilder app, OAuthAuthorizationServerOptions options)
        {
            var proveedor = app.GetDataProtectionProvider();
            options.AccessTokenFormat = options.AccessTokenFormat ?? new TicketDataFormat(proveedor.Create(_propositoAcceso));
            options.AuthorizationCodeFormat = options.AuthorizationCodeFormat ?? new TicketDataFormat(proveedor.Create("Microsoft.Owin.Security.OAuth", "Authentication_Code", "v1"));
            options.RefreshTokenFormat = options.RefreshTokenFormat ?? new TicketDataFormat(proveedor.Create("Microsoft.Owin.Security.OAuth", "Refresh_Token", "v1"));
            var servidor = new AuthorizationServer(options);
            return app.Use(new Func<IOwinContext, Func<Task>, Task>(servidor.Invoke));
        }

        /// <summary>A valid, unexpired bearer token sets the request's user to its identity.</summary>
        public static IAppBuilder UseOAuthBearerAuthentication(this IAppBuilder app, OAuthBearerAuthenticationOptions options)
        {
            // This stub has no provider hooks for reading the token or validating the identity,
            // which Katana's options offer through OAuthBearerAuthenticationProvider.
            options.AccessTokenFormat = options.AccessTokenFormat ?? new TicketDataFormat(app.GetDataProtectionProvider().Create(_propositoAcceso));
            return app.Use(new Func<IOwinContext, Func<Task>, Task>((context, next) =>
            {
                string autorizacion = context.Request.Headers["Authorization"];
                if (autorizacion != null && autorizacion.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    AuthenticationTicket ticket = options.AccessTokenFormat.Unprotect(autorizacion.Substring(7).Trim());
                    if (ticket != null && ticket.Identity != null && (!ticket.Properties.ExpiresUtc.HasValue || ticket.Properties.ExpiresUtc > DateTimeOffset.UtcNow))
                        context.Request.User = new ClaimsPrincipal(ticket.Identity);
                }
                return next();
            }));
        }

        /// <summary>Answers preflight requests and lets any origin read the response.</summary>
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            // The options argument is ignored, so every call acts like Katana's AllowAll (any
            // origin, method and header, with credentials); Katana applies whatever policy the
            // options carry.
            return app.Use(new Func<IOwinContext, Func<Task>, Task>((context, next) =>
            {
                string origen = context.Request.Headers["Origin"];
                if (origen == null)
                    return next();

                context.Response.Headers["Access-Control-Allow-Origin"] = origen;
                context.Response.Headers["Access-Control-Allow-Credentials"] = "true";
                string metodo = context.Request.Headers["Access-Control-Request-Method"];
                if (string.Equals(context.Request.Method, "OPTIONS", StringComparison.OrdinalIgnoreCase) && metodo != null)
                {
                    context.Response.Headers["Access-Control-Allow-Methods"] = metodo;
                    string cabeceras = context.Request.Headers["Access-Control-Request-Headers"];
                    if (cabeceras != null)
                        context.Response.Headers["Access-Control-Allow-Headers"] = cabeceras;
                    context.Response.StatusCode = 200;
                    if (context is OwinContext owin)
                        owin.RequestCompleted = true;
                    return Task.FromResult(0);
                }
                return next();
            }));
        }
    }
}
