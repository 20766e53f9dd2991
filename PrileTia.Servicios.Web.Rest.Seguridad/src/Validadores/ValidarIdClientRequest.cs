/*
 * Decides whether a client may make a request with the given grant type, redirect URI and state.
 * Validar tests its conditions in a fixed order and stops at the first one that fails, setting
 * codError to "invalid_clientId" and a message. For an allowed authorization_code request, it
 * hands the redirect URI check to ServicioAuthenticacion.ValidaUrl. Success is decided only
 * afterwards, by whether any message was set.
 */
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces;
using PrileTia.Utilidades.Generales.Entidades;
using System.Diagnostics.CodeAnalysis;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Validadores
{
    [ExcludeFromCodeCoverage]
    public class ValidarIdClientRequest : IValidador
    {
        string _grant_type = null;
        string _redirectUri = null;
        string _state = null;
        string _clientId = string.Empty;
        AppClient _appClient = null;

        public ValidarIdClientRequest(string grant_type, string clientId, AppClient appClient, string redirectUri, string state)
        {
            _clientId = clientId;
            _appClient = appClient;
            _grant_type = grant_type;
            _redirectUri = redirectUri;
            _state = state;
        }

        public EstadoProceso Validar()
        {
            EstadoProceso estadoProceso = new EstadoProceso();
            estadoProceso.procesadoExitoso = false;

            // A missing or inactive client fails first, so the later branches can read
            // _appClient's flags without a null check.
            if (_appClient == null || !_appClient.Active)
            {
                estadoProceso.codError = "invalid_clientId";
                estadoProceso.mensaje = string.Format("appClient '{0}' no esta registrada", _clientId);
            }
            else if (_appClient.RequireStatusCode && string.IsNullOrWhiteSpace(_state))
            {
                estadoProceso.codError = "invalid_clientId";
                estadoProceso.mensaje = string.Format("Se requiere el state code", _clientId);
            }
            else if (_grant_type == "password" && !_appClient.AllowFlowPassword)
            {
                estadoProceso.codError = "invalid_clientId";
                estadoProceso.mensaje = string.Format("grant_type no es valido", _clientId);
            }
            else if (_grant_type == "authorization_code" && !_appClient.AllowFlowCode)
            {
                estadoProceso.codError = "invalid_clientId";
                estadoProceso.mensaje = string.Format("grant_type no es valido", _clientId);
            }
            else if (_grant_type == "authorization_code")
            {
                // The result from ValidaUrl replaces the local object entirely, so its mensaje
                // decides the outcome below; a null redirect URI is passed as an empty string.
                estadoProceso = ServicioAuthenticacion.ValidaUrl(_appClient, _redirectUri?.ToString() ?? string.Empty);
            }

            // A permitted password request, or any other grant type such as refresh_token, reaches
            // this point with no message and succeeds once the client and state checks have
            // passed.
            if (string.IsNullOrWhiteSpace(estadoProceso.mensaje))
            {
                estadoProceso.procesadoExitoso = true;
            }

            return estadoProceso;
        }
    }
}
