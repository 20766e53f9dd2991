/*
 * Shapes the payment data passed between the commerce, the gateways and the stored Pago records.
 * PaymentResponse is built from a stored Pago and holds three parts: the status code, the request
 * (kept as JSON in Pago.Datos and read back as a PaymentDataModel) and the gateway's result
 * fields. Its public constructor loads the Pago through RepositoryPagos, which throws when the
 * collection id is unknown.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SM.AdminPasarelas.DAO.Repositorios;
using SM.AdminPasarelas.DTOs;
using SM.AdminPasarelas.Helpers;

namespace SM.AdminPasarelas.Model
{
    /// <summary>A payment as the commerce asks for it (body of api/pms/ProcessPayment).</summary>
    public class PaymentDataModel
    {
        public string IdRecaudo { get; set; }
        public string PurchaseId { get; set; }
        public List<string> ReferenciasPago { get; set; }
        public string Description { get; set; }
        public string ipAddress { get; set; }
        public TypePaymentMethod TypePaymentMethod { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public string CommerceName { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal Iva { get; set; }
        public string Currency { get; set; }
        /// <summary>Where the payer's browser goes back to when the payment ends.</summary>
        public string UrlResponse { get; set; }
        /// <summary>Where the commerce hears of the result.</summary>
        public string UrlConfirm { get; set; }
    }

    /// <summary>Where to send the payer (an http URL, else the gateway's refusal) and what to post there.</summary>
    public class PaymentRequest
    {
        public string EndPoint { get; set; }
        public string XmlData { get; set; }
    }

    public class PaymentStatus
    {
        /// <summary>1 approved, 2 declined, 7 still to be confirmed with the gateway.</summary>
        public int cod_estado { get; set; }
    }

    public class PaymentResult
    {
        public string message { get; set; }
        public DateTime date_transaction { get; set; }
        public string franchise { get; set; }
        public string bank_name { get; set; }
        public string bank_code { get; set; }
        /// <summary>The gateway's authorization number (0 when it gave none).</summary>
        public long cod_aut { get; set; }
        public string cod_respuesta { get; set; }
    }

    /// <summary>The stored payment with this collection id (idRecaudo).</summary>
    public class PaymentResponse
    {
        /// <summary>
        /// Status code for a payment still to be confirmed with the gateway, the same 7 that
        /// PaymentStatus.cod_estado uses.
        /// </summary>
        public const int Pendiente = 7;

        /// <summary>
        /// Chains to the Pago constructor after the payment is read, so an unknown idRecaudo raises
        /// GetPago's ArgumentException before any field is set.
        /// </summary>
        public PaymentResponse(string idRecaudo) : this(LeerPago(idRecaudo))
        {
        }

        internal PaymentResponse(Pago pago)
        {
            paymentStatus = new PaymentStatus { cod_estado = pago.Estado };
            // Datos is read as the JSON of a PaymentDataModel, and by Newtonsoft's default any key
            // that matches no property is skipped.
            paymentData = JsonConvert.DeserializeObject<PaymentDataModel>(pago.Datos);
            paymentResult = new PaymentResult
            {
                message = pago.Mensaje,
                date_transaction = pago.FechaTransaccion ?? DateTime.MinValue,
                franchise = pago.Franquicia,
                bank_name = pago.Banco,
                bank_code = pago.CodBanco,
                cod_aut = long.TryParse(pago.CodAut, out long codAut) ? codAut : 0,
                cod_respuesta = pago.CodRespuesta
            };
        }

        public PaymentStatus paymentStatus { get; set; }
        public PaymentDataModel paymentData { get; set; }
        public PaymentResult paymentResult { get; set; }

        private static Pago LeerPago(string idRecaudo)
        {
            // The repository is disposed as soon as GetPago returns, so the caller uses the Pago
            // after its repository is gone.
            using (var repositorio = new RepositoryPagos())
                return repositorio.GetPago(idRecaudo);
        }
    }

    public class PaymentConfirmResponse
    {
        public string idRecaudo { get; set; }
        public int transactionState { get; set; }
        public string message { get; set; }
        public string reference_sale { get; set; }
        public string reference_pol { get; set; }
        public string payment_method_name { get; set; }
        public DateTime date { get; set; }
        public string pse_bank { get; set; }
        public string bank_id { get; set; }
        public string fecProc { get; set; }
        public string cod_pse { get; set; }
        public string codRespuesta { get; set; }
    }
}
