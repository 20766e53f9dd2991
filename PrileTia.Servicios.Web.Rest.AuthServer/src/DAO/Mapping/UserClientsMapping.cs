/*
 * Maps UserAppClient to UserClients, holding a refresh-token lifetime for each user-client pair.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping
{
    [AttrMappingAuthDtos]
    public class UserClientsMapping : ClassMap<UserAppClient>
    {
        public UserClientsMapping()
        {
            Table("UserClients");
            // The composite key allows only one row per UserId and ClientId pair;
            // ClientStore.DeleteAsync removes these rows by ClientId.
            CompositeId().
            KeyProperty(c=> c.UserId).
            KeyProperty(c=> c.ClientId);

            Map(c => c.RefreshTokenLifeTime);
        }
    }
}
