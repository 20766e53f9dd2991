// Stand-in for ASP.NET Identity 2's Entity Framework part (not served here): users and roles in
// an EF6 DbContext, and their stores. EF6 ships only the SQL Server provider.
using System;
using System.Data.Entity;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Keeps only these four properties; the library's IdentityUser also has e-mail, phone,
    /// lockout, roles, claims and logins.
    /// </summary>
    public class IdentityUser : IUser
    {
        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
        }

        public virtual string Id { get; set; }
        public virtual string UserName { get; set; }
        public virtual string PasswordHash { get; set; }
        public virtual string SecurityStamp { get; set; }
    }

    public class IdentityRole : IRole<string>
    {
        public IdentityRole()
        {
            Id = Guid.NewGuid().ToString();
        }

        public virtual string Id { get; set; }
        public virtual string Name { get; set; }
    }

    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        /// <summary>
        /// throwIfV1Schema is ignored here; the library checks the database and throws when this is
        /// true and it finds the Identity 1.0 schema.
        /// </summary>
        public IdentityDbContext(string nameOrConnectionString, bool throwIfV1Schema) : base(nameOrConnectionString)
        {
        }

        public virtual IDbSet<TUser> Users { get; set; }

        public virtual IDbSet<IdentityRole> Roles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TUser>().ToTable("AspNetUsers");
            modelBuilder.Entity<IdentityRole>().ToTable("AspNetRoles");
        }
    }

    /// <summary>
    /// Implements only the password and security-stamp stores, so UserManager's login calls throw
    /// NotSupportedException; the library's UserStore also implements the login, role, claim,
    /// e-mail, phone, lockout and two-factor stores.
    /// </summary>
    public class UserStore<TUser> : IUserPasswordStore<TUser>, IUserSecurityStampStore<TUser> where TUser : IdentityUser
    {
        private readonly DbContext _contexto;

        public UserStore(DbContext context)
        {
            _contexto = context ?? throw new ArgumentNullException("context");
        }

        public Task CreateAsync(TUser user)
        {
            _contexto.Set<TUser>().Add(user);
            return _contexto.SaveChangesAsync();
        }

        public Task UpdateAsync(TUser user)
        {
            _contexto.Entry(user).State = EntityState.Modified;
            return _contexto.SaveChangesAsync();
        }

        public Task DeleteAsync(TUser user)
        {
            _contexto.Set<TUser>().Remove(user);
            return _contexto.SaveChangesAsync();
        }

        public Task<TUser> FindByIdAsync(string userId)
        {
            return _contexto.Set<TUser>().FindAsync(userId);
        }

        public Task<TUser> FindByNameAsync(string userName)
        {
            return QueryableExtensions.FirstOrDefaultAsync(_contexto.Set<TUser>(), u => u.UserName == userName);
        }

        public Task SetPasswordHashAsync(TUser user, string passwordHash)
        {
            user.PasswordHash = passwordHash;
            return Task.FromResult(0);
        }

        public Task<string> GetPasswordHashAsync(TUser user)
        {
            return Task.FromResult(user.PasswordHash);
        }

        public Task<bool> HasPasswordAsync(TUser user)
        {
            return Task.FromResult(user.PasswordHash != null);
        }

        public Task SetSecurityStampAsync(TUser user, string stamp)
        {
            user.SecurityStamp = stamp;
            return Task.FromResult(0);
        }

        public Task<string> GetSecurityStampAsync(TUser user)
        {
            return Task.FromResult(user.SecurityStamp);
        }

        public void Dispose()
        {
        }
    }

    public class RoleStore<TRole> : IRoleStore<TRole> where TRole : IdentityRole
    {
        private readonly DbContext _contexto;

        public RoleStore(DbContext context)
        {
            _contexto = context ?? throw new ArgumentNullException("context");
        }

        public Task CreateAsync(TRole role)
        {
            _contexto.Set<TRole>().Add(role);
            return _contexto.SaveChangesAsync();
        }

        public Task UpdateAsync(TRole role)
        {
            _contexto.Entry(role).State = EntityState.Modified;
            return _contexto.SaveChangesAsync();
        }

        public Task DeleteAsync(TRole role)
        {
            _contexto.Set<TRole>().Remove(role);
            return _contexto.SaveChangesAsync();
        }

        public Task<TRole> FindByIdAsync(string roleId)
        {
            return _contexto.Set<TRole>().FindAsync(roleId);
        }

        public Task<TRole> FindByNameAsync(string roleName)
        {
            return QueryableExtensions.FirstOrDefaultAsync(_contexto.Set<TRole>(), r => r.Name == roleName);
        }

        public void Dispose()
        {
        }
    }
}
