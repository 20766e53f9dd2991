/*
 * Types for the payment flow. Pago and the two Kushki DTOs are NHibernate entities, which is why
 * their members are virtual: lazy proxies can then override them. KushkiData and
 * KushkiPurchaseData carry the checkout's XML. KushkiDataRequestDTO is copied from a KushkiData,
 * turning the checkout token into its key and the purchase code into its idRecaudo.
 */
using System;
using System.Xml.Serialization;
using SM.AdminPasarelas.Helpers;

namespace SM.AdminPasarelas.DTOs
{
    /// <summary>A payment kept in the database (table Pagos), with the gateway's answer once it comes.</summary>
    public class Pago
    {
        public virtual string IdRecaudo { get; set; }
        public virtual string Pasarela { get; set; }
        public virtual string TipoMedio { get; set; }
        /// <summary>The PaymentDataModel as JSON.</summary>
        public virtual string Datos { get; set; }
        /// <summary>
        /// Liquidar stores 1 for approved, 2 for declined or rejected and PaymentResponse.Pendiente
        /// otherwise; ACH results go through CodigoEstado.
        /// </summary>
        public virtual int Estado { get; set; }
        public virtual string Mensaje { get; set; }
        /// <summary>
        /// Set to the server's local time when ACH or Kushki reports a result.
        /// </summary>
        public virtual DateTime? FechaTransaccion { get; set; }
        public virtual string Franquicia { get; set; }
        public virtual string Banco { get; set; }
        public virtual string CodBanco { get; set; }
        /// <summary>
        /// ACH stores the cus here; Kushki stores the ticket number or, when that is missing, the
        /// cus.
        /// </summary>
        public virtual string CodAut { get; set; }
        public virtual string CodRespuesta { get; set; }
    }

    public class KushkiPurchaseData
    {
        public decimal totalAmount { get; set; }
        /// <summary>
        /// XmlPago fills this as totalAmount minus iva, so 119 and 19 give 100.
        /// </summary>
        public decimal subTotalAmount { get; set; }
        public decimal iva { get; set; }
        public string currencyCode { get; set; }
        /// <summary>The payment's collection id (idRecaudo).</summary>
        public string purchaseCode { get; set; }
    }

    /// <summary>What the Kushki checkout page gets (posted as XML in the form field "data").</summary>
    [XmlRoot("KushkiData")]
    public class KushkiData
    {
        public string commerceName { get; set; }
        public string additionalObservations { get; set; }
        public KushkiPurchaseData purchaseData { get; set; }
        public TypePaymentMethod typePaymentMethod { get; set; }
        public string urlResponse { get; set; }
        public string urlConfirm { get; set; }
        /// <summary>
        /// XmlPago leaves this unset; KushkiDataRequestDTO and the PSE request copy it, the former
        /// as its key.
        /// </summary>
        public string token { get; set; }
    }

    /// <summary>A PSE request sent to Kushki (table KushkiDataRequest), keyed by the checkout's token.</summary>
    public class KushkiDataRequestDTO
    {
        /// <summary>
        /// NHibernate needs a parameterless constructor to build instances from rows.
        /// </summary>
        public KushkiDataRequestDTO()
        {
        }

        /// <summary>
        /// data.purchaseData must not be null, or this throws NullReferenceException.
        /// </summary>
        public KushkiDataRequestDTO(KushkiData data)
        {
            token = data.token;
            idRecaudo = data.purchaseData.purchaseCode;
            urlConfirm = data.urlConfirm;
            urlResponse = data.urlResponse;
            totalAmmount = data.purchaseData.totalAmount;
            iva = data.purchaseData.iva;
        }

        public virtual string token { get; set; }
        public virtual string idRecaudo { get; set; }
        public virtual string urlConfirm { get; set; }
        public virtual string urlResponse { get; set; }
        public virtual decimal totalAmmount { get; set; }
        public virtual decimal iva { get; set; }
    }

    /// <summary>Kushki's answers for a PSE payment (table KushkiDataResponse), keyed by the checkout's token.</summary>
    public class KushkiDataResponseDTO
    {
        public virtual string token { get; set; }
        public virtual string idRecaudo { get; set; }
        public virtual string urlRedirect { get; set; }
        public virtual string trazabilityCode { get; set; }
        public virtual string code { get; set; }
        public virtual string message { get; set; }
        public virtual DateTime fec_proc { get; set; }
        public virtual string codTransaction { get; set; }
        public virtual string status { get; set; }
        public virtual int transactionCycle { get; set; }
        public virtual DateTime? transactionDate { get; set; }
        public virtual string bankId { get; set; }
        public virtual string codAuth { get; set; }
    }
}
