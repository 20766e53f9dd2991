/*
 * Maps AuthorizationCode rows: the issue time, the expiry time, the protected ticket and the
 * owning client id.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping
{
    [AttrMappingAuthDtos]
    public class AuthorizationCodeMapping : ClassMap<AuthorizationCode>
    {
        public AuthorizationCodeMapping()
        {
            Table("AuthorizationCodes");
            // The code's Id is assigned, so it must be set before saving.
            Id(c => c.Id).GeneratedBy.Assigned(); 
            Map(c => c.ExpiresUtc);
            Map(c => c.IssuedUtc);
            Map(c => c.ProtectedTicket);
            Map(c => c.ClientId);

        }
    }
}
