/*
 * Snapshot of one HTTP request and its response, built for logging. The constructor captures the
 * request id, the start time, headers, query string and the body passed in. When
 * HttpContext.Current has a request, it also captures the URL, user agent, client IP and user
 * name. LogHandler creates the snapshot, LogFiltro adds controller, action and exception data, and
 * LogHandler sets the response fields before the logger reads it. Most getters refill an empty
 * value on read by calling the same Recupera/Recuperar helper again, so a value that was empty at
 * construction is retried later.
 */
using log4net;
using PrileTia.Utilidades.AdminLog;
using PrileTia.Utilidades.Generales;
using System;
using System.IO;
using System.Text;
using System.Web;
using Constante = PrileTia.Utilidades.Generales.Constantes.Constante;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Log
{
    public class DescripcionRequest
    {
        private string _request_id;
        /// <summary>
        /// Taken from HttpContext.Current in the constructor, and the current_request getter
        /// retries if it was null. existe_request, and through it every request-derived helper,
        /// depends on this field being set.
        /// </summary>
        private HttpRequest _currentRequest;
        private string _payload;
        private string _query_string;
        private string _headers;
        private string _user_agent;
        private string _ip_client;
        private string _user_name;
        private bool _sn_auth;
        private Uri _url_current;

        /// <summary>
        /// Headers and query string are read before the existe_request check because their helpers
        /// run that check themselves and return empty when there is no request.
        /// </summary>
        public DescripcionRequest(string request_id, string payload)
        {
            _currentRequest = HttpContext.Current?.Request;
            _request_id = request_id;
            request_fecha = DateTime.Now;
            _headers = RecuperaHeaders();
            _payload = payload;
            _query_string = RecuperaQueryString();

            if (existe_request)
            {
                _url_current = _currentRequest.Url;
                _user_agent = RecuperarUserAgent();
                _ip_client = RecuperarIpCliente();
                _user_name = RecuperarUserName();
            }
        }

        public string controller_name
        {
            get;
            set;
        }

        public string action_name
        {
            get;
            set;
        }

        public string response_payload
        {
            get;
            set;
        }

        public string response_exception
        {
            get;
            set;
        }

        /// <summary>
        /// Null until LogHandler copies the response status code here.
        /// </summary>
        public int? status_code
        {
            get;
            set;
        }

        /// <summary>
        /// Elapsed seconds from LogHandler's stopwatch, e.g. 0.25 for a 250 ms request.
        /// </summary>
        public double request_segundos
        {
            get;
            set;
        }

        public DateTime request_fecha
        {
            get;
            set;
        }

        public DateTime response_fecha
        {
            get;
            set;
        }
        /// <summary>
        /// When no id was given, falls back to a new GUID with its dashes removed (32 hex
        /// characters) and keeps it, so later reads return the same id.
        /// </summary>
        public string request_id {
            get {
                if (string.IsNullOrWhiteSpace(_request_id))
                {
                    _request_id = Guid.NewGuid().ToString();
                    _request_id = _request_id.Replace("-", null);
                }
                return _request_id;
            }
        }
        public HttpRequest current_request {
            get
            {
                if (_currentRequest == null)
                    _currentRequest = HttpContext.Current?.Request;
                return _currentRequest;
            }
        }
        public string headers
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_headers))
                {
                    _headers = RecuperaHeaders();
                }
                return _headers;
            }
        }
        /// <summary>
        /// When the constructor received an empty or whitespace body, this reads the raw request
        /// input stream instead.
        /// </summary>
        public string payload { 
            get { 
                if(string.IsNullOrWhiteSpace(_payload)) {
                    _payload = RecuperaPayload(); 
                }
                return _payload;
            }  
        }
        public string url { get; }
        public string query_string { 
            get {
                if (string.IsNullOrWhiteSpace(_query_string)) _query_string = RecuperaQueryString();
                return _query_string;
            } 
        }
        /// <summary>
        /// Reads the field directly, so it becomes true only after the constructor or the
        /// current_request getter has found a request.
        /// </summary>
        public bool existe_request { 
            get {
                return _currentRequest == null ? false : true;
            } 
        }

        public string user_agent {
            get {
                if (string.IsNullOrWhiteSpace(_user_agent))
                {
                    _user_agent = RecuperarUserAgent();
                }
                return _user_agent;
            }  
        }
        public string ip_client {
            get {
                if (string.IsNullOrWhiteSpace(_ip_client)) {
                    _ip_client = RecuperarIpCliente(); 
                }
                return _ip_client;
            }  
        }
        /// <summary>
        /// Not cached: read from the live request on each access, and false when there is no
        /// request.
        /// </summary>
        public bool sn_auth {
            get
            {
                if (existe_request)
                    return _currentRequest.IsAuthenticated;
                return false;
            } 
        }
        public string user_name {
            get {
                if (string.IsNullOrWhiteSpace(_user_name))
                    _user_name = RecuperarUserName();
                return _user_name;
            }  
        }
        /// <summary>
        /// Refreshes the cached URL whenever a request is present; without one it returns the
        /// cached value, which stays null if no request was ever found.
        /// </summary>
        public Uri url_request { 
            get { 
                if(existe_request)
                    _url_current = _currentRequest.Url;

                return _url_current;
            }  
        }
        /// <summary>
        /// Guarded by existe_request because url_request can be null when there is no request.
        /// </summary>
        public string url_request_string { 
            get {
                if (existe_request)
                {
                    return url_request.ToString();
                }
                else
                    return string.Empty;
            } 
        }

        /// <summary>
        /// método que retorna los header del request
        /// </summary>
        /// <returns></returns>
        private string RecuperaHeaders()
        {
            string headers = string.Empty;
            if (existe_request)
            {
                foreach (string key in current_request.Headers.AllKeys)
                {
                    // The Authorization and Cookie headers are left out, whatever their case, so
                    // credentials are not written to the log; user-agent is logged on its own.
                    if (!key.Equals("Authorization", StringComparison.OrdinalIgnoreCase) && !key.Equals("Cookie", StringComparison.OrdinalIgnoreCase)
                        && !key.Equals("User-Agent", StringComparison.OrdinalIgnoreCase))
                    {
                        headers += string.Format("{0}={1}&", key, current_request.Headers.Get(key));
                    }
                }
            }
            // Each header is written as key=value& and the trailing '&' is trimmed, e.g.
            // "Host=a&Accept=b&" becomes "Host=a&Accept=b"; with no headers the empty string is
            // returned.
            if (headers.Length > 1)
                return headers.Substring(0, headers.Length - 1);
            else
                return headers;
        }

        /// <summary>
        /// Método que recupera el payload de la consulta
        /// </summary>
        /// <returns></returns>
        private string RecuperaPayload()
        {
            string payload = string.Empty;
            try
            {
                if (existe_request && current_request.InputStream.CanRead)
                {
                    // Rewound first because an earlier reader may have left the stream at its end.
                    current_request.InputStream.Position = 0;
                    // leaveOpen is true so that disposing the reader does not close the request
                    // stream, and the second rewind below lets later readers see the whole body.
                    using (StreamReader stream = new StreamReader(current_request.InputStream, Encoding.UTF8, true, 1024, true))
                    {
                        payload = stream.ReadToEnd();
                    }
                    current_request.InputStream.Position = 0;
                }
            }
            catch (Exception) { }
            // Any failure while reading the stream yields an empty payload instead of an
            // exception.
            return payload;

        }

        /// <summary>
        /// Método que recupera el query string de la consulta
        /// </summary>
        /// <returns></returns>
        private string RecuperaQueryString()
        {
            if (existe_request)
            {
                // The QUERY_STRING server variable holds the raw query without the leading '?'.
                return _currentRequest.ServerVariables["QUERY_STRING"];
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Metodo que recupera el usuario agente de la consulta
        /// </summary>
        /// <returns></returns>
        public string RecuperarUserAgent()
        {
            if (existe_request)
                return _currentRequest.UserAgent;
            else
                return string.Empty;
        }

        /// <summary>
        /// Passes the header name "CLIENT-IP" to Comunes.ObtenerIpCliente, which chooses the
        /// address.
        /// </summary>
        public string RecuperarIpCliente()
        {
            if (existe_request)
                return Comunes.ObtenerIpCliente("CLIENT-IP");
            else
                return string.Empty;

        }

        public string RecuperarUserName()
        {
            // Empty when no user is set or the identity has no name, as for an anonymous call.
            if (existe_request)
                return HttpContext.Current?.User?.Identity?.Name ?? string.Empty;
            else
                return string.Empty;
        }
    }
}
