/*
 * Declares a contract with one method that maps a table string to another string.
 */
namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces
{
    public interface IProviderSchema
    {
        string ArmaNombreTabla(string tabla);
    }
}
