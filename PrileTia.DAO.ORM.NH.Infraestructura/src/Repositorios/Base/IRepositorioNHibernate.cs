using NHibernate;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    /// <summary>
    ///     Repositorios con NHibernate
    /// </summary>
    public interface IRepositorioNHibernate
    {
        /// <summary>
        /// Session and Transaccion are exposed as settable state, so callers share the repository's
        /// current unit of work.
        /// </summary>
        ISessionFactory Factory { get; set; }
        ISession Session { get; set; }
        ITransaction Transaccion { get; set; }
        ISessionFactoryManagerItem Configuracion { get; set; }

        /// <summary>
        ///     Inicia una nueva Transaccion a Nivel de Repositorio
        /// </summary>
        void BeginTransaction();

        /// <summary>
        ///     Deshacer la transaccion actual
        /// </summary>
        void RollBackTransaction();

        /// <summary>
        ///     Realiza el cierre de la transaccion actual
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// Pushes pending session changes to the database without committing the transaction.
        /// </summary>
        void Flush();

        void Evict(object registro);
    }
}
