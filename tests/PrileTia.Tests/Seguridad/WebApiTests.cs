/*
 * Checks the Web API setup and the JSON settings in process, without starting the site. One test
 * runs ConfiguraWebApi on a fresh HttpConfiguration and inspects its formatters, message handlers
 * and filters. The other serializes an NHibernate proxy loaded through the test repository. The
 * "BD" collection keeps these tests from running in parallel with other tests in that collection.
 */
using System.Linq;
using System.Net.Http.Formatting;
using System.Web.Http;
using Newtonsoft.Json;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;
using PrileTia.Servicios.Web.Rest.Seguridad.Configuracion;
using PrileTia.Servicios.Web.Rest.Seguridad.Handlers;
using PrileTia.Tests.DAO;
using Xunit;

namespace PrileTia.Tests.Seguridad
{
    [Collection("BD")]
    public class WebApiTests
    {
        [Fact]
        public void ConfiguraWebApi_SoloJsonConLogYFiltro()
        {
            var config = new HttpConfiguration();
            var settings = ConfiguracionJsonSerializer.Settings();

            ConfiguracionServerAuth.ConfiguraWebApi(config, settings);

            Assert.DoesNotContain(config.Formatters, f => f is XmlMediaTypeFormatter);
            Assert.Same(settings, config.Formatters.JsonFormatter.SerializerSettings);
            Assert.Contains(config.Formatters.JsonFormatter.SupportedEncodings, e => e.WebName == "iso-8859-1");
            Assert.Single(config.MessageHandlers.OfType<LogHandler>());
            Assert.Single(config.Filters, f => f.Instance is LogFiltro);
        }

        [Fact]
        public void ConfiguracionJsonSerializer_EscribeElProxyComoLaEntidad()
        {
            using (var repo = new RepositorioPruebas())
            {
                // Session.Load returns an uninitialized proxy for id 1, as the next assert
                // confirms. The expected JSON holds only the entity's Id and Nombre, so the
                // serializer settings write none of the proxy's own members.
                var proxy = repo.Session.Load<Categoria>(1);
                Assert.IsAssignableFrom<NHibernate.Proxy.INHibernateProxy>(proxy);

                Assert.Equal("{\"Id\":1,\"Nombre\":\"Bebidas\"}", JsonConvert.SerializeObject(proxy, ConfiguracionJsonSerializer.Settings()));
            }
        }
    }
}
