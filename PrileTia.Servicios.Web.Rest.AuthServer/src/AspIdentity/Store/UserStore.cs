/*
 * Fixes the generic user store to UserRole so it can be built from just the repository connection.
 */
using Microsoft.AspNet.Identity;
using PrileTia.Servicios.Web.Rest.AuthServer.DAO.Repositorios;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs;

namespace PrileTia.Servicios.Web.Rest.AuthServer.AspIdentity.Store
{
    public class UserStore : UserStore<UserRole>
    {
        public UserStore(RespositorioAuthRest cnx) : base(cnx)
        {
        }
    }
}
