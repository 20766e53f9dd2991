/*
 * Registers a payment as pending, gives the payer's browser the XML for a gateway's payment page,
 * and later settles the payment from the gateway's status answer. PaymentProcess stores the
 * request as a Pago under a fresh IdRecaudo and answers with UrlPago and the encoded XML built by
 * XmlPago and Xml. PaymentProcessConfirm reloads that Pago, lets ConsultarEstado overwrite and
 * save its state and bank fields, then maps it through Confirmacion. ConsultarEstado queries
 * UrlEstado, which is null unless a subclass overrides it.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Web;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Xml;
using SM.AdminPasarelas.DAO.Repositorios;
using SM.AdminPasarelas.DTOs;
using SM.AdminPasarelas.Helpers;
using SM.AdminPasarelas.Model;

namespace SM.AdminPasarelas.Proveedores
{
    /// <summary>What a gateway's payment page receives (form field "data", as XML).</summary>
    [XmlRoot("PagoPasarela")]
    public class SolicitudPasarela
    {
        public string IdRecaudo { get; set; }
        public decimal Valor { get; set; }
        public string Descripcion { get; set; }
        public string UrlRespuesta { get; set; }
        public string UrlConfirmacion { get; set; }
    }

    /// <summary>
    /// A payment gateway: it registers a payment as pending (state 7), sends the payer to its
    /// payment page, and settles the payment when the gateway answers or is asked.
    /// </summary>
    public abstract class PaymentGateway
    {
        /// <summary>
        /// Static, so every gateway instance and request shares one client and its connections; a
        /// call slower than 30 seconds is cancelled, which ConsultarEstado's .Result surfaces as an
        /// AggregateException.
        /// </summary>
        protected static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        protected abstract PaymentMethod Pasarela { get; }

        /// <summary>The payment page; settings name it.</summary>
        protected abstract string UrlPago { get; }

        /// <summary>Where the gateway answers a payment's state; settings name it.</summary>
        protected virtual string UrlEstado
        {
            get { return null; }
        }

        public PaymentRequest PaymentProcess(PaymentDataModel datos)
        {
            // A zero or negative total returns before anything is stored; the error text travels
            // in EndPoint and XmlData stays null.
            if (datos.TotalAmount <= 0)
                return new PaymentRequest { EndPoint = "El valor a pagar debe ser mayor que cero" };

            // The id is written into datos before it is serialized, so the stored JSON and the XML
            // carry the same value; the "N" format gives 32 hex digits without dashes.
            datos.IdRecaudo = Guid.NewGuid().ToString("N");
            using (var repositorio = new RepositoryPagos())
            {
                repositorio.Pagos.Insertar(new Pago
                {
                    IdRecaudo = datos.IdRecaudo, Pasarela = Pasarela.ToString(), TipoMedio = datos.TypePaymentMethod.ToString(),
                    Datos = JsonConvert.SerializeObject(datos), Estado = PaymentResponse.Pendiente, Mensaje = "Pendiente"
                });
            }
            // HtmlAttributeEncode escapes quotes, '<' and '&' so the XML can sit inside an HTML
            // attribute such as a form field's value.
            return new PaymentRequest { EndPoint = UrlPago, XmlData = HttpUtility.HtmlAttributeEncode(XmlPago(datos)) };
        }

        /// <summary>
        /// Every gateway gets the same appSettings confirmation URL; if the setting is missing, its
        /// null element is left out of the XML. Example: Valor 1500.50 serializes as
        /// &lt;Valor&gt;1500.50&lt;/Valor&gt;.
        /// </summary>
        protected virtual string XmlPago(PaymentDataModel datos)
        {
            return Xml(new SolicitudPasarela
            {
                IdRecaudo = datos.IdRecaudo, Valor = datos.TotalAmount, Descripcion = datos.Description,
                UrlRespuesta = datos.UrlResponse, UrlConfirmacion = ConfigurationManager.AppSettings["AchUrlConfirmacion"]
            });
        }

        /// <summary>The object as XML, without declaration or namespaces.</summary>
        protected static string Xml(object objeto)
        {
            var texto = new StringWriter();
            var espacios = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding its
            // default xmlns:xsi and xmlns:xsd attributes to the root.
            espacios.Add(string.Empty, string.Empty);
            // Disposing the writer flushes it, so ToString is read only after the using ends; read
            // earlier, buffered output could be missing.
            using (var escritor = XmlWriter.Create(texto, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XmlSerializer(objeto.GetType()).Serialize(escritor, objeto, espacios);
            return texto.ToString();
        }

        /// <summary>The voucher: the stored payment.</summary>
        public object GetResultProcess(string idRecaudo)
        {
            return new PaymentResponse(idRecaudo);
        }

        /// <summary>Asks the gateway for the payment's state, stores it and answers with it.</summary>
        public PaymentConfirmResponse PaymentProcessConfirm(string idRecaudo)
        {
            using (var repositorio = new RepositoryPagos())
            {
                var pago = repositorio.GetPago(idRecaudo);
                ConsultarEstado(repositorio, pago);
                return Confirmacion(new PaymentResponse(pago));
            }
        }

        /// <summary>GET {status URL}?idRecaudo= answers the gateway's record of the payment as JSON.</summary>
        protected virtual void ConsultarEstado(RepositoryPagos repositorio, Pago pago)
        {
            // Blocks on .Result; a network failure, timeout or non-JSON body throws before any
            // field changes, and nothing is saved. Fields missing from the answer become null
            // (string and DateTime? casts of an absent token give null) and overwrite earlier
            // values; codAut falls back to cus.
            var estado = JObject.Parse(Http.GetStringAsync(UrlEstado + "?idRecaudo=" + Uri.EscapeDataString(pago.IdRecaudo)).Result);
            pago.Estado = CodigoEstado((string)estado["estado"]);
            pago.Mensaje = (string)estado["mensaje"];
            pago.FechaTransaccion = (DateTime?)estado["fecha"];
            pago.Franquicia = (string)estado["franquicia"];
            pago.Banco = (string)estado["banco"];
            pago.CodBanco = (string)estado["codBanco"];
            pago.CodAut = (string)estado["codAut"] ?? (string)estado["cus"];
            pago.CodRespuesta = (string)estado["codRespuesta"];
            repositorio.Pagos.Actualizar(pago);
        }

        /// <summary>APROBADO gives 1, RECHAZADO 2, anything else stays pending (7).</summary>
        protected static int CodigoEstado(string estado)
        {
            // Matching ignores case: "aprobado" gives 1, while null becomes "" and stays pending,
            // as does any unknown word such as "PENDIENTE".
            switch ((estado ?? string.Empty).ToUpperInvariant())
            {
                case "APROBADO": return 1;
                case "RECHAZADO": return 2;
                default: return PaymentResponse.Pendiente;
            }
        }

        internal static PaymentConfirmResponse Confirmacion(PaymentResponse respuesta)
        {
            bool tarjeta = respuesta.paymentData.TypePaymentMethod != TypePaymentMethod.Electronico;
            var referencias = respuesta.paymentData.ReferenciasPago;
            // Any method other than Electronico counts as a card. reference_sale takes the second
            // reference when there are two or more (["A","B","C"] gives "B"), the only one when
            // there is one, else PurchaseId. A card's bank_id is "10" only for franchise exactly
            // "VISA" (case-sensitive) and "28" otherwise, null included. fecProc puts the day
            // first with a 24-hour clock, and its '/' and ':' follow the current culture's
            // separators.
            return new PaymentConfirmResponse
            {
                idRecaudo = respuesta.paymentData.IdRecaudo,
                transactionState = respuesta.paymentStatus.cod_estado,
                message = respuesta.paymentResult.message,
                reference_sale = referencias != null && referencias.Count > 1 ? referencias[1] : referencias != null && referencias.Count == 1 ? referencias[0] : respuesta.paymentData.PurchaseId,
                reference_pol = respuesta.paymentData.IdRecaudo,
                payment_method_name = tarjeta ? "TC" : "PSE",
                date = respuesta.paymentResult.date_transaction,
                pse_bank = tarjeta ? respuesta.paymentResult.franchise : respuesta.paymentResult.bank_name,
                bank_id = tarjeta ? (respuesta.paymentResult.franchise == "VISA" ? "10" : "28") : respuesta.paymentResult.bank_code,
                fecProc = respuesta.paymentResult.date_transaction.ToString("dd/MM/yyyy HH:mm:ss"),
                cod_pse = respuesta.paymentResult.cod_aut.ToString(),
                codRespuesta = respuesta.paymentResult.cod_respuesta
            };
        }
    }
}
