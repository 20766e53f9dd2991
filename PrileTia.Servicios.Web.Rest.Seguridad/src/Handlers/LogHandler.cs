/*
 * Message handler that stores a request id for every request and, when a logger is supplied, times
 * the request and logs it. It builds a DescripcionRequest and shares it with LogFiltro under the
 * OWIN key "infoRq". After the inner pipeline returns, it fills in the response time, status, body
 * and duration before handing the entry to the logger. Without a logger the request id is still
 * stored and the request passes straight through.
 */
using Newtonsoft.Json;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;
using PrileTia.Servicios.Web.Rest.Seguridad.Log;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using PrileTia.Utilidades.Generales;
using PrileTia.Utilidades.Generales.Constantes;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Handlers
{
    public class LogHandler : DelegatingHandler
    {
        private ILogHandlerRequest _handler_log;

        public LogHandler(ILogHandlerRequest handler_log)
        {
            _handler_log = handler_log;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            // Obtener request id
            string request_id = request.GetCorrelationId().ToString().Replace("-", null);
            // The dash-free correlation id goes into HttpContext.Items so later code in the same
            // request can read it by that key; Items.Add throws if the key is already there.
            System.Web.HttpContext.Current.Items.Add(PrileTia.Utilidades.Generales.Constantes.Constante.ID_REQUEST, request_id);

            //creamos un stopwatch
            Stopwatch cntPerformance = new Stopwatch();

            if (_handler_log != null)
            { 
                //cnt performance action
                cntPerformance.Start();
                DescripcionRequest rq = new DescripcionRequest(request_id, request.Content.ReadAsStringAsync().Result);
                request.GetOwinContext().Set<DescripcionRequest>("infoRq", rq);
                var response = await base.SendAsync(request, cancellationToken);
                var contenidoResponse = response.Content?.ReadAsStringAsync().Result ?? string.Empty;
                // Read back after the inner handlers run, because LogFiltro may have added
                // controller, action and exception details to it.
                rq = request.GetOwinContext().Get<DescripcionRequest>("infoRq");
                cntPerformance.Stop();
                TimeSpan ts = cntPerformance.Elapsed;
                if(rq != null)
                {
                    rq.response_fecha = DateTime.Now;
                    rq.status_code = (int)response.StatusCode;
                    rq.response_payload = contenidoResponse;
                    rq.request_segundos = ts.TotalSeconds;

                    _handler_log.GrabarLog(rq);
                }
                return response;
            }
            return await base.SendAsync(request, cancellationToken);
        }

    }
}
