// Part of the gateways' stand-in (Program.cs): a commerce that takes the confirmations the site
// posts to its urlConfirm and lists them.
using System.Collections.Concurrent;
using System.Net;
using Newtonsoft.Json;

namespace Pasarelas
{
    public static partial class Program
    {
        private static readonly ConcurrentQueue<string> _confirmaciones = new ConcurrentQueue<string>();

        private static void Comercio(HttpListenerContext contexto, string accion)
        {
            if (accion == "confirmacion" && contexto.Request.HttpMethod == "POST")
            {
                _confirmaciones.Enqueue(Cuerpo(contexto.Request));
                Responder(contexto, 200, "text/plain", "Ok");
            }
            else if (accion == "confirmaciones")
                Responder(contexto, 200, "application/json", JsonConvert.SerializeObject(_confirmaciones.ToArray()));
            else
                Responder(contexto, 404, "text/plain", "No existe");
        }
    }
}
