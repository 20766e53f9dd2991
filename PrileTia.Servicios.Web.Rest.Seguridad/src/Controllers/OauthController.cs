/*
 * Maps GET api/Account/Auth to an action that returns an empty string without reading the request
 * or any state.
 */
using System.Net.Http;
using System.Web.Http;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Controllers
{
    [RoutePrefix("api/Account")]
    public class OauthController :  ApiController
    {
        [HttpGet]
        [Route("Auth")]
        public string Authorize()
        {
            return "";
        }
    }
}
