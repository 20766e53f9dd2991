using Newtonsoft.Json;
using System.Web;

namespace PrileTia.Utilidades.AdminLog
{
    /// <summary>
    /// A web request as it is written to the log.
    /// </summary>
    public class InforRequest
    {
        public InforRequest(string payload)
        {
            this.payload = payload;
        }

        public string payload { get; }

        [JsonIgnore]
        public HttpRequest rq { get; set; }

        public string url { get; set; }

        public string headers { get; set; }

        public string rqId { get; set; }

        public string queryString { get; set; }

        public bool snEsRequest { get; set; }
    }
}
