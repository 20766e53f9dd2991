/*
 * Maps Role to the AspNetRoles table with only a name column.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping
{
     [AttrMappingAuthDtos]
    public class RolMapping : ClassMap< Role>
    {
        public RolMapping()
        {
            Table("AspNetRoles");
            Map(c => c.Name);
            // Assigned key; RoleStore.CreateAsync supplies it as a new GUID string.
            Id(c => c.Id).GeneratedBy.Assigned(); 

        }
    }
}
