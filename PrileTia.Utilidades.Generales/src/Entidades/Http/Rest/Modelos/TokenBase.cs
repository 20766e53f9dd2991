/*
 * Holds a token response and its extra parameters.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace PrileTia.Utilidades.Generales.Entidades.Http.Rest.Modelos
{
    public class TokenBase
    {
        private Dictionary<string, string> _parametros;

        /// <summary>
        /// Returns string.Empty, rather than throwing, when the name is missing or no dictionary is
        /// held.
        /// </summary>
        public string GetParametro(string nombreParametro)
        {
            if (_parametros != null && _parametros.ContainsKey(nombreParametro))
            {
                return _parametros[nombreParametro];
            }

            return string.Empty;
        }

        public Dictionary<string, string> GetParametrosRespuesta()
        {
            return _parametros;
        }

        public TokenBase()
        {
            error = string.Empty;
            grantAccess = new GrantAccess();
            _parametros = new Dictionary<string, string>();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves grantAccess and error null, and it
        /// keeps the caller's dictionary by reference.
        /// </summary>
        public TokenBase(Dictionary<string, string> parametros)
        {
            _parametros = parametros;
        }

        public GrantAccess grantAccess { get; set; }

        public string access_token { get; set; }

        public DateTime emitido { get; set; }

        public DateTime expira { get; set; }

        public bool refresh { get; set; }

        public string clientId { get; set; }

        public int expiraIn { get; set; }

        public string userName { get; set; }

        public string refresh_token { get; set; }

        public string token_type { get; set; }

        public string error { get; set; }

        public HttpStatusCode estadoHttp { get; set; }
    }
}
