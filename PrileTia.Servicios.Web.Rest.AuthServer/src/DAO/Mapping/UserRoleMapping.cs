/*
 * Maps UserRole to AspNetUserRoles as a pure link table with no other columns.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping
{
    [AttrMappingAuthDtos]
    public class UserRoleMapping : ClassMap<UserRole>
    {
       public UserRoleMapping()
       {
           Table("AspNetUserRoles");
           // Composite key of UserId and RoleId; RoleStore.DeleteAsync removes rows by RoleId.
           CompositeId()
               .KeyProperty(c => c.UserId)
               .KeyProperty(c => c.RoleId);

       }
    }
}
