using System;
using SM.AdminPasarelas.DAO.Repositorios;
using SM.AdminPasarelas.Proveedores;

namespace SM.AdminPasarelas.Helpers
{
    /// <summary>Kind of payment. TARJETACREDITO is the card kind as the Kushki checkout's XML names it.</summary>
    public enum TypePaymentMethod
    {
        Electronico,
        TarjetaCredito,
        TARJETACREDITO
    }

    /// <summary>Gateway that takes the payment.</summary>
    public enum PaymentMethod
    {
        ACH,
        KUSHKI,
        PAGO
    }

    public static class Helper
    {
        /// <summary>
        /// The gateway for a kind of payment: PSE through ACH or Kushki, cards through PAGO or
        /// Kushki. Any other pair has no gateway.
        /// </summary>
        public static PaymentGateway CreateInstance(TypePaymentMethod typePaymentMethod, PaymentMethod paymentMethod)
        {
            bool tarjeta = typePaymentMethod != TypePaymentMethod.Electronico;
            switch (paymentMethod)
            {
                case PaymentMethod.ACH when !tarjeta:
                    return new ACHPayment();
                case PaymentMethod.PAGO when tarjeta:
                    return new PagoPayment();
                case PaymentMethod.KUSHKI:
                    return new KushkiPayment();
                default:
                    throw new ArgumentException(string.Format("No hay pasarela {0} para pagos {1}", paymentMethod, typePaymentMethod));
            }
        }

        /// <summary>The gateway of the stored payment with this collection id (idRecaudo).</summary>
        public static PaymentGateway CreateInstance(string idRecaudo)
        {
            using (var repositorio = new RepositoryPagos())
            {
                var pago = repositorio.GetPago(idRecaudo);
                return CreateInstance((TypePaymentMethod)Enum.Parse(typeof(TypePaymentMethod), pago.TipoMedio), (PaymentMethod)Enum.Parse(typeof(PaymentMethod), pago.Pasarela));
            }
        }
    }
}
