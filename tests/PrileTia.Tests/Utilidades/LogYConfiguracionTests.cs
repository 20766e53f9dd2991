/*
 * Checks that configuration sections expose the values set in the test configuration and that
 * LogProd writes through log4net. The log test attaches a MemoryAppender to the repository of
 * LogProd's assembly so every event it writes can be inspected afterwards.
 */
using System;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using PrileTia.Utilidades.AdminLog;
using PrileTia.Utilidades.Generales.GestionConfiguracion;
using Xunit;

namespace PrileTia.Tests.Utilidades
{
    public class LogYConfiguracionTests
    {
        [Fact]
        public void Secciones_LeenValoresYDescifranLasClaves()
        {
#pragma warning disable CS0618
            Assert.Equal("localhost", ConfiguracionRabbitMq.hostName);
            Assert.Equal("usuario-cola", ConfiguracionRabbitMq.userName);
            Assert.Equal("clave-cola", ConfiguracionRabbitMq.password);
            Assert.Equal("correo", ConfiguracionRabbitMq.colaTareasEmail);
#pragma warning restore CS0618
            Assert.Equal("runt", ConfiguracionToken.userNameUsrRunt);
            Assert.Equal("clave-cola", ConfiguracionToken.passwordUsrRunt);
        }

        [Fact]
        public void LogProd_EscribePorLog4net()
        {
            var memoria = new MemoryAppender();
            // Attaches the appender to the repository of LogProd's assembly, the one its loggers
            // use.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LogProd).Assembly), memoria);

            var log = new LogProd();
            log.EscribirInfoBuilder("paso 1");
            // Text queued earlier with EscribirInfoBuilder ("paso 1") is folded into this message
            // along with the exception text and the object as JSON; the returned string is exactly
            // what gets logged at Error level under the full name of the given type.
            string texto = log.AgregarMensajeLogBuilder("Proceso", typeof(ERROR), new InvalidOperationException("fallo"), true, new { id = 7 });
            LogProd.EscribirInfo("Request.:-->", new InforRequest("cuerpo") { url = "http://x/y" });

            var eventos = memoria.GetEvents();
            var error = eventos.Single(e => e.Level == Level.Error);
            Assert.Equal(typeof(ERROR).FullName, error.LoggerName);
            Assert.Equal(texto, error.RenderedMessage);
            Assert.Contains("paso 1", texto);
            Assert.Contains("fallo", texto);
            Assert.Contains("{\"id\":7}", texto);
            // The request is logged at Info as JSON, with its body under "payload" and the url
            // included.
            Assert.Contains(eventos, e => e.Level == Level.Info && e.RenderedMessage.Contains("\"payload\":\"cuerpo\"") && e.RenderedMessage.Contains("http://x/y"));
        }
    }
}
