/*
 * Issues access tokens whose lifetime comes from the client's own settings. Create reads the
 * AppClient stored in the OWIN context under "appClient" and stamps issue and expiry times on the
 * ticket. The whole serialized ticket becomes the token.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Owin.Security.Infrastructure;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;

namespace PrileTia.Servicios.Web.Rest.Seguridad.TokenProviders
{
    [ExcludeFromCodeCoverage]
    public class AccessTokenProvider : AuthenticationTokenProvider
    {
        public AccessTokenProvider()
        {

        }

        public override void Create(AuthenticationTokenCreateContext context)
        {
            AppClient appClient = context.OwinContext.Get<AppClient>("appClient");
            context.Ticket.Properties.IssuedUtc = DateTime.UtcNow;
            // Expiry is issue time plus AccessTokeLifeTime seconds, so 3600 gives one hour; the
            // AppClient must already be in the context.
            context.Ticket.Properties.ExpiresUtc = context.Ticket.Properties.IssuedUtc.Value.AddSeconds(appClient.AccessTokeLifeTime.Value);
            context.SetToken(context.SerializeTicket());
        }
    }
}
