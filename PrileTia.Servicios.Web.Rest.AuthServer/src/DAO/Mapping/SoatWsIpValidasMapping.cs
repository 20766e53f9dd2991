/*
 * Maps SoatWsIp entries: an IP, its HMAC key and an enabled flag stored in the snHabilitado
 * column.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping
{
    [AttrMappingAuthDtos]
    public class SoatWsIpValidasMapping : ClassMap<SoatWsIp>
    {
        public SoatWsIpValidasMapping()
        {
            Table("SoatWsIp");
            // Increment makes NHibernate read the current maximum id and add one in-process.
            Id(c => c.id ).GeneratedBy.Increment();
            Map(c => c.ip );
            Map(c => c.claveHmac );
            Map(c => c.iHabilitado ).Column("snHabilitado");
        }
    }
}
