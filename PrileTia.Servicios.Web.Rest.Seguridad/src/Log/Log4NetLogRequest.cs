/*
 * ILogHandlerRequest implementation that copies the request details into an InforRequest and
 * writes two info entries through LogProd: one for the request, and one with the response body
 * appended to its label. Any exception while logging is caught, so GrabarLog does not throw.
 */
using PrileTia.Utilidades.AdminLog;
using System;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Log
{
    public class Log4NetLogRequest : ILogHandlerRequest
    {
        public void GrabarLog(DescripcionRequest data)
        {
            try
            {
                InforRequest objRequest = new InforRequest(data.payload);
                objRequest.rq = data.current_request;
                objRequest.url = data.url_request_string;
                objRequest.headers = data.headers;
                objRequest.rqId = data.request_id;
                objRequest.queryString = data.query_string;
                objRequest.snEsRequest = data.existe_request;

                LogProd.EscribirInfo("Request.:-->", objRequest);
                LogProd.EscribirInfo("Response.:-->" + data.response_payload);
            }
            catch (Exception) { }

        }
    }
}
