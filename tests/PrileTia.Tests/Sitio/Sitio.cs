/*
 * Shared HTTP helpers for the tests that call the running site at the "sitio:url" setting. They
 * provide one client that does not follow redirects, GET and form POST with an optional bearer
 * token, a signer for gateway notices, JSON parsing and a password-grant login. The "Sitio"
 * collection definition groups the classes that use them, so xUnit runs them one at a time against
 * the same site.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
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
        /// <summary>
        /// Shared by every class in the collection. Relative routes resolve against BaseAddress,
        /// and calls time out after two minutes.
        /// </summary>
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
            // A null form still sends a form-encoded body with no fields.
            return Enviar(new HttpRequestMessage(HttpMethod.Post, ruta) { Content = new FormUrlEncodedContent(form ?? new Dictionary<string, string>()) }, token);
        }

        private static Task<HttpResponseMessage> Enviar(HttpRequestMessage pedido, string token)
        {
            // Without a token, no Authorization header is sent.
            if (token != null)
                pedido.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return Cliente.SendAsync(pedido);
        }

        /// <summary>A post as Kushki signs it: HMAC-SHA256 of the body, a dot and X-Kushki-Id, keyed with the private merchant id.</summary>
        public static HttpContent Firmado(HttpContent contenido)
        {
            // The key is the private merchant id in ASCII. The signed text is the body followed by
            // ".1", matching the X-Kushki-Id value of 1, and the hash is sent as lowercase hex
            // without dashes.
            using (var hmac = new HMACSHA256(Encoding.ASCII.GetBytes(ConfigurationManager.AppSettings["kushki:privateMerchantId"])))
            {
                contenido.Headers.Add("X-Kushki-Id", "1");
                contenido.Headers.Add("X-Kushki-Signature", BitConverter.ToString(hmac.ComputeHash(Encoding.ASCII.GetBytes(contenido.ReadAsStringAsync().Result + ".1"))).Replace("-", "").ToLowerInvariant());
            }
            return contenido;
        }

        public static async Task<JObject> Json(HttpResponseMessage respuesta)
        {
            return JObject.Parse(await respuesta.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Defaults to the admin account and logs in with the client id and secret of the payments
        /// app. Any status other than 200 fails the calling test immediately.
        /// </summary>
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
