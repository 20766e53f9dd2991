/*
 * Exercises api/pms through the running site and the gateways' payment pages. Pagar starts a
 * payment with a random purchase id, and PagarEnPasarela posts the returned form to the gateway
 * page and resolves it as the payer would. GetDataConfirm and GetConfirmPayment then report what
 * the site stored. Other tests cover the role check on the payment methods list, the signed server
 * notice, amount validation, the TestDB action, and refusing a token after the user's reset flag
 * is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrileTia.Tests.Sitio
{
    /// <summary>api/pms through the started site and the gateways' stand-in.</summary>
    [Collection("Sitio")]
    public class PagosTests
    {
        /// <summary>
        /// Posts the raw json to api/pms/{accion} with a bearer token. The reply must be a JSON
        /// object, or JObject.Parse throws.
        /// </summary>
        private static async Task<JObject> Pms(string accion, string token, string json)
        {
            var pedido = new HttpRequestMessage(HttpMethod.Post, "api/pms/" + accion) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            pedido.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return await Sitio.Json(await Sitio.Cliente.SendAsync(pedido));
        }

        /// <summary>
        /// tipo and pasarela map to TypePaymentMethod and PaymentMethod. A fresh six-hex-digit
        /// purchase id keeps runs apart, and both the response and confirm URLs point at the site's
        /// Home/Index. Iva stays 160 whatever valor is.
        /// </summary>
        private static Task<JObject> Pagar(string token, int tipo, int pasarela, decimal valor = 1000)
        {
            return Pms("ProcessPayment", token, JsonConvert.SerializeObject(new
            {
                PurchaseId = "F-" + Guid.NewGuid().ToString("N").Substring(0, 6), Description = "Factura", TypePaymentMethod = tipo, PaymentMethod = pasarela,
                TotalAmount = valor, Iva = 160m, Currency = "COP", CommerceName = "Tienda", UrlResponse = Sitio.Cliente.BaseAddress + "Home/Index", UrlConfirm = Sitio.Cliente.BaseAddress + "Home/Index"
            }));
        }

        /// <summary>Posts the auto-post form to the gateway's page and decides there as the payer would.</summary>
        private static async Task<string> PagarEnPasarela(JObject proceso, string decision, string campo, string eleccion)
        {
            // url is the gateway page. The XML is recovered from the first value attribute of
            // dataSend and HTML-decoded, as a browser submit would send it.
            string url = (string)proceso["url"];
            string xml = WebUtility.HtmlDecode(Regex.Match((string)proceso["dataSend"], "value=\"([^\"]*)\"").Groups[1].Value);
            var pagina = await Sitio.Cliente.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { { "data", xml } }));
            // The page must offer eleccion as an option (a bank code or a card brand in these
            // tests) before the test chooses it.
            Assert.Contains("<option value=\"" + eleccion + "\">", await pagina.Content.ReadAsStringAsync());
            string idRecaudo = Regex.Match(xml, "<IdRecaudo>([^<]*)</IdRecaudo>").Groups[1].Value;
            var resuelto = await Sitio.Cliente.PostAsync(url.Substring(0, url.LastIndexOf('/')) + "/resolver", new FormUrlEncodedContent(new Dictionary<string, string> { { "idRecaudo", idRecaudo }, { "decision", decision }, { campo, eleccion } }));
            Assert.Equal(HttpStatusCode.Redirect, resuelto.StatusCode);
            return idRecaudo;
        }

        [Fact]
        public async Task MediosDePago_SegunLosRoles()
        {
            // The collections user gets four methods in a fixed order, written as type/method
            // pairs. Every image is a PNG data URI, and the first is 40 high.
            string token = await Sitio.Token("recaudos", "Recaudos#2026");
            var lista = (await Pms("PaymentMethodsParams", token, ""))["paymentMethodList"];
            Assert.Equal(new[] { "0/0", "0/1", "1/2", "1/1" }, lista.Select(m => (int)m["typePaymentMethod"] + "/" + (int)m["paymentMethod"]));
            Assert.All(lista, m => Assert.StartsWith("data:image/png;base64,", (string)m["byteImage"]));
            Assert.Equal(40, (int)lista[0]["heightImage"]);

            // A valid admin token without the collections role is refused with 401.
            var sinRol = await Sitio.Post("api/pms/PaymentMethodsParams", null, await Sitio.Token());
            Assert.Equal(HttpStatusCode.Unauthorized, sinRol.StatusCode);
        }

        [Fact]
        public async Task Ach_PagoConfirmadoPorLaPasarelaYComprobante()
        {
            string token = await Sitio.Token("recaudos", "Recaudos#2026");
            // Type 0 on gateway 0 leads to the PSE data asserted below. The data field holds a
            // POST form whose action is the returned url.
            var proceso = await Pagar(token, 0, 0);
            Assert.True((bool)proceso["success"]);
            Assert.Contains("<form method=\"POST\" action=\"" + (string)proceso["url"] + "\">", (string)proceso["data"]);

            // Approving with bank code 1007 makes GetDataConfirm report state 1, method PSE and
            // that bank's name. The voucher then shows status 1 and the full 1000 amount.
            string idRecaudo = await PagarEnPasarela(proceso, "APROBADO", "codBanco", "1007");

            var confirmacion = (await Pms("GetDataConfirm", token, JsonConvert.SerializeObject(idRecaudo)))["paymentConfirmResponse"];
            Assert.Equal(1, (int)confirmacion["transactionState"]);
            Assert.Equal("PSE", (string)confirmacion["payment_method_name"]);
            Assert.Equal("BANCO DE BOGOTA PRUEBAS", (string)confirmacion["pse_bank"]);
            var comprobante = (await Pms("GetConfirmPayment", token, JsonConvert.SerializeObject(idRecaudo)))["voucherPayment"];
            Assert.Equal(1, (int)comprobante["paymentStatus"]["cod_estado"]);
            Assert.Equal(1000m, (decimal)comprobante["paymentData"]["TotalAmount"]);

            // A GET to GetConfirmPayment carrying only an estado query and no token ends in 500.
            Assert.Equal(HttpStatusCode.InternalServerError, (await Sitio.Get("api/pms/GetConfirmPayment?estado=APROBADO")).StatusCode);
        }

        [Fact]
        public async Task Pago_PendienteSePreguntaALaPasarela()
        {
            string token = await Sitio.Token("recaudos", "Recaudos#2026");
            // Type 1 on gateway 2 is a card payment. After a rejection choosing MASTERCARD, the
            // voucher reports cod_estado 7, while GetDataConfirm reports state 2, method TC and
            // bank id 28.
            var proceso = await Pagar(token, 1, 2);
            string idRecaudo = await PagarEnPasarela(proceso, "RECHAZADO", "franquicia", "MASTERCARD");

            var comprobante = (await Pms("GetConfirmPayment", token, JsonConvert.SerializeObject(idRecaudo)))["voucherPayment"];
            Assert.Equal(7, (int)comprobante["paymentStatus"]["cod_estado"]);
            var confirmacion = (await Pms("GetDataConfirm", token, JsonConvert.SerializeObject(idRecaudo)))["paymentConfirmResponse"];
            Assert.Equal(2, (int)confirmacion["transactionState"]);
            Assert.Equal("TC", (string)confirmacion["payment_method_name"]);
            Assert.Equal("28", (string)confirmacion["bank_id"]);
        }

        [Fact]
        public async Task Kushki_AvisoDelServidorYRechazos()
        {
            string token = await Sitio.Token("recaudos", "Recaudos#2026");
            // Gateway 1 returns the Kushki init URL. The purchaseCode inside the decoded dataSend
            // is the idRecaudo that the server notice refers to.
            var proceso = await Pagar(token, 0, 1);
            Assert.EndsWith("Kushki/initProcessPayment", (string)proceso["url"]);
            string idRecaudo = Regex.Match(WebUtility.HtmlDecode((string)proceso["dataSend"]), "<purchaseCode>([^<]*)</purchaseCode>").Groups[1].Value;

            // The notice is signed as Sitio.Firmado does. A signed approved notice sets state 1, a
            // signed empty object gets 500, and an unsigned one gets 401.
            var aviso = await Sitio.Cliente.PostAsync("api/pms/GetConfirmKushkiPayment", Sitio.Firmado(new StringContent("{\"purchaseCode\":\"" + idRecaudo + "\",\"status\":\"approvedTransaction\",\"ticketNumber\":\"123456\"}", Encoding.UTF8, "application/json")));
            Assert.Equal(HttpStatusCode.OK, aviso.StatusCode);
            Assert.Equal(1, (int)(await Pms("GetDataConfirm", token, JsonConvert.SerializeObject(idRecaudo)))["paymentConfirmResponse"]["transactionState"]);
            Assert.Equal(HttpStatusCode.InternalServerError, (await Sitio.Cliente.PostAsync("api/pms/GetConfirmKushkiPayment", Sitio.Firmado(new StringContent("{}")))).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Sitio.Cliente.PostAsync("api/pms/GetConfirmKushkiPayment", new StringContent("{}"))).StatusCode);

            // A zero amount fails with the asserted message, and type 1 on gateway 0 also fails.
            var sinValor = await Pagar(token, 0, 0, 0);
            Assert.False((bool)sinValor["success"]);
            Assert.Equal("El valor a pagar debe ser mayor que cero", (string)sinValor["Message"]);
            Assert.False((bool)(await Pagar(token, 1, 0))["success"]);
        }

        [Fact]
        public async Task TestDB_GrabaYLeeCodigos()
        {
            // TestDB refuses a request without a token. With the admin token its string reply
            // starts with "100 de 100".
            Assert.Equal(HttpStatusCode.Unauthorized, (await Sitio.Post("api/pms/TestDB")).StatusCode);
            var respuesta = await Sitio.Post("api/pms/TestDB", null, await Sitio.Token());
            Assert.StartsWith("100 de 100", JsonConvert.DeserializeObject<string>(await respuesta.Content.ReadAsStringAsync()));
        }

        [Fact]
        public async Task SessionAuthorize_RechazaTokenReseteadoYRegistraElRequest()
        {
            // Creates a fresh user in the collections role through the admin forms and checks that
            // its token works. It then sets the reset flags on that user, so the same token is
            // refused afterwards.
            string admin = await Sitio.Token();
            var roles = (await Sitio.Json(await Sitio.Post("Administrator/GetRoles", new Dictionary<string, string> { { "RolesUser[0].Id", "x" } }, admin)))["lstRoles"];
            // The collections role id is looked up by name in the GetRoles list.
            string rolRecaudos = (string)roles.Single(r => (string)r["Name"] == "rol-recaudos")["Id"];
            string nombre = "r" + Guid.NewGuid().ToString("N").Substring(0, 6), hash = new PasswordHasher().HashPassword("Clave1");
            var usuario = new Dictionary<string, string> { { "UserName", nombre }, { "PasswordHash", hash }, { "RolesUser[0].Id", rolRecaudos }, { "ClientId", "Pagos" } };
            await Sitio.Post("Administrator/CreateUser", usuario, admin);
            string token = await Sitio.Token(nombre, "Clave1");
            Assert.True((bool)(await Pms("PaymentMethodsParams", token, ""))["success"]);

            // UpdateUser reposts the creation fields plus the user's Id, which is found by name in
            // GetUsers.
            usuario["Id"] = (string)(await Sitio.Json(await Sitio.Post("Administrator/GetUsers", null, admin)))["lstUsers"].Single(u => (string)u["UserName"] == nombre)["Id"];
            usuario["ResetToken"] = "true";
            usuario["iResetToken"] = "1";
            await Sitio.Post("Administrator/UpdateUser", usuario, admin);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Sitio.Post("api/pms/PaymentMethodsParams", null, token)).StatusCode);

            // Reads the site's log from the web project's App_Data, five directories above the
            // test output folder. The log must contain the request path and the logged successful
            // response.
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../PrileTia.Web.PaymentsServer/App_Data/log/site.log"));
            Assert.Contains("api/pms/PaymentMethodsParams", log);
            Assert.Contains("Response.:-->{\"success\":true,\"paymentMethodList\"", log);
        }
    }
}
