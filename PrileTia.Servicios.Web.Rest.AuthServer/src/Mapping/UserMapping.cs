/*
 * Maps the User entity to the AspNetUsers table with FluentNHibernate; each listed property goes
 * to a column of the same name, except iResetToken.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.Mapping
{
    #region Mapper Tabla User 
    [AttrMappingAuthDtos]
    public class UserMapping : ClassMap<User>
    {
        public UserMapping()
        {
            Table("AspNetUsers");

                Map(c => c.AccessFailedCount);

                Map(c => c.EmailConfirmed);

                Map(c => c.LockoutEnabled);

                Map(c => c.PasswordHash);

                Map(c => c.PhoneNumberConfirmed);

                // The property name differs from the stored name, so the column is given
                // explicitly as ResetToken.
                Map(c => c.iResetToken).Column("ResetToken");

                Map(c => c.SecurityStamp);

                Map(c => c.TwoFactorEnabled);

                Map(c => c.UserName);

                // With an Assigned generator NHibernate creates no Id, so every User must carry
                // its Id before it is saved.
                Id(c => c.Id).GeneratedBy.Assigned();

        }
    }
    #endregion


}
