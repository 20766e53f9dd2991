/*
 * Issues and redeems authorization codes. Create stamps the ticket with a lifetime taken from the
 * client's AuthCodeLifeTime, saves the serialized ticket through ServicioAuthenticacion under a
 * new GUID, and gives only that GUID to the client as the code. Receive asks the same service to
 * remove the entry for that GUID, rebuilds the ticket from it when one is returned, and then
 * publishes the ticket in the OWIN context.
 */
using Autofac;
using Microsoft.Owin.Security.Infrastructure;
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;

namespace PrileTia.Servicios.Web.Rest.Seguridad.TokenProviders
{
    [ExcludeFromCodeCoverage]
    public class AuthorizationCodeProvider : AuthenticationTokenProvider
    {
        private readonly ConcurrentDictionary<string, string> _database = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);

        public override void Create(AuthenticationTokenCreateContext context)
        {
            ClaimsIdentity identity = context.Ticket.Identity;
            // The "n" format gives 32 hex digits without hyphens; this one value is both the
            // stored record's Id and the token handed out.
            string guid = Guid.NewGuid().ToString("n");

            AuthServer.DTOs.AppClient appClient = context.OwinContext.Get<AuthServer.DTOs.AppClient>("appClient");

            var servicio = Base.ConfiguracionServerAuth.Container.Resolve<AuthServer.ServicioAuthenticacion>();

            context.Ticket.Properties.IssuedUtc = DateTime.UtcNow;
            // AuthCodeLifeTime is converted to seconds, so a value of 60 makes the code expire one
            // minute after IssuedUtc.
            context.Ticket.Properties.ExpiresUtc = context.Ticket.Properties.IssuedUtc.Value.AddSeconds(Convert.ToDouble(appClient.AuthCodeLifeTime));

            servicio.AddAuthorizationCode(new AuthServer.DTOs.AuthorizationCode()
            {
                ClientId = appClient.Id,
                ExpiresUtc = context.Ticket.Properties.ExpiresUtc.Value.UtcDateTime,
                IssuedUtc = context.Ticket.Properties.IssuedUtc.Value.UtcDateTime,
                ProtectedTicket = context.SerializeTicket(),
                Id = guid
            });

            context.SetToken(guid);
        }

        public override void Receive(AuthenticationTokenReceiveContext context)
        {
            var servicio = Base.ConfiguracionServerAuth.Container.Resolve<AuthServer.ServicioAuthenticacion>();
            AuthServer.DTOs.AuthorizationCode acceso = null;
            if (servicio.TryRemoveAuthorizationCode(context.Token, out acceso))
            {
                if (acceso != null)
                    context.DeserializeTicket(acceso.ProtectedTicket);
            }

            // The ticket is placed under "ticket_code_bd" whether or not a stored code was found
            // and deserialized.
            context.OwinContext.Set<Microsoft.Owin.Security.AuthenticationTicket>("ticket_code_bd", context.Ticket);
        }
    }
}
