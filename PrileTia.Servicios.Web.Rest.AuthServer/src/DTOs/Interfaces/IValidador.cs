/*
 * Declares a contract whose one method takes no arguments and returns an EstadoProceso.
 */
using PrileTia.Utilidades.Generales.Entidades;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces
{
    public interface IValidador
    {
        EstadoProceso Validar();
    }
}
