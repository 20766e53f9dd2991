/*
 * Drives the Kushki checkout end to end against the running site, acting as the payer's browser. A
 * bearer-token call to api/pms/ProcessPayment returns an auto-post form, and its XML is posted to
 * Kushki/initProcessPayment. A card or PSE token from the gateway URL then completes the charge.
 * Each test checks the forms the site renders afterwards and asks api/pms/GetDataConfirm for the
 * stored transaction state. The later payment posts carry no purchase code, so they depend on the
 * cookies this class's browser client kept from the checkout page.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrileTia.Tests.Sitio
{
    /// <summary>The Kushki checkout through the started site and Kushki's stand-in, as the payer's browser goes.</summary>
    [Collection("Sitio")]
    public class KushkiTests
    {
        /// <summary>
        /// Base URL for the gateway endpoints and the commerce response and confirmation pages.
        /// Paths are appended by plain string concatenation, so the setting needs its trailing
        /// slash.
        /// </summary>
        private static readonly string Pasarelas = ConfigurationManager.AppSettings["pasarelas:url"];

        /// <summary>
        /// This client is separate from Sitio.Cliente so the checkout cookies stay with this
        /// browser, though it reuses the site's base address. Redirects are not followed, so 302
        /// answers stay visible to the asserts.
        /// </summary>
        private readonly HttpClient _navegador = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
        {
            BaseAddress = Sitio.Cliente.BaseAddress
        };

        /// <summary>
        /// Bearer token cached by Pms. xUnit creates a new class instance for each test, so each
        /// test logs in at most once.
        /// </summary>
        private string _token;

        /// <summary>
        /// Posts cuerpo as JSON to api/pms/{accion} with the cached bearer token and parses the
        /// reply. The first call logs in as the collections user.
        /// </summary>
        private async Task<JObject> Pms(string accion, object cuerpo)
        {
            _token = _token ?? await Sitio.Token("recaudos", "Recaudos#2026");
            var pedido = new HttpRequestMessage(HttpMethod.Post, "api/pms/" + accion) { Content = new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json") };
            pedido.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _token);
            return await Sitio.Json(await Sitio.Cliente.SendAsync(pedido));
        }

        /// <summary>api/pms/ProcessPayment for Kushki, then its auto-post form to the checkout page.</summary>
        private async Task<(string idRecaudo, string pagina)> Checkout(int tipo)
        {
            // TypePaymentMethod picks the page: 1 gives the card page and 0 the PSE page, as the
            // tests assert. PaymentMethod 1 routes to Kushki/initProcessPayment, as PagosTests
            // also checks.
            var proceso = await Pms("ProcessPayment", new
            {
                PurchaseId = "F-1", Description = "Factura Kushki", TypePaymentMethod = tipo, PaymentMethod = 1, TotalAmount = 2500m, Iva = 400m, Currency = "COP",
                CommerceName = "Tienda", UrlResponse = Pasarelas + "comercio/respuesta", UrlConfirm = Pasarelas + "comercio/confirmacion"
            });
            // dataSend holds an HTML form. The first value attribute is taken and HTML-decoded to
            // recover the XML a browser would post as "data".
            string xml = WebUtility.HtmlDecode(Regex.Match((string)proceso["dataSend"], "value=\"([^\"]*)\"").Groups[1].Value);
            var respuesta = await _navegador.PostAsync("Kushki/initProcessPayment", new FormUrlEncodedContent(new Dictionary<string, string> { { "data", xml } }));
            Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
            // The idRecaudo is the purchaseCode element of that XML. The page body is returned for
            // the callers to assert on.
            return (Regex.Match(xml, "<purchaseCode>([^<]*)</purchaseCode>").Groups[1].Value, await respuesta.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Gets a payment token from the gateway's tokens endpoint, authenticated by the public
        /// merchant id header. The absolute URL overrides Sitio.Cliente's base address.
        /// </summary>
        private static async Task<string> TokenKushki(object datos)
        {
            var pedido = new HttpRequestMessage(HttpMethod.Post, Pasarelas + "kushki/tokens") { Content = new StringContent(JsonConvert.SerializeObject(datos), Encoding.UTF8, "application/json") };
            pedido.Headers.Add("Public-Merchant-Id", ConfigurationManager.AppSettings["kushki:publicMerchantId"]);
            return (string)JObject.Parse(await (await Sitio.Cliente.SendAsync(pedido)).Content.ReadAsStringAsync())["token"];
        }

        /// <summary>
        /// Sends the id as a bare JSON string. In these tests 1 follows an approved charge and 2 a
        /// declined one.
        /// </summary>
        private async Task<int> Estado(string idRecaudo)
        {
            return (int)(await Pms("GetDataConfirm", idRecaudo))["paymentConfirmResponse"]["transactionState"];
        }

        /// <summary>
        /// Reads a hidden input's value and relies on the exact attribute order name, type, value.
        /// When nothing matches, the group is empty, so the result is empty too.
        /// </summary>
        private static string Campo(string html, string nombre)
        {
            return WebUtility.HtmlDecode(Regex.Match(html, "name=\"" + nombre + "\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value);
        }

        [Fact]
        public async Task Tarjeta_CobroAprobadoYRechazado()
        {
            // The checkout page must load the gateway script and post to ProcessTcPayment, which
            // is where the card token from the next step is submitted.
            var (idRecaudo, pagina) = await Checkout(1);
            Assert.Contains("Medio de pago: Tarjeta de Credito", pagina);
            Assert.Contains("<script src=\"" + Pasarelas + "kushki/kushki.js\"></script>", pagina);
            Assert.Contains("action=\"/Kushki/ProcessTcPayment\"", pagina);

            string token = await TokenKushki(new { paymentMethod = "credit-card", cardNumber = "4111111111111111" });
            // On approval the site answers with a form to the commerce response URL. The form
            // carries the same idRecaudo and a nine-digit ticket number.
            var cobro = await (await _navegador.PostAsync("Kushki/ProcessTcPayment", new FormUrlEncodedContent(new Dictionary<string, string> { { "kushkiToken", token }, { "months", "3" } }))).Content.ReadAsStringAsync();
            Assert.Contains("action=\"" + Pasarelas + "comercio/respuesta\"", cobro);
            Assert.Equal(idRecaudo, Campo(cobro, "idRecaudo"));
            Assert.Matches("^[0-9]{9}$", Campo(cobro, "ticketNumber"));
            Assert.Equal(1, await Estado(idRecaudo));

            (idRecaudo, _) = await Checkout(1);
            // A second checkout in the same browser starts a new purchase. The other card number
            // is declined with code K006 and leaves state 2.
            token = await TokenKushki(new { paymentMethod = "credit-card", cardNumber = "4000000000000002" });
            var rechazo = await (await _navegador.PostAsync("Kushki/ProcessTcPayment", new FormUrlEncodedContent(new Dictionary<string, string> { { "kushkiToken", token } }))).Content.ReadAsStringAsync();
            Assert.Equal("K006", Campo(rechazo, "code"));
            Assert.Equal("Transaccion declinada", Campo(rechazo, "message"));
            Assert.Equal(2, await Estado(idRecaudo));
        }

        [Fact]
        public async Task Pse_BancoConfirmacionAlComercioYRespuesta()
        {
            var (idRecaudo, pagina) = await Checkout(0);
            Assert.Contains("Medio de pago: Transferencia PSE", pagina);
            // callbackUrl points back to the site's GetKushkiPseResponse. The bank page later
            // redirects there with the token appended as a query parameter.
            string token = await TokenKushki(new { paymentMethod = "transfer", bankId = "1007", callbackUrl = Sitio.Cliente.BaseAddress + "Kushki/GetKushkiPseResponse" });

            // ProcessPsePayment answers 302 to the bank page. The test opens that page and rejects
            // the payment through its resolver endpoint.
            var inicio = await _navegador.PostAsync("Kushki/ProcessPsePayment", new FormUrlEncodedContent(new Dictionary<string, string> { { "kushkiToken", token } }));
            Assert.Equal(HttpStatusCode.Found, inicio.StatusCode);
            string banco = inicio.Headers.Location.ToString();
            Assert.Equal(HttpStatusCode.OK, (await _navegador.GetAsync(banco)).StatusCode);
            var regreso = await _navegador.PostAsync(banco + "/resolver", new FormUrlEncodedContent(new Dictionary<string, string> { { "decision", "RECHAZAR" } }));
            Assert.Equal(Sitio.Cliente.BaseAddress + "Kushki/GetKushkiPseResponse?token=" + token, regreso.Headers.Location.ToString());

            // The rejection reaches the commerce confirmation URL before the payer returns. The
            // gateway's confirmations listing must include this idRecaudo.
            string confirmaciones = await Sitio.Cliente.GetStringAsync(Pasarelas + "comercio/confirmaciones");
            Assert.Contains("<idRecaudo>" + idRecaudo + "</idRecaudo>", confirmaciones);
            Assert.Equal(2, await Estado(idRecaudo));

            // Following the callback redirect renders a form to the commerce response URL. Its
            // KushkiServiceResponse XML is matched across lines, then checked for the status, the
            // bank name and the amount 2500 written with two decimals.
            var respuesta = WebUtility.HtmlDecode(await (await _navegador.GetAsync(regreso.Headers.Location)).Content.ReadAsStringAsync());
            Assert.Contains("action=\"" + Pasarelas + "comercio/respuesta\"", respuesta);
            var resultado = Regex.Match(respuesta, "<KushkiServiceResponse>.*</KushkiServiceResponse>", RegexOptions.Singleline).Value;
            Assert.Contains("<status>declinedTransaction</status>", resultado);
            Assert.Contains("<bankName>BANCO DE BOGOTA PRUEBAS</bankName>", resultado);
            Assert.Contains("<amount>2500.00</amount>", resultado);
        }

        [Fact]
        public async Task PaginasDeErrorEIndice()
        {
            // The error page and Index render. A PSE post whose status field claims approval with
            // dummy tokens redirects to ErrorTransaction. ConfirmTransaction answers 401 to that
            // unsigned body and 500 to the same body once signed.
            Assert.Contains("<h2>Error en la transaccion</h2>", await _navegador.GetStringAsync("Kushki/ErrorTransaction"));
            Assert.Equal(HttpStatusCode.OK, (await _navegador.PostAsync("Kushki/Index", new StringContent(string.Empty))).StatusCode);
            var aviso = new FormUrlEncodedContent(new Dictionary<string, string> { { "kushkiToken", "x" }, { "token", "x" }, { "status", "approvedTransaction" } });
            Assert.Equal("/Kushki/ErrorTransaction", (await _navegador.PostAsync("Kushki/ProcessPsePayment", aviso)).Headers.Location.OriginalString);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _navegador.PostAsync("Kushki/ConfirmTransaction", aviso)).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, (await _navegador.PostAsync("Kushki/ConfirmTransaction", Sitio.Firmado(aviso))).StatusCode);
        }
    }
}
