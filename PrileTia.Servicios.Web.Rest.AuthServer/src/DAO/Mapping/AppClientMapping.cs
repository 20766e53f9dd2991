/*
 * Maps AppClient to the Clients table with FluentNHibernate. Properties with an "i" prefix hold
 * numeric flags and go to columns without the prefix. For example, iRequireStatusCode is stored in
 * requiereStateCode. The other properties use their own names as columns.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping
{
     [AttrMappingAuthDtos]
    public class AppClientMapping : ClassMap<AppClient>
    {
        public AppClientMapping()
        {
            Table("Clients");
            
            Map(c => c.Name);
            Map(c => c.ApplicationType);
            Map(c => c.iActive).Column("Active");
            Map(c => c.AllowedOrigin);
            Map(c => c.iAllowFlowCode).Column("AllowFlowCode");
            Map(c => c.iAllowFlowPassword).Column("AllowFlowPassword");
            Map(c => c.RefreshTokenLifeTime);
            Map(c => c.AccessTokeLifeTime);
            Map(c => c.AuthCodeLifeTime);
            Map(c => c.iAllowRefreshToken).Column("AllowRefreshToken");
            Map(c => c.Secret);
            Map(c => c.uriExternal);
            Map(c => c.iRequireStatusCode).Column("requiereStateCode");

            // Assigned id: NHibernate never generates the key, so every client must carry its Id
            // before it is saved.
            Id(c => c.Id).GeneratedBy.Assigned(); 




        }
    }
}
