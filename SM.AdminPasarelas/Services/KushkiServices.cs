/*
 * Reads and writes the Kushki request and response records, each call opening and disposing its
 * own RepositoryKushki. Requests and responses are looked up by token through GetById, and a
 * payment's latest response by its idRecaudo. UpdateKushkiDataResponseDTO stores the response and
 * then, on the same repository, passes its fields to KushkiPayment.Liquidar to settle the payment.
 */
using System.Linq;
using SM.AdminPasarelas.DAO.Repositorios;
using SM.AdminPasarelas.DTOs;
using SM.AdminPasarelas.Proveedores;

namespace SM.AdminPasarelas.Services
{
    /// <summary>Stores the Kushki requests and answers; an answer also settles the payment it belongs to.</summary>
    public class KushkiServices
    {
        public void InsertKushkiDataRequestDTO(KushkiDataRequestDTO dto)
        {
            using (var repositorio = new RepositoryKushki())
                repositorio.KushkiRequests.InsertarOrActualizar(dto);
        }

        public void InsertKushkiDataResponseDTO(KushkiDataResponseDTO dto)
        {
            using (var repositorio = new RepositoryKushki())
                repositorio.KushkiResponses.InsertarOrActualizar(dto);
        }

        public KushkiDataRequestDTO GetKushkiDataRequestDTOByToken(string token)
        {
            using (var repositorio = new RepositoryKushki())
                return repositorio.KushkiRequests.GetById(token);
        }

        public KushkiDataResponseDTO GetKushkiDataResponseDTOByToken(string token)
        {
            using (var repositorio = new RepositoryKushki())
                return repositorio.KushkiResponses.GetById(token);
        }

        /// <summary>
        /// Several responses may share one idRecaudo; the one with the latest fec_proc wins, and
        /// none found gives null.
        /// </summary>
        public KushkiDataResponseDTO GetKushkiDataResponseDTOByIdRecaudo(string idRecaudo)
        {
            using (var repositorio = new RepositoryKushki())
                return repositorio.KushkiResponses.GetList(r => r.idRecaudo == idRecaudo).OrderByDescending(r => r.fec_proc).FirstOrDefault();
        }

        public void UpdateKushkiDataResponseDTO(KushkiDataResponseDTO dto)
        {
            using (var repositorio = new RepositoryKushki())
            {
                repositorio.KushkiResponses.InsertarOrActualizar(dto);
                // The response is stored before Liquidar runs. code is sent as the transaction
                // code unless it is null or empty, then codTransaction is used: code "" with
                // codTransaction "X1" sends "X1".
                KushkiPayment.Liquidar(repositorio, dto.idRecaudo, dto.status, dto.trazabilityCode, dto.bankId, dto.codAuth, string.IsNullOrEmpty(dto.code) ? dto.codTransaction : dto.code, dto.transactionDate);
            }
        }
    }
}
