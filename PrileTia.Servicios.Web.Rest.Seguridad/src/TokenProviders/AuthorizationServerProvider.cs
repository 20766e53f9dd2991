/*
 * Acts as the OWIN OAuth server provider for the password, authorization_code and refresh_token
 * grants, plus the authorize endpoint of the code flow. The validation steps store the client
 * (AppClient), the state code, the grant type and the user in the OWIN context under string keys,
 * and later steps in the same request read them back. This means ValidateClientAuthentication or
 * ValidateAuthorizeRequest must run before the grant, endpoint and response methods that rely on
 * those keys. ServicioAuthenticacion is resolved from the static Autofac container on each call.
 * Both the token and authorize responses set Access-Control-Allow-Origin to the client's
 * AllowedOrigin, or "*" when it is blank.
 */
namespace PrileTia.Servicios.Web.Rest.Seguridad.TokenProviders
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http.Headers;
    using System.Collections.Generic;

    using System.Security.Claims;
    using System.Threading.Tasks;

    using Microsoft.Owin;
    using Microsoft.Owin.Security.OAuth;
    using Microsoft.AspNet.Identity;
    using Microsoft.Owin.Security;

    using Autofac;

    using Base;
    using AuthServer;
    using AuthServer.DTOs;
    using Validadores;

    using PrileTia.Utilidades.Generales.Entidades;
    /// <summary>
    /// Proveedor que negocia un Token cuando el asegurado solicita la afiliación vía el portal web para su vehículo (Web / Móvil)
    /// </summary>
    public class AuthorizationServerProvider : OAuthAuthorizationServerProvider
    {
        /// <summary>
        /// Options given at construction; forzarRefresToken is read when granting password tokens
        /// and AgregarLocalTime when writing the token response.
        /// </summary>
        private OpcionesImplServer _opciones;
        private ServicioAuthenticacion _servicioAuth;

        /// <summary>
        /// The options are stored without a null check, so a null value only shows up when one of
        /// those two flags is read.
        /// </summary>
        public AuthorizationServerProvider(OpcionesImplServer opciones)
        {
            _opciones = opciones;
        }


        /// <summary>
        /// Proceso que realiza la validacion del cliente y el secreto del cliente
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            // Each step appends a timestamped line, using the local clock and a day-first format,
            // to ctrlTkMsg.
            var ctrlTkMsg = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Iniciando Metodo 'ValidateClientAuthentication'" + '\n';

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Iniciando Validación" + '\n';
            string clientId = string.Empty;
            string clientSecret = string.Empty;
            // grant_type comes from the raw request parameters. If it is missing or unknown, no
            // branch below matches and appClient stays null for the validator to judge.
            string grantType = context.Parameters["grant_type"];
            // Credentials in the Basic Authorization header take priority; the form fields
            // client_id and client_secret are tried only when the header yields none.
            if (!context.TryGetBasicCredentials(out clientId, out clientSecret))
            {
                context.TryGetFormCredentials(out clientId, out clientSecret);
            }

            string username = context.Parameters["UserName"] ?? string.Empty;
            string passcode = context.Parameters["Password"] ?? string.Empty;

            // All three supported grants need a client id, and the request stops with
            // invalid_clientId before any service is resolved.
            if (grantType == "password" || grantType == "refresh_token" || grantType == "authorization_code")
            { 
                if (context.ClientId == null)
                {
                    context.SetError("invalid_clientId", "Debe enviar ClientId");
                    return;
                }
            }
            // Only password and authorization_code require a secret; a refresh_token request may
            // omit it.
            if (grantType == "password" || grantType == "authorization_code")
            {
                if (string.IsNullOrEmpty(clientSecret))
                {
                    context.SetError("invalid_clientSecret", "Debe enviar clientSecret");
                    return;
                }
            }
            
            

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Validaciones Iniciales Terminadas Obteniendo Servicio de Autenticacion" + '\n';
            // The container must already be built before the first token request reaches this
            // line.
            var serviceAuth = Base.ConfiguracionServerAuth.Container.Resolve<ServicioAuthenticacion>();
            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Servicio de Autenticacion Obtenido" + '\n';
            AppClient appClient = null;
            // The client lookup differs by grant: password passes id, secret and username;
            // authorization_code passes id and secret; refresh_token passes the id only.
            if (grantType == "password")
            {
                // An empty username or an empty password both produce the same invalid_username
                // error and message.
                if (String.IsNullOrEmpty(username))
                {
                    context.SetError("invalid_username", "Debe enviar usuario y password");
                    return;
                }
                if (string.IsNullOrEmpty(passcode))
                {
                    context.SetError("invalid_username", "Debe enviar usuario y password");
                    return;
                }

                appClient = serviceAuth.FindAppClient(context.ClientId, clientSecret, username);
            }
            else if (grantType == "authorization_code")
            {
                appClient = serviceAuth.FindAppClient(clientId, clientSecret);
            }
            else if (grantType == "refresh_token")
            {
                appClient = serviceAuth.FindAppClient(clientId);
            }

            // The validator receives the grant, the client id, the looked-up client (possibly
            // null), and redirect_uri and state, each as an empty string when absent. Its rules
            // decide whether the client is accepted.
            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Validando IdCliente" + '\n';
            /* Validamos que el id del cliente exista */
            var valResult = new ValidarIdClientRequest(grantType,clientId, appClient, context.Parameters["redirect_uri"] ?? string.Empty, context.Parameters["state"] ?? string.Empty).Validar();

            // On failure the validator's code and message become the OAuth error returned to the
            // caller.
            if (!valResult.procesadoExitoso)
            {
                context.SetError(valResult.codError, valResult.mensaje);
                return;
            }
            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; IdCliente Validado" + '\n';

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Iniciando Seteo de Contexto" + '\n';
            // These keys are read later in the same request: state_code and appClient by
            // GrantResourceOwnerCredentials, appClient by TokenEndpointResponse, and all of them
            // plus userName by ValidateTokenRequest. The key strings must match exactly.
            context.OwinContext.Set<string>("state_code", context.Parameters["state"] ?? string.Empty);
            context.OwinContext.Set<AppClient>("appClient", appClient);
            context.OwinContext.Set<string>("grantType", grantType);

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Seteo de Contexto Terminado" + '\n';
            // userName is stored only when non-blank, so refresh and code requests without a
            // UserName parameter leave the key unset.
            if (!String.IsNullOrWhiteSpace(username))
                context.OwinContext.Set<string>("userName", username);

            // Marks the client as authenticated so the pipeline continues to token request
            // validation and the grant handler.
            context.Validated();
            return;
        }

        public async override Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {

            // This is the state stored by ValidateClientAuthentication; it is an empty string when
            // the request had no state parameter.
            var state = context.OwinContext.Get<string>("state_code");

            var _servicioAuth = Base.ConfiguracionServerAuth.Container.Resolve<ServicioAuthenticacion>();

            // Checks the resource owner's name and password; a null result rejects the grant with
            // invalid_grant.
            var user = _servicioAuth.FindUser(context.UserName, context.Password);
            if (user == null)
            {
                context.SetError("invalid_grant", "Usuario no es valido");
                return;
            }

            // The full user object is kept under userNameObject for later steps of this request.
            context.OwinContext.Set<AuthServer.DTOs.User>("userNameObject", user);

            // The client is dereferenced below, so this relies on ValidateClientAuthentication
            // having stored the client found for the password grant.
            var appClient = context.OwinContext.Get<AppClient>("appClient");
            /* Obtenemos el Token de acceso */
            ClaimsIdentity identity = new ClaimsIdentity(context.Options.AuthenticationType);

            // The label and the sid, primarysid and hash claims all carry the user id, while the
            // name claim carries the user name.
            identity.Label = user.Id;
            /* Hay que agregar los siguientes claim para que la cookie generada por el motón de Identity sea funcional */
            identity.AddClaim(
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid", user.Id)
            );
            identity.AddClaim(
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/primarysid", user.Id)
            );
            identity.AddClaim(
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/hash", user.Id)
            );
            identity.AddClaim(
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", user.UserName)
            );
            // Esto con el fin de que el token quede anclado al usuario específico de la app,
            // si la aplicación cambia la password el token no funcionaría, por esta razón se acostumbra
            // colocar el claim del email para que el claim se manipule directamente.
            // Algunos a opta por colocar la password , esto también aplica en debido
            // uso. Quede de parte del desarrollador utilizarlo de manera oportuna
            // Dado que debido al algoritmo de Hash utilizado el hash se tomaria por analogía
            // a la password colocada.
            identity.AddClaim(
                new Claim("_claim_user_name_pas", user.UserName)
            );
            // ValidateTokenRequest compares this client id claim with the requesting client on
            // later code and refresh requests.
            identity.AddClaim(
                new Claim("_claim_clientId_", appClient.Id)
            );
            // The state claim is added only for clients that require a status code;
            // ValidateTokenRequest checks it against the stored state.
            if (appClient.RequireStatusCode)
                identity.AddClaim(
                    new Claim("_claim_state_code_", state)
                );
            // Each role becomes its own standard role claim, so role checks on the bearer token
            // see each one.
            foreach (var r in user.Roles)
            {
                identity.AddClaim(
                    new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", r)
                );
            }
            // These properties travel with the ticket, and TokenEndpointResponse copies every
            // entry into the JSON response, so client_id and userName appear there. as:client_id
            // is empty when no client id was set.
            AuthenticationProperties props = new AuthenticationProperties(
                new Dictionary<String, String>
                {
                    {"as:client_id", context.ClientId == null ? string.Empty : context.ClientId },
                    {"userName", user.UserName }
                }
            );

            // Refresh is allowed when the options force it, otherwise when the client's
            // AllowRefreshToken flag is set; if neither applies, AllowRefresh is left unset.
            AuthenticationTicket ticket = new AuthenticationTicket(identity, props);

            /* Si el proveedor es forzado para siempre creará un refresh token o si el flag de crear refresh toke está activo */
            if (_opciones.forzarRefresToken)
                ticket.Properties.AllowRefresh = true;
            else if (appClient.AllowRefreshToken)
                ticket.Properties.AllowRefresh = true;

            context.Validated(ticket);
            return;
        }
        public async override Task GrantRefreshToken(OAuthGrantRefreshTokenContext context)
        {
            // The incoming identity is copied and the original properties are reused, so claims
            // and as:client_id carry over unchanged to the new access token.
            var newIdentity = new ClaimsIdentity(context.Ticket.Identity);

            AuthenticationTicket newTicket = new AuthenticationTicket(
                newIdentity,
                context.Ticket.Properties
            );

            context.Validated(newTicket);

            return;
        }

        /// <summary>
        /// Endpoint matching is left entirely to the base provider.
        /// </summary>
        public async override Task MatchEndpoint(OAuthMatchEndpointContext context)
        {
            await base.MatchEndpoint(context);
            return;
        }

        /// <summary>
        /// Recupera las credenciales del header.
        /// </summary>
        /// <param name="contexto">Contexto petición</param>
        /// <param name="mensajeError">Error generado al recuperar el header</param>
        /// <returns>Credenciales del usuario en el header</returns>
        public static NetworkCredential RecuperaUsuarioPassword(IOwinRequest contexto, out string mensajeError)
        {
            // mensajeError is filled only when the header cannot be parsed or the Base64 is
            // malformed; every other null return leaves it empty.
            mensajeError = string.Empty;
            string autenticacion = contexto.Headers["authorization"];
            if (autenticacion != null)
            {
                /* La autenticación se realiza de acuerdo a RFC 2616 (Autenticación Basica) */
                AuthenticationHeaderValue headAutent;
                // A header that does not parse as "scheme parameter" returns null with an error
                // message.
                if (!AuthenticationHeaderValue.TryParse(autenticacion, out headAutent))
                {
                    mensajeError = "El header de autorizacion no es valido";
                    return null;
                }
                // The scheme is compared case-insensitively. Any other scheme, or Basic without a
                // parameter, falls through to the final null.
                if (headAutent.Scheme.Equals("basic", StringComparison.OrdinalIgnoreCase))
                {
                    if (headAutent.Parameter != null)
                    {
                        /* La información va en base 64 en el parámetro, primero decodificamos de Base64 */
                        var codificador = System.Text.Encoding.GetEncoding("iso-8859-1");
                        string infoRaw;
                        try
                        {
                            infoRaw = codificador.GetString(Convert.FromBase64String(headAutent.Parameter));
                        }
                        catch (FormatException ex)
                        {
                            mensajeError = ex.Message;
                            return null;
                        }
                        /* La estructura es del tipo: SOATIntermediario:XXXXXXXX */
                        int sepPos = infoRaw.IndexOf(':');
                        // The split happens at the first colon only, so the password may contain
                        // colons: "ana:p:1" gives user "ana" and password "p:1". Text without a
                        // colon returns null.
                        if (sepPos < 0)
                            return null;
                        return new NetworkCredential(infoRaw.Substring(0, sepPos), infoRaw.Substring(sepPos + 1));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Verifica que el <see cref="AppClient"/> esté habilitade para el flujo de código
        /// </summary>
        /// <param name="context">Contexto OAuth</param>
        /// <returns><see cref="Task"/></returns>
        /// <seealso cref="OAuthAuthorizationServerProvider"/>
        public async override Task ValidateAuthorizeRequest(OAuthValidateAuthorizeRequestContext context)
        {

            var ctrlTkMsg = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Iniciando Metodo 'ValidateAuthorizeRequest'" + '\n';

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Iniciando Validación" + '\n';
            string userId = string.Empty;
            // The password is required unless the request was already authenticated as the same
            // user.
            bool requierePassword = true;
            /* Solo una petición autenticada antes (bearer) por el mismo usuario omite la clave */
            var previo = context.Request.User;
            // The password is skipped only when the query has userId, the request principal is
            // authenticated, and its name equals that userId exactly; credentials are then built
            // with an empty password.
            if (context.Request.Query.ToList().Any(c => c.Key == "userId") && previo != null && previo.Identity.IsAuthenticated
                && previo.Identity.Name == context.Request.Query["userId"])
            {
                userId = context.Request.Query["userId"];
                requierePassword = false;
            }

            /* Primero obtenemos el ID del usuario que nos está enviando la solicitud */
            if (requierePassword && context.Request.Headers["Authorization"] == null)
            {
                // Without a prior authenticated user, a missing Authorization header ends
                // validation here.
                context.SetError("Se requiere autenticacion basica");
                return;
            }
            NetworkCredential credeciales;
            /* Obtenemos la información enviada en el header de autorización */
            if (requierePassword)
            {
                string mensajeError = string.Empty;
                // Any decoding message is discarded; every credential failure returns the same
                // generic error text.
                credeciales = RecuperaUsuarioPassword(context.Request, out mensajeError);
                /* Si no existen las credenciales entonces retornamos el error */
                if (credeciales == null)
                {
                    context.SetError("Se requiere autenticacion basica");
                    return;
                }
            }
            else
            {
                credeciales = new NetworkCredential(userId, string.Empty);
            }
            

            // The client_id of the authorize request is required before any lookup.
            if (String.IsNullOrWhiteSpace(context.AuthorizeRequest.ClientId))
            {
                context.SetError("Se requiere el client_id");
                return;
            }

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Obteniendo ServicioAutenticacion" + '\n';
            var serviceAuth = Base.ConfiguracionServerAuth.Container.Resolve<ServicioAuthenticacion>();

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; ServicioAutenticacion Obtenido" + '\n';

            /* Verificamos la existencia del usuario en el host de autenticación */
            User usuario = serviceAuth.FindUser(credeciales.UserName);

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Usuario Recuperado" + '\n';

            // The user is found by name only; the password is checked separately below.
            if (usuario == null)
            {
                context.SetError("usuario no es valido");
                return;
            }
            /* Si la petición fue autenticada previamente entonces no es necesario validar */
            if (requierePassword)
            {
                // ValidaUsr runs only on the password path; a previously authenticated user skips
                // it.
                if (!serviceAuth.ValidaUsr(usuario, credeciales))
                {
                    context.SetError("usuario no es valido");
                    return;
                }
            }


            /* Ahora obtenemos el cliente y si este está o no habilitado */
            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Recuperando AppClient" + '\n';
            // The client is then rejected if it is missing, inactive, or not enabled for the code
            // flow.
            var appClient = await serviceAuth.ClientManagment.FindByIdAsync(context.AuthorizeRequest.ClientId);
            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; AppClient Recuperado" + '\n';

            /* Evaluamos si el cliente es valido */
            if (appClient == null || appClient.Active == false || appClient.AllowFlowCode == false)
            {
                context.SetError("invalid_client_id, client_id no es valido");
                return;
            }

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Validando URL" + '\n';
            /* URL de retorno del Application */
            var estadoVal = ServicioAuthenticacion.ValidaUrl(appClient, context.AuthorizeRequest.RedirectUri);
            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; URL Validada" + '\n';
            // ValidaUrl checks the redirect URI against this client, and its message becomes the
            // error on failure.
            if (!estadoVal.procesadoExitoso)
            {
                context.SetError(estadoVal.mensaje);
                return;
            }


            // Clients that require a status code must send a non-empty state in the authorize
            // request.
            if (appClient.RequireStatusCode && string.IsNullOrEmpty(context.AuthorizeRequest.State))
            {
                context.SetError("se requiere el codigo de estado");
                return;
            }
            /* Seteamos el usuario, el cliente y el código de estado en el contexto */

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Fijando Contexto" + '\n';
            // AuthorizeEndpoint reads the user and client from these keys, and
            // AuthorizationEndpointResponse reads the client.
            context.OwinContext.Set<AuthServer.DTOs.User>("_user_ws_soat", usuario);
            context.OwinContext.Set<AppClient>("appClient", appClient);
            context.OwinContext.Set<string>("state_code", context.AuthorizeRequest.State);

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Contexto fijado, Validando Contexto" + '\n';
            /* Validamos la instancia del request */
            context.Validated();

            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; Contexto Validado" + '\n';


            ctrlTkMsg += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "; ValidateAuthorizeRequest Terminado" + '\n';
            return;
        }

        /// <summary>
        /// Proceso al cual se invoca cuando el ente ha validado el acceso del cliente y del usuario Resource Owner
        /// </summary>
        /// <param name="context">Contexto OAuth</param>
        /// <returns><see cref="Task"/></returns>
        public async override Task AuthorizeEndpoint(OAuthAuthorizeEndpointContext context)
        {

            var _servicioAuth = Base.ConfiguracionServerAuth.Container.Resolve<ServicioAuthenticacion>();

            /* Recuperamos los parámetros estáticamente asignados */
            long codPtoVta = context.OwinContext.Get<long>("_owin_cod_ptovta_");
            long codAgente = context.OwinContext.Get<long>("_owin_cod_agente_");
            // The client and user come from the entries set by ValidateAuthorizeRequest for this
            // request.
            AppClient appClient = context.OwinContext.Get<AppClient>("appClient");
            User usuario = context.OwinContext.Get<AuthServer.DTOs.User>("_user_ws_soat");


            /* Asignamos los claim por el cual se hacen los permisos a recurso */
            List<Claim> claims = new List<Claim>()
            {
                new Claim("_claim_clientId_", context.AuthorizeRequest.ClientId),
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/uri",context.AuthorizeRequest.RedirectUri)
            };
            // The state claim is added only for clients that require it, matching the check in
            // ValidateTokenRequest.
            if (appClient.RequireStatusCode)
                claims.Add(new Claim("_claim_state_code_", context.AuthorizeRequest.State));

            claims.Add(new Claim("_claim_user_name", usuario.UserName));

            // Role claims are added only when the user has a role list.
            if (usuario?.Roles != null)
            {
                foreach (var r in usuario.Roles)
                {
                    claims.Add(
                        new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", r)
                    );
                }
            }
            // The client id is stored under two keys, along with the redirect URI, in the
            // properties of the code grant.
            AuthenticationProperties props = new AuthenticationProperties(
                new Dictionary<String, String>
                {
                    {"as:client_id", context.AuthorizeRequest.ClientId },
                    {"cliente_id", context.AuthorizeRequest.ClientId },
                    {"redirect_uri", context.AuthorizeRequest.RedirectUri },
                }
            );
            /* Generamos el token base */
            var tk = new ClaimsIdentity(claims, "Bearer");
            // The code flow always allows refresh, regardless of the client flag. The signed-in
            // "Bearer" identity and properties become the grant that the OAuth middleware issues
            // as the authorization code.
            props.AllowRefresh = true;
            /* Generamos la cookie para los cliente de la app que requieran cookie (Privilegios a la app) */
            context.OwinContext.Authentication.SignIn(props, tk);

            await Task.FromResult<object>(null);
            return;
        }

        /// <summary>
        /// Método al cual se invoca después de que OwinCore haya validado la autenticación del cliente y del Resource Owner QueryParameter
        /// </summary>
        /// <param name="context"></param>
        /// <returns><see cref="Task"/></returns>
        public async override Task AuthorizationEndpointResponse(OAuthAuthorizationEndpointResponseContext context)
        {
            // The client stored by ValidateAuthorizeRequest supplies the allowed origin; for
            // example, a blank AllowedOrigin yields "*".
            var iApp = context.OwinContext.Get<AppClient>("appClient");

            var localAllowOrigin = string.IsNullOrWhiteSpace(iApp.AllowedOrigin) ? "*" : iApp.AllowedOrigin;
            var allowOriginVar = context.OwinContext.Response.Headers["Access-Control-Allow-Origin"];

            // Any existing header is removed first so that the response carries a single origin
            // value.
            if (allowOriginVar != null)
                context.OwinContext.Response.Headers.Remove("Access-Control-Allow-Origin");
            context.OwinContext.Response.Headers.Add("Access-Control-Allow-Origin", new[] { localAllowOrigin });

            // For clients that require a status code, the request's state is echoed back in the
            // response parameters.
            if (iApp.RequireStatusCode)
                context.AdditionalResponseParameters.Add(
                    "state",
                    context.AuthorizeEndpointRequest.State
                );

            await base.AuthorizationEndpointResponse(context);
        }

        public async override Task GrantAuthorizationCode(OAuthGrantAuthorizationCodeContext context)
        {
            await base.GrantAuthorizationCode(context);
        }

        public override Task ValidateClientRedirectUri(OAuthValidateClientRedirectUriContext context)
        {
            Uri expectedRootUri;
            // Any absolute URI is validated here; a relative or malformed one is left unvalidated.
            // The base method is called in both cases.
            if (Uri.TryCreate(context.RedirectUri, UriKind.Absolute, out expectedRootUri))
            {
                context.Validated();
            }
            return base.ValidateClientRedirectUri(context);
        }

        public async override Task TokenEndpoint(OAuthTokenEndpointContext context)
        {
                
            return;
        }

        public async override Task TokenEndpointResponse(OAuthTokenEndpointResponseContext context)
        {
            // The client comes from ValidateClientAuthentication of this request, and its allowed
            // origin replaces the CORS header as in the authorize response.
            AppClient appClient = context.OwinContext.Get<AppClient>("appClient");

            // allowed origin
            string allowedOrigin = string.IsNullOrWhiteSpace(appClient.AllowedOrigin) ?
                "*" : appClient.AllowedOrigin;

            // remplazamos la cabecera de cors
            var cabeceraCors = context.OwinContext.Response.Headers["Access-Control-Allow-Origin"];
            if (cabeceraCors != null)
                context.OwinContext.Response.Headers.Remove("Access-Control-Allow-Origin");
            context.OwinContext.Response.Headers.Add("Access-Control-Allow-Origin", new[] { allowedOrigin });

            // When enabled, the refresh flag and the expiry and issue times, converted to the
            // server's local time, are added to the response.
            if (_opciones.AgregarLocalTime)
            {
                context.AdditionalResponseParameters.Add("refresh", context.Properties.AllowRefresh);
                context.AdditionalResponseParameters.Add("expires", context.Properties.ExpiresUtc.Value.ToLocalTime());
                context.AdditionalResponseParameters.Add("issued", context.Properties.IssuedUtc.Value.ToLocalTime());
            }

            // Every ticket property is copied into the response, for example as:client_id and
            // userName from the password grant.
            foreach (KeyValuePair<string, string> property in context.Properties.Dictionary)
            {
                context.AdditionalResponseParameters.Add(property.Key, property.Value);
            }

            await base.TokenEndpointResponse(context);
        }

        #region ValidateTokenRequest
        public async override Task ValidateTokenRequest(OAuthValidateTokenRequestContext context)
        {
            
            // For code and refresh requests, the ticket must be present in the context under
            // ticket_code_bd, otherwise the request fails with token_invalido.
            var ticketCode = context.OwinContext.Get<AuthenticationTicket>("ticket_code_bd");
            var appClient = context.OwinContext.Get<AppClient>("appClient");
            
            var state = context.OwinContext.Get<string>("state_code");

            var userName = context.OwinContext.Get<string>("userName");

            if (context.TokenRequest.GrantType == "authorization_code" || context.TokenRequest.GrantType == "refresh_token")
            {
                
                if (ticketCode == null)
                {
                    context.SetError("token_invalido", "token no existe");
                    return;
                }

                /* Comparamos el ID de cliente vs el obtenido del token */
                var currentClient = ticketCode.Identity.Claims.Where(c => c.Type == "_claim_clientId_").FirstOrDefault();

                if (currentClient != null && currentClient.Value != appClient.Id)
                {
                    context.SetError("token_invalido", "client invalido");
                    return;
                }

                if (appClient.RequireStatusCode)
                {
                    // The state is compared with the state_code stored from the current request; a
                    // ticket without a state claim passes, and a mismatch reports the same message
                    // as a wrong client.
                    var stateCode = ticketCode.Identity.Claims.Where(c => c.Type == "_claim_state_code_").FirstOrDefault();
                    if (stateCode != null && stateCode.Value != state)
                    {
                        context.SetError("token_invalido", "client invalido");
                        return;
                    }
                }
            }
            // Password requests, and code or refresh requests that passed the checks, continue to
            // the base validation.
            await base.ValidateTokenRequest(context);
        }
        #endregion

    }
}
