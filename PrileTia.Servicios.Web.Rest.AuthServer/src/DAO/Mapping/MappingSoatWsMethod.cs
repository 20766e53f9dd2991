/*
 * Maps SoatWsMethod to SoatWsMethods, storing the metodo property in the methodAutenticar column.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping
{
    [AttrMappingAuthDtos]
    public class MappingSoatWsMethod : ClassMap<SoatWsMethod>
    {
        public MappingSoatWsMethod()
        {
            // Native generation lets the database dialect choose identity or sequence keys.
            Id ( c => c.id ).GeneratedBy.Native();
            Map(c => c.metodo).Column("methodAutenticar");
            Table("SoatWsMethods");
             
        }
    }
}
