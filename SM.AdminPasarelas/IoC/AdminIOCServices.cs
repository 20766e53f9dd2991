/*
 * Keeps one Autofac container, built the first time Container is read and reused afterwards.
 */
using Autofac;
using SM.AdminPasarelas.Services;

namespace SM.AdminPasarelas.IoC
{
    public static class AdminIOCServices
    {
        private static IContainer _container;

        /// <summary>The library's services, built on first use.</summary>
        public static IContainer Container
        {
            get
            {
                if (_container == null)
                {
                    var builder = new ContainerBuilder();
                    // SingleInstance makes every Resolve of KushkiServices return the same object.
                    builder.RegisterType<KushkiServices>().AsSelf().SingleInstance();
                    _container = builder.Build();
                }
                return _container;
            }
        }
    }
}
