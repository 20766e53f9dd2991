using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Autofac;
using PrileTia.Servicios.Web.Rest.AuthServer;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.Seguridad.Base;

namespace PrileTia.Web.PaymentsServer.Helpers
{
    public static class Helper
    {
        public static Stream GetStreamFromString(string texto)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(texto ?? string.Empty));
        }

        /// <summary>
        /// Database check (api/pms/TestDB): stores a batch of authorization codes and redeems each
        /// one, as the code flow does, and tells how many came back and how long it took.
        /// </summary>
        public static string TestAutorizationCodeMasivo()
        {
            const int total = 100;
            var servicio = ConfiguracionServerAuth.Container.Resolve<ServicioAuthenticacion>();
            var reloj = Stopwatch.StartNew();
            int leidos = 0;
            for (int i = 0; i < total; i++)
            {
                string id = Guid.NewGuid().ToString("n");
                servicio.AddAuthorizationCode(new AuthorizationCode { Id = id, ClientId = "TestDB", IssuedUtc = DateTime.UtcNow, ExpiresUtc = DateTime.UtcNow.AddMinutes(1), ProtectedTicket = "TestDB" });
                if (servicio.TryRemoveAuthorizationCode(id, out AuthorizationCode codigo) && codigo != null)
                    leidos++;
            }
            return string.Format("{0} de {1} codigos de autorizacion grabados y leidos en {2} ms", leidos, total, reloj.ElapsedMilliseconds);
        }
    }
}
