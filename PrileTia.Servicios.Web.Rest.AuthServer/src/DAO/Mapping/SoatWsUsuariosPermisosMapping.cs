/*
 * Maps SoatWsUsuariosPermisos rows linking user name, IP and method with a snValida flag. Every
 * column keeps its property's name.
 */
using FluentNHibernate.Mapping;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Attributos;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DAO.Mapping
{
    [AttrMappingAuthDtos]
    public class SoatWsUsuariosPermisosMapping : ClassMap<SoatWsUsuariosPermisos>
    {
        public SoatWsUsuariosPermisosMapping()
        {
            Table("SoatWsUsuariosPermisos");
            // Native lets the database dialect pick the key generation.
            Id(c => c.id ).GeneratedBy.Native();
            Map (c => c.snValida );
            Map( c => c.userName  );
            Map( c => c.ip );
            Map( c => c.method  );
        }
    }
}
