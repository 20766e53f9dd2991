// Part of the gateways' stand-in (Program.cs): Kushki's API as the site calls it (tokens, bank
// list, card charge, PSE start, PSE status), the script the checkout page loads, the bank page a
// PSE payer goes through, and Kushki's posts back to the site (card webhook to
// api/pms/GetConfirmKushkiPayment, PSE result to Kushki/ConfirmTransaction).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pasarelas
{
    public class TokenKushki
    {
        public string token;
        public string paymentMethod;
        public string cardNumber;
        public string bankId;
        public string callbackUrl;
        public bool usado;
        public string purchaseCode;
        public string status = "initializedTransaction";
        public string ticketNumber;
    }

    public static partial class Program
    {
        private static readonly ConcurrentDictionary<string, TokenKushki> _tokens = new ConcurrentDictionary<string, TokenKushki>();

        private static readonly Banco[] _bancos =
        {
            new Banco { code = "1022", name = "BANCO DE PRUEBAS" },
            new Banco { code = "1007", name = "BANCO DE BOGOTA PRUEBAS" }
        };

        private static string SitioUrl { get { return _args[1]; } }
        private static string IdPublico { get { return _args[2]; } }
        private static string IdPrivado { get { return _args[3]; } }

        private static void Kushki(HttpListenerContext contexto, string[] ruta)
        {
            var request = contexto.Request;
            string accion = string.Join("/", ruta, 1, ruta.Length - 1);
            if (accion == "kushki.js")
            {
                Responder(contexto, 200, "application/javascript", Script(request.Url.GetLeftPart(UriPartial.Authority)));
                return;
            }
            if (accion.StartsWith("banco/"))
            {
                Banco(contexto, ruta);
                return;
            }

            bool privado = accion == "card/charges" || accion == "transfer/init";
            if (request.Headers[privado ? "Private-Merchant-Id" : "Public-Merchant-Id"] != (privado ? IdPrivado : IdPublico))
            {
                Json(contexto, 401, new { code = "K004", message = "Id de comercio no valido" });
                return;
            }

            if (accion == "tokens" && request.HttpMethod == "POST")
            {
                var datos = JObject.Parse(Cuerpo(request));
                var token = new TokenKushki
                {
                    token = Guid.NewGuid().ToString("N"), paymentMethod = (string)datos["paymentMethod"], cardNumber = (string)datos["cardNumber"],
                    bankId = (string)datos["bankId"], callbackUrl = (string)datos["callbackUrl"]
                };
                _tokens[token.token] = token;
                Json(contexto, 201, new { token = token.token });
            }
            else if (accion == "banks")
                Json(contexto, 200, _bancos);
            else if (accion == "card/charges" && request.HttpMethod == "POST")
                Cobrar(contexto, JObject.Parse(Cuerpo(request)));
            else if (accion == "transfer/init" && request.HttpMethod == "POST")
                IniciarPse(contexto, JObject.Parse(Cuerpo(request)));
            else if (accion.StartsWith("transfer/status/") && _tokens.TryGetValue(ruta[ruta.Length - 1], out TokenKushki pse))
                Json(contexto, 200, new { ticketNumber = pse.ticketNumber, status = pse.status });
            else
                Json(contexto, 404, new { code = "K404", message = "No existe" });
        }

        private static TokenKushki TomarToken(JObject datos, string medio)
        {
            if (!_tokens.TryGetValue((string)datos["Token"] ?? string.Empty, out TokenKushki token) || token.usado || token.paymentMethod != medio)
                return null;
            token.usado = true;
            token.purchaseCode = (string)datos["PurchaseCode"];
            return token;
        }

        /// <summary>A card ending in 0002 is declined; Kushki then tells the site by its webhook.</summary>
        private static void Cobrar(HttpListenerContext contexto, JObject datos)
        {
            var token = TomarToken(datos, "credit-card");
            if (token == null)
            {
                Json(contexto, 400, new { code = "K001", message = "Token no valido" });
                return;
            }
            bool aprobado = !(token.cardNumber ?? string.Empty).EndsWith("0002");
            token.status = aprobado ? "approvedTransaction" : "declinedTransaction";
            token.ticketNumber = aprobado ? NuevoNumero() : null;
            _http.PostAsync(SitioUrl + "api/pms/GetConfirmKushkiPayment", Firmar(new StringContent(JsonConvert.SerializeObject(new { purchaseCode = token.purchaseCode, status = token.status, ticketNumber = token.ticketNumber, code = aprobado ? null : "K006" }), Encoding.UTF8, "application/json"))).Wait();
            if (aprobado)
                Json(contexto, 201, new { ticketNumber = token.ticketNumber });
            else
                Json(contexto, 402, new { code = "K006", message = "Transaccion declinada" });
        }

        private static void IniciarPse(HttpListenerContext contexto, JObject datos)
        {
            var token = TomarToken(datos, "transfer");
            if (token == null || string.IsNullOrEmpty(token.bankId))
            {
                Json(contexto, 400, new { code = "K001", message = "Token no valido" });
                return;
            }
            string autoridad = contexto.Request.Url.GetLeftPart(UriPartial.Authority);
            Json(contexto, 201, new { redirectUrl = autoridad + "/kushki/banco/" + token.token, trazabilityCode = NuevoNumero() });
        }

        /// <summary>The bank's page: the payer approves or declines; Kushki posts the result to the site, then the payer goes back.</summary>
        private static void Banco(HttpListenerContext contexto, string[] ruta)
        {
            if (!_tokens.TryGetValue(ruta[2], out TokenKushki token))
            {
                Responder(contexto, 404, "text/plain", "No existe la transaccion");
                return;
            }
            if (ruta.Length == 3)
            {
                string boton(string decision) => string.Format("<form method=\"post\" action=\"/kushki/banco/{0}/resolver\"><input type=\"hidden\" name=\"decision\" value=\"{1}\"/><input type=\"submit\" value=\"{1}\"/></form>", token.token, decision);
                Responder(contexto, 200, "text/html", "<html><body><h2>Banco " + HttpUtility.HtmlEncode(token.bankId) + "</h2>" + boton("APROBAR") + boton("RECHAZAR") + "</body></html>");
                return;
            }

            bool aprobado = Form(contexto.Request)["decision"] == "APROBAR";
            token.status = aprobado ? "approvedTransaction" : "declinedTransaction";
            token.ticketNumber = NuevoNumero();
            var aviso = new Dictionary<string, string>
            {
                { "token", token.token }, { "status", token.status }, { "transactionCycle", "1" },
                { "created", DateTime.Now.ToString("s") }, { "bankId", token.bankId }, { "returnCode", aprobado ? "00" : "05" }
            };
            _http.PostAsync(SitioUrl + "Kushki/ConfirmTransaction", Firmar(new FormUrlEncodedContent(aviso))).Wait();
            contexto.Response.Redirect(token.callbackUrl + "?token=" + token.token);
            contexto.Response.Close();
        }

        /// <summary>Kushki signs its posts to the site: X-Kushki-Signature is the lowercase hex HMAC-SHA256, keyed with the private merchant id, of the body, a dot and X-Kushki-Id.</summary>
        private static HttpContent Firmar(HttpContent contenido)
        {
            string id = NuevoNumero();
            using (var hmac = new HMACSHA256(Encoding.ASCII.GetBytes(IdPrivado)))
            {
                byte[] firma = hmac.ComputeHash(Encoding.ASCII.GetBytes(contenido.ReadAsStringAsync().Result + "." + id));
                contenido.Headers.Add("X-Kushki-Id", id);
                contenido.Headers.Add("X-Kushki-Signature", BitConverter.ToString(firma).Replace("-", string.Empty).ToLowerInvariant());
            }
            return contenido;
        }

        private static string NuevoNumero()
        {
            lock (_azar)
                return _azar.Next(100000000, 999999999).ToString();
        }

        private static void Json(HttpListenerContext contexto, int estado, object cuerpo)
        {
            Responder(contexto, estado, "application/json", JsonConvert.SerializeObject(cuerpo));
        }

        /// <summary>KushkiBox.init(opciones): fills the bank list, gets a token for the payer's data and posts the checkout form with it.</summary>
        private static string Script(string autoridad)
        {
            return @"var KushkiBox = {
  init: function (o) {
    function el(id) { return document.getElementById(id); }
    function pedir(metodo, url, cuerpo, listo) {
      var x = new XMLHttpRequest();
      x.open(metodo, url);
      x.setRequestHeader('Public-Merchant-Id', o.merchantId);
      x.setRequestHeader('Content-Type', 'application/json');
      x.onload = function () { listo(JSON.parse(x.responseText)); };
      x.send(cuerpo ? JSON.stringify(cuerpo) : null);
    }
    if (o.paymentMethod === 'transfer') {
      pedir('GET', '" + autoridad + @"/kushki/banks', null, function (bancos) {
        bancos.forEach(function (b) { var op = document.createElement('option'); op.value = b.code; op.text = b.name; el('bankId').add(op); });
      });
    }
    el(o.button).onclick = function () {
      pedir('POST', o.tokenUrl, {
        paymentMethod: o.paymentMethod, amount: o.amount, currency: o.currency, callbackUrl: o.callbackUrl,
        cardNumber: el('cardNumber') ? el('cardNumber').value : null, bankId: el('bankId') ? el('bankId').value : null
      }, function (r) {
        if (r.token) { el('kushkiToken').value = r.token; el(o.form).submit(); } else { alert(r.message); }
      });
    };
  }
};
";
        }
    }
}
