/*
 * FluentNHibernate maps payments, Kushki PSE requests and Kushki answers to the tables Pagos,
 * KushkiDataRequest and KushkiDataResponse, with each other property going to a column of the same
 * name. Every key uses GeneratedBy.Assigned, so the caller must set IdRecaudo or token before
 * saving; NHibernate generates none.
 */
using FluentNHibernate.Mapping;
using SM.AdminPasarelas.DTOs;

namespace SM.AdminPasarelas.DAO.Mapping
{
    public class PagoMapping : ClassMap<Pago>
    {
        public PagoMapping()
        {
            Table("Pagos");
            Id(c => c.IdRecaudo).GeneratedBy.Assigned();
            Map(c => c.Pasarela);
            Map(c => c.TipoMedio);
            // This column holds the payment data as JSON, so that text must fit in 4000
            // characters.
            Map(c => c.Datos).Length(4000);
            Map(c => c.Estado);
            Map(c => c.Mensaje);
            Map(c => c.FechaTransaccion);
            Map(c => c.Franquicia);
            Map(c => c.Banco);
            Map(c => c.CodBanco);
            Map(c => c.CodAut);
            Map(c => c.CodRespuesta);
        }
    }

    public class KushkiDataRequestMapping : ClassMap<KushkiDataRequestDTO>
    {
        public KushkiDataRequestMapping()
        {
            Table("KushkiDataRequest");
            Id(c => c.token).GeneratedBy.Assigned();
            Map(c => c.idRecaudo);
            Map(c => c.urlConfirm);
            Map(c => c.urlResponse);
            Map(c => c.totalAmmount);
            Map(c => c.iva);
        }
    }

    public class KushkiDataResponseMapping : ClassMap<KushkiDataResponseDTO>
    {
        public KushkiDataResponseMapping()
        {
            Table("KushkiDataResponse");
            // Shares the token key with the request table, so one checkout token has at most one
            // row in each table.
            Id(c => c.token).GeneratedBy.Assigned();
            Map(c => c.idRecaudo);
            Map(c => c.urlRedirect);
            Map(c => c.trazabilityCode);
            Map(c => c.code);
            Map(c => c.message);
            Map(c => c.fec_proc);
            Map(c => c.codTransaction);
            Map(c => c.status);
            Map(c => c.transactionCycle);
            Map(c => c.transactionDate);
            Map(c => c.bankId);
            Map(c => c.codAuth);
        }
    }
}
