/*
 * Two application kinds with explicit numbers: JavaScript is 0 and NativeConfidential is 1.
 */
namespace PrileTia.Servicios.Web.Rest.Seguridad.Dto
{
    public enum ApplicationTypes
    {
        JavaScript = 0,
        NativeConfidential = 1
    };
}
