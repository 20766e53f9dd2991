/*
 * Request and response shapes for Kushki card and PSE calls, built from the checkout's KushkiData.
 * KushkiAmount takes the subtotal, IVA and currency from the purchase data. Both request types
 * reuse it and copy the purchase code, so every request carries the payment's collection id. The
 * PSE request also carries the checkout token and description, while the card request leaves Token
 * and Months for its caller.
 */
using System;
using SM.AdminPasarelas.DTOs;

namespace PrileTia.Web.PaymentsServer.Models.Kushki
{
    public class KushkiBankModel
    {
        public string code { get; set; }
        public string name { get; set; }
    }

    /// <summary>Amounts of a Kushki charge or transfer.</summary>
    public class KushkiAmount
    {
        public KushkiAmount(KushkiData data)
        {
            // data.purchaseData must not be null. KushkiPayment.XmlPago sets the subtotal to total
            // minus IVA, so a total of 119 with IVA 19 gives subtotalIva 100 and iva 19.
            subtotalIva = data.purchaseData.subTotalAmount;
            iva = data.purchaseData.iva;
            currency = data.purchaseData.currencyCode;
        }

        public decimal subtotalIva { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays 0 unless assigned.
        /// </summary>
        public decimal subtotalIva0 { get; set; }
        public decimal iva { get; set; }
        public string currency { get; set; }
    }

    /// <summary>The result of a PSE payment as the commerce gets it (XML).</summary>
    public class KushkiServiceResponse
    {
        public string idRecaudo { get; set; }
        public string status { get; set; }
        public DateTime transactionDate { get; set; }
        public string cus { get; set; }
        public int transactionCycle { get; set; }
        public string bankId { get; set; }
        public string codAuth { get; set; }
        public string codRespuesta { get; set; }
        public decimal amount { get; set; }
        public decimal iva { get; set; }
        public string bankName { get; set; }
    }
}

namespace PrileTia.Web.PaymentsServer.Models.Kushki.Tc
{
    /// <summary>Body of Kushki's card charge.</summary>
    public class KushkiTcDataRequest
    {
        /// <summary>
        /// Token and Months are not set here and stay null and 0 until assigned.
        /// </summary>
        public KushkiTcDataRequest(KushkiData data)
        {
            Amount = new KushkiAmount(data);
            PurchaseCode = data.purchaseData.purchaseCode;
        }

        public string Token { get; set; }
        public int Months { get; set; }
        public KushkiAmount Amount { get; set; }
        public string PurchaseCode { get; set; }
    }

    public class KushkiTcDataResponse
    {
        public string ticketNumber { get; set; }
        public string code { get; set; }
        public string message { get; set; }
    }
}

namespace PrileTia.Web.PaymentsServer.Models.Kushki.Pse
{
    /// <summary>Body of Kushki's PSE (bank transfer) start.</summary>
    public class KushkiPseDataRequest
    {
        public KushkiPseDataRequest(KushkiData data)
        {
            // data.token is also what KushkiDataRequestDTO uses as its key.
            Token = data.token;
            Amount = new KushkiAmount(data);
            PurchaseCode = data.purchaseData.purchaseCode;
            Description = data.additionalObservations;
        }

        public string Token { get; set; }
        public KushkiAmount Amount { get; set; }
        public string PurchaseCode { get; set; }
        public string Description { get; set; }
    }

    public class KushkiPseDataResponse
    {
        public string redirectUrl { get; set; }
        public string trazabilityCode { get; set; }
        public string code { get; set; }
        public string message { get; set; }
    }

    public class KushkiPseShortResult
    {
        public string ticketNumber { get; set; }
        public string status { get; set; }
    }
}
