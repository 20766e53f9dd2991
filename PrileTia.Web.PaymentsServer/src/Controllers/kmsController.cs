/*
 * A Web API controller under the api/kms route prefix that defines no actions.
 */
using System.Web.Http;

namespace PrileTia.Web.PaymentsServer.Controllers
{
    [RoutePrefix("api/kms")]
    public class kmsController : ApiController
    {
    }
}
