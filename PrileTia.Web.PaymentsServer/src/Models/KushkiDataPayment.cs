/*
 * A property bag with no logic: the amount is a decimal, while the currency and payment method
 * travel as plain strings.
 */
namespace PrileTia.Web.PaymentsServer.Models
{
    /// <summary>What the Kushki checkout page shows.</summary>
    public class KushkiDataPayment
    {
        public string commerceName { get; set; }
        public string description { get; set; }
        public decimal ammount { get; set; }
        public string currency { get; set; }
        public string paymentMethod { get; set; }
        public string purchaseCode { get; set; }
    }
}
