// Stand-in for FluentNHibernate's Sybase ASE persistence configuration, which FluentNHibernate 3.5
// no longer ships: NHibernate's own Sybase ASE 15 dialect and driver behind FluentNHibernate's
// PersistenceConfiguration.
using NHibernate.Dialect;
using NHibernate.Driver;

namespace FluentNHibernate.Cfg.Db
{
    public class SQLSybaseAseConfiguration : PersistenceConfiguration<SQLSybaseAseConfiguration>
    {
        protected SQLSybaseAseConfiguration()
        {
            Driver<SybaseAseClientDriver>();
        }

        public static SQLSybaseAseConfiguration SQLAse15
        {
            get { return new SQLSybaseAseConfiguration().Dialect<SybaseASE15Dialect>(); }
        }
    }
}
