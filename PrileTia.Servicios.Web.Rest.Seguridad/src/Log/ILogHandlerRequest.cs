/*
 * The contract for a logger that records a DescripcionRequest, passed to LogHandler by
 * ConfiguraWebApi.
 */
namespace PrileTia.Servicios.Web.Rest.Seguridad.Log
{
    public interface ILogHandlerRequest
    {
        void GrabarLog(DescripcionRequest data);
    }
}
