/*
 * Three gateways built on PaymentGateway. Each names itself and reads its URLs from appSettings,
 * and ACH and Kushki also turn the gateway's result into changes on the stored Pago through
 * RepositoryPagos. Kushki results, whether posted by Kushki or fetched by ConsultarEstado, all end
 * in Liquidar. Liquidar maps the text status to a numeric Estado and saves the payment.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using SM.AdminPasarelas.DAO.Repositorios;
using SM.AdminPasarelas.DTOs;
using SM.AdminPasarelas.Helpers;
using SM.AdminPasarelas.Model;
using SM.AdminPasarelas.Services;

namespace SM.AdminPasarelas.Proveedores
{
    /// <summary>PSE payments through ACH; ACH calls back with the result (api/pms/GetConfirmPayment).</summary>
    public class ACHPayment : PaymentGateway
    {
        protected override PaymentMethod Pasarela
        {
            get { return PaymentMethod.ACH; }
        }

        protected override string UrlPago
        {
            // A missing appSettings key yields null.
            get { return ConfigurationManager.AppSettings["AchUrlPago"]; }
        }

        protected override string UrlEstado
        {
            get { return ConfigurationManager.AppSettings["AchUrlEstado"]; }
        }

        /// <summary>The ACH callback's query string: idRecaudo, estado, cus, banco, codBanco.</summary>
        public void GetPaymentProcessConfirm(Dictionary<string, string> queryString)
        {
            using (var repositorio = new RepositoryPagos())
            {
                // The idRecaudo and estado keys are required, because the indexer throws
                // KeyNotFoundException when they are absent. cus, banco and codBanco are read with
                // TryGetValue and become null when absent.
                var pago = repositorio.GetPago(queryString["idRecaudo"]);
                pago.Estado = CodigoEstado(queryString["estado"]);
                pago.Mensaje = queryString["estado"];
                // This is the server's local time when the callback arrives, not a time sent by
                // ACH.
                pago.FechaTransaccion = DateTime.Now;
                queryString.TryGetValue("cus", out string cus);
                queryString.TryGetValue("banco", out string banco);
                queryString.TryGetValue("codBanco", out string codBanco);
                pago.CodAut = cus;
                pago.Banco = banco;
                pago.CodBanco = codBanco;
                repositorio.Pagos.Actualizar(pago);
            }
        }
    }

    /// <summary>Card payments through PAGO, whose result is asked of the gateway.</summary>
    public class PagoPayment : PaymentGateway
    {
        protected override PaymentMethod Pasarela
        {
            get { return PaymentMethod.PAGO; }
        }

        protected override string UrlPago
        {
            get { return ConfigurationManager.AppSettings["PagoUrlPago"]; }
        }

        protected override string UrlEstado
        {
            get { return ConfigurationManager.AppSettings["PagoUrlEstado"]; }
        }
    }

    /// <summary>
    /// PSE and card payments through the Kushki checkout of this site (Kushki/initProcessPayment),
    /// which gets KushkiData as XML; Kushki posts the result to api/pms/GetConfirmKushkiPayment.
    /// </summary>
    public class KushkiPayment : PaymentGateway
    {
        protected override PaymentMethod Pasarela
        {
            get { return PaymentMethod.KUSHKI; }
        }

        protected override string UrlPago
        {
            get { return ConfigurationManager.AppSettings["KushkiUrlInitProcess"]; }
        }

        protected override string XmlPago(PaymentDataModel datos)
        {
            // A total of 119 with IVA 19 sends subTotalAmount 100. Both card kinds are sent as
            // TARJETACREDITO, and token stays unset.
            return Xml(new KushkiData
            {
                commerceName = datos.CommerceName,
                additionalObservations = datos.Description,
                purchaseData = new KushkiPurchaseData
                {
                    totalAmount = datos.TotalAmount, iva = datos.Iva, subTotalAmount = datos.TotalAmount - datos.Iva,
                    currencyCode = datos.Currency, purchaseCode = datos.IdRecaudo
                },
                typePaymentMethod = datos.TypePaymentMethod == TypePaymentMethod.Electronico ? TypePaymentMethod.Electronico : TypePaymentMethod.TARJETACREDITO,
                urlResponse = datos.UrlResponse,
                urlConfirm = datos.UrlConfirm
            });
        }

        /// <summary>Kushki's post: JSON with purchaseCode (the idRecaudo), status, ticketNumber and, for PSE, bankId.</summary>
        public void GetPaymentProcessConfirm(string body)
        {
            // Invalid JSON throws here, before any database access.
            var aviso = JObject.Parse(body);
            // A missing or null purchaseCode casts to null and is turned into an
            // ArgumentException.
            string idRecaudo = (string)aviso["purchaseCode"] ?? throw new ArgumentException("Falta purchaseCode");
            using (var repositorio = new RepositoryPagos())
                Liquidar(repositorio, idRecaudo, (string)aviso["status"], (string)aviso["ticketNumber"], (string)aviso["bankId"], (string)aviso["ticketNumber"], (string)aviso["code"], DateTime.Now);
        }

        /// <summary>Asks Kushki for the status of the payment's last PSE token; without one it stays as stored.</summary>
        protected override void ConsultarEstado(RepositoryPagos repositorio, Pago pago)
        {
            var respuesta = new KushkiServices().GetKushkiDataResponseDTOByIdRecaudo(pago.IdRecaudo);
            // No stored answer means there is no token to ask about, so the payment is left as it
            // is.
            if (respuesta == null)
                return;

            var http = new HttpRequestMessage(HttpMethod.Get, ConfigurationManager.AppSettings["KushkiGetStatus"] + respuesta.token);
            http.Headers.Add("Public-Merchant-Id", ConfigurationManager.AppSettings["KushkiPublicMerchantId"]);
            // Blocks on both the send and the read; a failed request surfaces as an
            // AggregateException.
            var estado = JObject.Parse(Http.SendAsync(http).Result.Content.ReadAsStringAsync().Result);
            // Since Liquidar keeps codAut ?? cus, the stored trazabilityCode becomes CodAut only
            // when the status carries no ticketNumber.
            Liquidar(repositorio, pago.IdRecaudo, (string)estado["status"], respuesta.trazabilityCode, respuesta.bankId, (string)estado["ticketNumber"], respuesta.code, DateTime.Now);
        }

        /// <summary>Settles a payment from a Kushki status: approved… gives 1, declined… or rejected… 2, else pending.</summary>
        internal static void Liquidar(RepositoryPagos repositorio, string idRecaudo, string status, string cus, string bankId, string codAut, string codRespuesta, DateTime? fecha)
        {
            var pago = repositorio.GetPago(idRecaudo);
            // A null status becomes empty. APPROVED lowercases to approved and gives 1, DECLINED
            // gives 2, and PENDING or empty gives Pendiente.
            string estado = (status ?? string.Empty).ToLowerInvariant();
            // The || operator binds tighter than ?:, so this reads approv ? 1 : ((declin ||
            // reject) ? 2 : Pendiente).
            pago.Estado = estado.StartsWith("approv") ? 1 : estado.StartsWith("declin") || estado.StartsWith("reject") ? 2 : PaymentResponse.Pendiente;
            // Mensaje keeps the status as Kushki sent it, in its original case.
            pago.Mensaje = status;
            pago.FechaTransaccion = fecha;
            pago.CodBanco = bankId;
            pago.CodAut = codAut ?? cus;
            pago.CodRespuesta = codRespuesta;
            repositorio.Pagos.Actualizar(pago);
        }
    }
}
