using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrileTia.Tests.Sitio
{
    [CollectionDefinition("Sitio")]
    public class ColeccionSitio
    {
    }

    /// <summary>HTTP requests to the site that scripts/start brought up (address from the setting "sitio:url").</summary>
    internal static class Sitio
    {
        public static readonly HttpClient Cliente = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
        {
            BaseAddress = new Uri(ConfigurationManager.AppSettings["sitio:url"]),
            Timeout = TimeSpan.FromMinutes(2)
        };

        public static Task<HttpResponseMessage> Get(string ruta, string token = null)
        {
            return Enviar(new HttpRequestMessage(HttpMethod.Get, ruta), token);
        }

        public static Task<HttpResponseMessage> Post(string ruta, IDictionary<string, string> form = null, string token = null)
        {
            return Enviar(new HttpRequestMessage(HttpMethod.Post, ruta) { Content = new FormUrlEncodedContent(form ?? new Dictionary<string, string>()) }, token);
        }

        private static Task<HttpResponseMessage> Enviar(HttpRequestMessage pedido, string token)
        {
            if (token != null)
                pedido.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return Cliente.SendAsync(pedido);
        }

        public static async Task<JObject> Json(HttpResponseMessage respuesta)
        {
            return JObject.Parse(await respuesta.Content.ReadAsStringAsync());
        }

        public static async Task<string> Token(string usuario = "admin", string clave = "Admin#2026")
        {
            var respuesta = await Post("api/Account/Token", new Dictionary<string, string>
            {
                { "grant_type", "password" }, { "username", usuario }, { "password", clave }, { "client_id", "AppPagos" }, { "client_secret", "SecretoPagos" }
            });
            Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
            return (string)(await Json(respuesta))["access_token"];
        }
    }
}
