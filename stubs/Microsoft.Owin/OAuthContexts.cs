// Stand-in for the contexts of Microsoft.Owin.Security.OAuth (Katana is not served here): what
// each provider hook reads, and how it validates, rejects or hands back a ticket.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Owin.Security.OAuth
{
    public abstract class BaseOAuthContext
    {
        protected BaseOAuthContext(IOwinContext context, OAuthAuthorizationServerOptions options)
        {
            OwinContext = context;
            Options = options;
        }

        public IOwinContext OwinContext { get; private set; }

        public OAuthAuthorizationServerOptions Options { get; private set; }

        public IOwinRequest Request
        {
            get { return OwinContext.Request; }
        }

        public IOwinResponse Response
        {
            get { return OwinContext.Response; }
        }
    }

    public abstract class BaseValidatingContext : BaseOAuthContext
    {
        protected BaseValidatingContext(IOwinContext context, OAuthAuthorizationServerOptions options) : base(context, options)
        {
        }

        public bool IsValidated { get; private set; }

        public bool HasError { get; private set; }

        public string Error { get; private set; }

        public string ErrorDescription { get; private set; }

        public virtual bool Validated()
        {
            IsValidated = true;
            HasError = false;
            return true;
        }

        public virtual void Rejected()
        {
            IsValidated = false;
            HasError = false;
        }

        public void SetError(string error)
        {
            SetError(error, null);
        }

        public void SetError(string error, string errorDescription)
        {
            Rejected();
            Error = error;
            ErrorDescription = errorDescription;
            HasError = true;
        }
    }

    public abstract class BaseValidatingTicketContext : BaseValidatingContext
    {
        protected BaseValidatingTicketContext(IOwinContext context, OAuthAuthorizationServerOptions options, AuthenticationTicket ticket) : base(context, options)
        {
            Ticket = ticket;
        }

        public AuthenticationTicket Ticket { get; private set; }

        /// <summary>
        /// Only this ticket overload exists here; Katana also has Validated(ClaimsIdentity), which
        /// wraps the identity in a ticket that keeps the current properties.
        /// </summary>
        public bool Validated(AuthenticationTicket ticket)
        {
            Ticket = ticket;
            return Validated();
        }
    }

    /// <summary>
    /// There is no Validated(clientId) overload in this stub, so ClientId is set only by the two
    /// TryGet methods; in Katana, Validated(clientId) can set it as well.
    /// </summary>
    public class OAuthValidateClientAuthenticationContext : BaseValidatingContext
    {
        public OAuthValidateClientAuthenticationContext(IOwinContext context, OAuthAuthorizationServerOptions options, IReadableStringCollection parameters) : base(context, options)
        {
            Parameters = parameters;
        }

        public IReadableStringCollection Parameters { get; private set; }

        /// <summary>Set by a successful TryGet...Credentials.</summary>
        public string ClientId { get; private set; }

        public bool TryGetBasicCredentials(out string clientId, out string clientSecret)
        {
            clientId = clientSecret = null;
            string autorizacion = Request.Headers["Authorization"];
            if (autorizacion == null || !autorizacion.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;

            string texto;
            try { texto = Encoding.UTF8.GetString(Convert.FromBase64String(autorizacion.Substring(6).Trim())); }
            catch (FormatException) { return false; }
            int separador = texto.IndexOf(':');
            if (separador < 0)
                return false;

            clientId = ClientId = texto.Substring(0, separador);
            clientSecret = texto.Substring(separador + 1);
            return true;
        }

        /// <summary>
        /// On a false return the out values keep what the form gave, such as an empty client_id and
        /// any client_secret; Katana sets both to null.
        /// </summary>
        public bool TryGetFormCredentials(out string clientId, out string clientSecret)
        {
            clientId = Parameters["client_id"];
            clientSecret = Parameters["client_secret"];
            if (string.IsNullOrEmpty(clientId))
                return false;

            ClientId = clientId;
            return true;
        }
    }

    public class TokenEndpointRequest
    {
        public TokenEndpointRequest(IReadableStringCollection parameters)
        {
            Parameters = parameters;
        }

        public IReadableStringCollection Parameters { get; private set; }

        public string GrantType
        {
            get { return Parameters["grant_type"]; }
        }
    }

    public class OAuthValidateTokenRequestContext : BaseValidatingContext
    {
        public OAuthValidateTokenRequestContext(IOwinContext context, OAuthAuthorizationServerOptions options, TokenEndpointRequest tokenRequest, OAuthValidateClientAuthenticationContext clientContext) : base(context, options)
        {
            TokenRequest = tokenRequest;
            ClientContext = clientContext;
        }

        public TokenEndpointRequest TokenRequest { get; private set; }

        public OAuthValidateClientAuthenticationContext ClientContext { get; private set; }
    }

    public class OAuthGrantResourceOwnerCredentialsContext : BaseValidatingTicketContext
    {
        public OAuthGrantResourceOwnerCredentialsContext(IOwinContext context, OAuthAuthorizationServerOptions options, string clientId, string userName, string password) : base(context, options, null)
        {
            ClientId = clientId;
            UserName = userName;
            Password = password;
        }

        public string ClientId { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
    }

    public class OAuthGrantRefreshTokenContext : BaseValidatingTicketContext
    {
        public OAuthGrantRefreshTokenContext(IOwinContext context, OAuthAuthorizationServerOptions options, AuthenticationTicket ticket, string clientId) : base(context, options, ticket)
        {
            ClientId = clientId;
        }

        public string ClientId { get; private set; }
    }

    public class OAuthGrantAuthorizationCodeContext : BaseValidatingTicketContext
    {
        public OAuthGrantAuthorizationCodeContext(IOwinContext context, OAuthAuthorizationServerOptions options, AuthenticationTicket ticket) : base(context, options, ticket)
        {
        }
    }

    /// <summary>
    /// Katana's context can also replace the ticket or stop the token from being issued; here a
    /// hook can only change the ticket's identity and properties in place.
    /// </summary>
    public class OAuthTokenEndpointContext : BaseOAuthContext
    {
        public OAuthTokenEndpointContext(IOwinContext context, OAuthAuthorizationServerOptions options, AuthenticationTicket ticket, TokenEndpointRequest tokenRequest) : base(context, options)
        {
            Identity = ticket.Identity;
            Properties = ticket.Properties;
            TokenRequest = tokenRequest;
        }

        public System.Security.Claims.ClaimsIdentity Identity { get; private set; }
        public AuthenticationProperties Properties { get; private set; }
        public TokenEndpointRequest TokenRequest { get; private set; }
    }

    public class OAuthTokenEndpointResponseContext : BaseOAuthContext
    {
        public OAuthTokenEndpointResponseContext(IOwinContext context, OAuthAuthorizationServerOptions options, AuthenticationTicket ticket, TokenEndpointRequest tokenRequest, string accessToken, IDictionary<string, object> additionalResponseParameters) : base(context, options)
        {
            Identity = ticket.Identity;
            Properties = ticket.Properties;
            TokenRequest = tokenRequest;
            AccessToken = accessToken;
            AdditionalResponseParameters = additionalResponseParameters;
        }

        public System.Security.Claims.ClaimsIdentity Identity { get; private set; }
        public AuthenticationProperties Properties { get; private set; }
        public TokenEndpointRequest TokenRequest { get; private set; }
        public string AccessToken { get; private set; }
        public IDictionary<string, object> AdditionalResponseParameters { get; private set; }
    }

    public class OAuthMatchEndpointContext : BaseOAuthContext
    {
        public OAuthMatchEndpointContext(IOwinContext context, OAuthAuthorizationServerOptions options) : base(context, options)
        {
        }

        public bool IsAuthorizeEndpoint { get; private set; }
        public bool IsTokenEndpoint { get; private set; }

        public void MatchesAuthorizeEndpoint()
        {
            IsAuthorizeEndpoint = true;
            IsTokenEndpoint = false;
        }

        public void MatchesTokenEndpoint()
        {
            IsAuthorizeEndpoint = false;
            IsTokenEndpoint = true;
        }

        public void MatchesNothing()
        {
            IsAuthorizeEndpoint = false;
            IsTokenEndpoint = false;
        }
    }

    public class AuthorizeEndpointRequest
    {
        public AuthorizeEndpointRequest(IReadableStringCollection parameters)
        {
            Parameters = parameters;
        }

        public IReadableStringCollection Parameters { get; private set; }
        public string ResponseType { get { return Parameters["response_type"]; } }
        public string ClientId { get { return Parameters["client_id"]; } }
        public string RedirectUri { get { return Parameters["redirect_uri"]; } }
        public string Scope { get { return Parameters["scope"]; } }
        public string State { get { return Parameters["state"]; } }
    }

    /// <summary>
    /// Validated() here succeeds even when RedirectUri is null or empty, and there is no
    /// Validated(redirectUri) overload; in Katana, Validated() refuses an empty redirect URI, and
    /// the overload compares a given URI with the request's and fills it in.
    /// </summary>
    public class OAuthValidateClientRedirectUriContext : BaseValidatingContext
    {
        public OAuthValidateClientRedirectUriContext(IOwinContext context, OAuthAuthorizationServerOptions options, string clientId, string redirectUri) : base(context, options)
        {
            ClientId = clientId;
            RedirectUri = redirectUri;
        }

        public string ClientId { get; private set; }
        public string RedirectUri { get; private set; }
    }

    public class OAuthValidateAuthorizeRequestContext : BaseValidatingContext
    {
        public OAuthValidateAuthorizeRequestContext(IOwinContext context, OAuthAuthorizationServerOptions options, AuthorizeEndpointRequest authorizeRequest) : base(context, options)
        {
            AuthorizeRequest = authorizeRequest;
        }

        public AuthorizeEndpointRequest AuthorizeRequest { get; private set; }
    }

    public class OAuthAuthorizeEndpointContext : BaseOAuthContext
    {
        public OAuthAuthorizeEndpointContext(IOwinContext context, OAuthAuthorizationServerOptions options, AuthorizeEndpointRequest authorizeRequest) : base(context, options)
        {
            AuthorizeRequest = authorizeRequest;
        }

        public AuthorizeEndpointRequest AuthorizeRequest { get; private set; }
    }

    public class OAuthAuthorizationEndpointResponseContext : BaseOAuthContext
    {
        public OAuthAuthorizationEndpointResponseContext(IOwinContext context, OAuthAuthorizationServerOptions options, AuthenticationTicket ticket, AuthorizeEndpointRequest authorizeEndpointRequest, string authorizationCode) : base(context, options)
        {
            Identity = ticket.Identity;
            Properties = ticket.Properties;
            AuthorizeEndpointRequest = authorizeEndpointRequest;
            AuthorizationCode = authorizationCode;
            AdditionalResponseParameters = new Dictionary<string, object>(StringComparer.Ordinal);
        }

        public System.Security.Claims.ClaimsIdentity Identity { get; private set; }
        public AuthenticationProperties Properties { get; private set; }
        public AuthorizeEndpointRequest AuthorizeEndpointRequest { get; private set; }
        public string AuthorizationCode { get; private set; }
        public IDictionary<string, object> AdditionalResponseParameters { get; private set; }
    }
}
