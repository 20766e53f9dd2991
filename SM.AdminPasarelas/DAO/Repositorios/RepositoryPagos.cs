/*
 * Gives the payment module its NHibernate repository on the "repositorio_pagos" key, with entity
 * repositories for the stored payments and the Kushki request and response records. GetPago
 * returns a Pago or throws an ArgumentException, never null.
 */
using System;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using SM.AdminPasarelas.DAO.Mapping;
using SM.AdminPasarelas.DTOs;

namespace SM.AdminPasarelas.DAO.Repositorios
{
    /// <summary>Payments and gateway exchanges, on the repository key "repositorio_pagos".</summary>
    public class RepositoryPagos : RepositorioNHibernate2
    {
        /// <summary>
        /// Each instance builds its session factory item under the key name RepositoryPagos with
        /// caching turned off.
        /// </summary>
        public RepositoryPagos()
            : base(new SessionFactoryManagerItem2("repositorio_pagos") { keyFactory = nameof(RepositoryPagos), useCache = false })
        {
        }

        public IRepositorioEntity<Pago> Pagos { get; set; }

        public IRepositorioEntity<KushkiDataRequestDTO> KushkiRequests { get; set; }

        public IRepositorioEntity<KushkiDataResponseDTO> KushkiResponses { get; set; }

        /// <summary>The stored payment with this collection id; an unknown id throws.</summary>
        public Pago GetPago(string idRecaudo)
        {
            return Pagos.GetById(idRecaudo) ?? throw new ArgumentException("No existe el recaudo " + idRecaudo);
        }

        protected override void ConfigMapping()
        {
            // Mappings are added only while the configuration's list of mapping classes is empty,
            // so the three mappings are not registered again once it holds some.
            if (Configuracion.listadoClasesMapping.Count == 0)
                AddLibreriaMapping(new[] { typeof(PagoMapping), typeof(KushkiDataRequestMapping), typeof(KushkiDataResponseMapping) });
        }
    }

    /// <summary>The Kushki exchanges, kept with the payments.</summary>
    public class RepositoryKushki : RepositoryPagos
    {
    }
}
