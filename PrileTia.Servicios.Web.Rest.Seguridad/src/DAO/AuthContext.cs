/*
 * Entity Framework context holding the ASP.NET Identity tables plus clients, refresh tokens and
 * user-client links. The constructor binds it to the connection named "AuthContext".
 */
using Microsoft.AspNet.Identity.EntityFramework;
using PrileTia.Servicios.Web.Rest.Seguridad.Dto;
using System.Data.Entity;
using RefreshToken = PrileTia.Servicios.Web.Rest.AuthServer.DTOs.RefreshToken;

namespace PrileTia.Servicios.Web.Rest.Seguridad.DAO
{
    public class AuthContext : IdentityDbContext<ApplicationUser>
    {
        public AuthContext()
           : base("AuthContext", throwIfV1Schema: false)
        {
                
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("Sec");
            // UserClient has no single key property, so the pair of client id and user id is its
            // key, giving at most one row per user and client.
            modelBuilder.Entity<UserClient>()
           .HasKey(c => new { c.ClientId, c.UserId});

            // The base call maps the Identity tables, and the default schema set above applies to
            // them too, so they also land in Sec.
            base.OnModelCreating(modelBuilder);
        }

        public DbSet<Client> Clients { get; set; }
        public DbSet<RefreshToken> RefreshTokens { get; set; }
        public DbSet<UserClient> UserClients { get; set; }
    }
}
