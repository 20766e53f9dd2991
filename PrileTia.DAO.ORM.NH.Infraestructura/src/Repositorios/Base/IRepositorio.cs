using System.Data;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    /// <summary>
    ///     Interface para los repositorios de acceso a datos
    /// </summary>
    public interface IRepositorio
    {
        IDbConnection conexion { get; }

        bool SiExisteAtributoMapper();
        /// <summary>
        /// Members consumers call to open and prepare the repository.
        /// </summary>
        bool AbrirConexionBD();
        void InicializaRepositoriosAux();
        void GenerarTablasParametricas();

        void Dispose();
    }
}
