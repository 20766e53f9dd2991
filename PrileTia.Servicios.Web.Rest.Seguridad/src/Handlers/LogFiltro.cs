/*
 * Web API action filter that adds to the DescripcionRequest that LogHandler stores in the OWIN
 * context under "infoRq". Before the action it records the controller and action names, and after
 * the action it records the exception type name if the action threw. When no such entry exists, as
 * when LogHandler has no logger, it only calls the base methods.
 */
using PrileTia.Servicios.Web.Rest.Seguridad.Log;
using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace PrileTia.Servicios.Web.Rest.Seguridad.Handlers
{
    public class LogFiltro : ActionFilterAttribute
    {
        public LogFiltro() : base() { }
        
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            DescripcionRequest rq = actionContext.Request.GetOwinContext().Get<DescripcionRequest>("infoRq");

            if(rq != null)
            {
                rq.controller_name = actionContext.ControllerContext.ControllerDescriptor.ControllerName;
                rq.action_name = actionContext.ActionDescriptor.ActionName;
                actionContext.Request.GetOwinContext().Set<DescripcionRequest>("infoRq", rq);
            }
            base.OnActionExecuting(actionContext);
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            DescripcionRequest rq = actionExecutedContext.Request.GetOwinContext().Get<DescripcionRequest>("infoRq");

            // Only the exception's type name is kept, not its message or stack trace, and a
            // successful action leaves response_exception null.
            if(rq != null && actionExecutedContext.Exception != null)
            {
                rq.response_exception = actionExecutedContext.Exception.GetType().Name;
                actionExecutedContext.Request.GetOwinContext().Set<DescripcionRequest>("infoRq", rq);

            }
            base.OnActionExecuted(actionExecutedContext);
        }


    }
}
