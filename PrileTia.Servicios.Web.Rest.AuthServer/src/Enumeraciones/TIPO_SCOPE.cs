/*
 * Defines one member set explicitly to 1, so the default value 0 matches no named member.
 */
namespace PrileTia.Servicios.Web.Rest.AuthServer.Enumeraciones
{
    public enum TIPO_SCOPE
    {
        INTERMEDIARIOS = 1
    }
}
