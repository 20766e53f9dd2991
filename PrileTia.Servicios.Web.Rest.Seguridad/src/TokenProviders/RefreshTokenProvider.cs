/*
 * Issues and redeems refresh tokens as random ids backed by stored tickets. Create stamps the
 * current ticket with issue and expiry times, serializes it, and gives the client a new GUID as
 * the token. It then saves the id, subject, client and serialized ticket through
 * ServicioAuthenticacion, resolved from the Autofac container. Receive removes the stored entry
 * for that id through TryRemoveRefreshToken and, if one was found, restores the ticket from it.
 */
using Autofac;
using Microsoft.Owin.Security.Infrastructure;
using Microsoft.Owin.Security;
using System;
using System.Collections.Generic;
using System.Net.Http;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;
using PrileTia.Servicios.Web.Rest.Seguridad.Helpers;
using Client = PrileTia.Servicios.Web.Rest.AuthServer.DTOs.AppClient;
using RefreshToken = PrileTia.Servicios.Web.Rest.AuthServer.DTOs.RefreshToken;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.Seguridad.Enumeraciones;

namespace PrileTia.Servicios.Web.Rest.Seguridad.TokenProviders
{
    public class RefreshTokenProvider : AuthenticationTokenProvider
    {
        public override void Create(AuthenticationTokenCreateContext context)
        {
            var clientid = context.Ticket.Properties.Dictionary["as:client_id"];
            // Falls back to the client id as the subject when no user name was stored in the OWIN
            // context.
            var userName = context.OwinContext.Get<string>(ConstantesServerAuth.CONST_OWIN_USER_NAME) ?? clientid;

            // Without a client id no token is set or stored.
            if (string.IsNullOrEmpty(clientid))
            {
                return;
            }

            Client appClient = context.OwinContext.Get<Client>(ConstantesServerAuth.CONST_OWIN_APP_CLIENT);

            var refreshTokenId = Guid.NewGuid().ToString("n");

            var refreshTokenLifeTime = DateTime.UtcNow;
            // The client's lifetime is taken as seconds, e.g. 3600 gives an expiry one hour after
            // issue.
            var refreshTokenExpiresUtc = DateTime.UtcNow.AddSeconds(Convert.ToDouble(appClient.RefreshTokenLifeTime));

            context.Ticket.Properties.IssuedUtc = refreshTokenLifeTime;
            context.Ticket.Properties.ExpiresUtc = refreshTokenExpiresUtc;
            // The times are set before serializing so the stored ticket carries the same issue and
            // expiry times as the saved row.
            var refreshTokenValue = context.SerializeTicket();

            // Only the random id is sent to the client; the serialized ticket stays on the server.
            context.SetToken(refreshTokenId);

            var authRepository = ConfiguracionServerAuth.Container.Resolve<ServicioAuthenticacion>();

            var token = new RefreshToken()
            {
                Subject = userName,
                ClientId = clientid,
                Id = refreshTokenId,
                ProtectedTicket = refreshTokenValue,
                IssuedUtc = refreshTokenLifeTime,
                ExpiresUtc = refreshTokenExpiresUtc
            };

            authRepository.AddRefreshToken(token);
        }

        public override void Receive(AuthenticationTokenReceiveContext context)
        {
            var authRepository = ConfiguracionServerAuth.Container.Resolve<ServicioAuthenticacion>();
            RefreshToken refreshToken = null;

            authRepository.TryRemoveRefreshToken(context.Token, out refreshToken);
            if (refreshToken != null)
            {
                context.DeserializeTicket(refreshToken.ProtectedTicket);
            }
            // Stores context.Ticket under AUTH_OWIN_TK_TOKEN_BD; when no entry was found, the
            // context's ticket is stored as it was.
            context.OwinContext.Set(ConstantesServerAuth.AUTH_OWIN_TK_TOKEN_BD, context.Ticket);
        }


    }

}
