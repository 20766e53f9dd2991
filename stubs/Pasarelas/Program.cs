// Stand-in for the payment gateways' servers (ACH for PSE, PAGO for cards), which can't be had
// here: a payment page that takes the site's posted payment, lets the payer choose the bank (ACH)
// or the card brand (PAGO) and approve or decline it,
// calls ACH's confirmation back to the site and sends the payer to the commerce; and a status
// query. Kushki.cs adds Kushki's API and pages; Comercio.cs a commerce that takes confirmations.
// Usage: Pasarelas.exe PORT SITE_URL PUBLIC_MERCHANT_ID PRIVATE_MERCHANT_ID (listens on 127.0.0.1).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Pasarelas
{
    public class Pago
    {
        public string idRecaudo;
        public decimal valor;
        public string descripcion;
        public string urlRespuesta;
        public string urlConfirmacion;
        public string estado = "PENDIENTE";
        public string mensaje = "Pendiente";
        public string cus;
        public string banco;
        public string codBanco;
        public string franquicia;
        public string codAut;
        public string codRespuesta;
        public DateTime? fecha;
    }

    public class Banco
    {
        public string code;
        public string name;
    }

    public static partial class Program
    {
        private static readonly ConcurrentDictionary<string, Pago> _pagos = new ConcurrentDictionary<string, Pago>();
        private static readonly HttpClient _http = new HttpClient();
        private static readonly Random _azar = new Random();
        private static readonly string[] _franquicias = { "VISA", "MASTERCARD", "AMEX" };

        private static string[] _args;

        public static void Main(string[] args)
        {
            _args = args;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            while (true)
            {
                var contexto = listener.GetContext();
                Task.Run(() => Atender(contexto));
            }
        }

        private static void Atender(HttpListenerContext contexto)
        {
            try
            {
                // Each answer closes its connection, so no client reuses one the listener has dropped.
                contexto.Response.KeepAlive = false;
                string[] ruta = contexto.Request.Url.AbsolutePath.Trim('/').Split('/');
                string pasarela = ruta[0], accion = ruta.Length > 1 ? ruta[1] : string.Empty;
                contexto.Response.AddHeader("Access-Control-Allow-Origin", "*");
                if (contexto.Request.HttpMethod == "OPTIONS")
                {
                    contexto.Response.AddHeader("Access-Control-Allow-Headers", contexto.Request.Headers["Access-Control-Request-Headers"] ?? "*");
                    contexto.Response.AddHeader("Access-Control-Allow-Methods", "GET, POST");
                    Responder(contexto, 200, "text/plain", string.Empty);
                }
                else if (pasarela == "kushki")
                    Kushki(contexto, ruta);
                else if (pasarela == "comercio")
                    Comercio(contexto, accion);
                else if ((pasarela == "ach" || pasarela == "pago") && accion == "pago" && contexto.Request.HttpMethod == "POST")
                    RecibirPago(contexto, pasarela);
                else if ((pasarela == "ach" || pasarela == "pago") && accion == "resolver" && contexto.Request.HttpMethod == "POST")
                    Resolver(contexto, pasarela);
                else if ((pasarela == "ach" || pasarela == "pago") && accion == "estado")
                    Estado(contexto);
                else
                    Responder(contexto, 404, "text/plain", "No existe");
            }
            catch (Exception ex)
            {
                Responder(contexto, 400, "text/plain", ex.Message);
            }
        }

        private static string Cuerpo(HttpListenerRequest request)
        {
            using (var lector = new StreamReader(request.InputStream, Encoding.UTF8))
                return lector.ReadToEnd();
        }

        private static Dictionary<string, string> Form(HttpListenerRequest request)
        {
            var campos = HttpUtility.ParseQueryString(Cuerpo(request));
            var resultado = new Dictionary<string, string>();
            foreach (string clave in campos)
                resultado[clave] = campos[clave];
            return resultado;
        }

        /// <summary>The site posts form field "data": the payment as XML (PagoPasarela).</summary>
        private static void RecibirPago(HttpListenerContext contexto, string pasarela)
        {
            var xml = XElement.Parse(Form(contexto.Request)["data"]);
            var pago = new Pago
            {
                idRecaudo = (string)xml.Element("IdRecaudo"),
                valor = (decimal)xml.Element("Valor"),
                descripcion = (string)xml.Element("Descripcion"),
                urlRespuesta = (string)xml.Element("UrlRespuesta"),
                urlConfirmacion = (string)xml.Element("UrlConfirmacion")
            };
            if (string.IsNullOrEmpty(pago.idRecaudo) || pago.valor <= 0)
                throw new ArgumentException("Pago no valido");
            _pagos[pago.idRecaudo] = pago;

            // The payer picks the bank (ACH) or the card brand (PAGO) and approves or declines.
            string opciones = pasarela == "ach"
                ? "<select name=\"codBanco\">" + string.Concat(Array.ConvertAll(_bancos, b => "<option value=\"" + b.code + "\">" + b.name + "</option>")) + "</select>"
                : "<select name=\"franquicia\">" + string.Concat(Array.ConvertAll(_franquicias, f => "<option value=\"" + f + "\">" + f + "</option>")) + "</select>";
            Responder(contexto, 200, "text/html", string.Format("<html><body><h2>{0}</h2><p>{1}</p><p>Valor: {2}</p><form method=\"post\" action=\"/{3}/resolver\"><input type=\"hidden\" name=\"idRecaudo\" value=\"{4}\"/>{5}<input type=\"submit\" name=\"decision\" value=\"APROBADO\"/><input type=\"submit\" name=\"decision\" value=\"RECHAZADO\"/></form></body></html>",
                pasarela.ToUpper(), HttpUtility.HtmlEncode(pago.descripcion), pago.valor, pasarela, HttpUtility.HtmlAttributeEncode(pago.idRecaudo), opciones));
        }

        /// <summary>The payer's decision; ACH tells the site at once, PAGO waits to be asked.</summary>
        private static void Resolver(HttpListenerContext contexto, string pasarela)
        {
            var form = Form(contexto.Request);
            if (!_pagos.TryGetValue(form["idRecaudo"], out Pago pago))
            {
                Responder(contexto, 404, "text/plain", "No existe el pago");
                return;
            }
            form.TryGetValue("codBanco", out string codBanco);
            form.TryGetValue("franquicia", out string franquicia);
            Banco banco = Array.Find(_bancos, b => b.code == codBanco);
            if (pasarela == "ach" ? banco == null : Array.IndexOf(_franquicias, franquicia) < 0)
                throw new ArgumentException(pasarela == "ach" ? "Banco no valido" : "Franquicia no valida");
            bool aprobado = form["decision"] == "APROBADO";
            pago.estado = aprobado ? "APROBADO" : "RECHAZADO";
            pago.mensaje = aprobado ? "Transaccion aprobada" : "Transaccion rechazada";
            pago.fecha = DateTime.Now;
            pago.codRespuesta = aprobado ? "00" : "05";
            lock (_azar)
            {
                pago.cus = _azar.Next(10000000, 99999999).ToString();
                pago.codAut = aprobado ? _azar.Next(100000, 999999).ToString() : null;
            }
            if (pasarela == "ach")
            {
                pago.banco = banco.name;
                pago.codBanco = banco.code;
                string url = pago.urlConfirmacion + "?idRecaudo=" + Uri.EscapeDataString(pago.idRecaudo) + "&estado=" + pago.estado + "&cus=" + pago.cus + "&banco=" + Uri.EscapeDataString(pago.banco) + "&codBanco=" + pago.codBanco;
                _http.GetAsync(url).Result.EnsureSuccessStatusCode();
            }
            else
                pago.franquicia = franquicia;

            contexto.Response.Redirect(pago.urlRespuesta + (pago.urlRespuesta.Contains("?") ? "&" : "?") + "idRecaudo=" + Uri.EscapeDataString(pago.idRecaudo));
            contexto.Response.Close();
        }

        private static void Estado(HttpListenerContext contexto)
        {
            if (!_pagos.TryGetValue(contexto.Request.QueryString["idRecaudo"] ?? string.Empty, out Pago pago))
                Responder(contexto, 404, "application/json", "{\"mensaje\":\"No existe el pago\"}");
            else
                Responder(contexto, 200, "application/json", JsonConvert.SerializeObject(pago));
        }

        private static void Responder(HttpListenerContext contexto, int estado, string tipo, string cuerpo)
        {
            byte[] datos = Encoding.UTF8.GetBytes(cuerpo);
            contexto.Response.StatusCode = estado;
            contexto.Response.ContentType = tipo + "; charset=utf-8";
            contexto.Response.OutputStream.Write(datos, 0, datos.Length);
            contexto.Response.Close();
        }
    }
}
