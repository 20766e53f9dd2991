/*
 * Defines roles. The generic base starts every role with an empty collection of user links. The
 * string-keyed Role assigns a fresh GUID string as its Id when it is built and compares roles by
 * that Id.
 */
using Microsoft.AspNet.Identity;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces;
using System;
using System.Collections.Generic;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs
{
	#region Role
	public class Role<TKey, TUserRole> : IRole<TKey> where TUserRole : UserRole<TKey>
	{
		protected Role()
		{
			// Users has a private setter, so this list is the only one a role ever holds; callers
			// add to it rather than replace it.
			this.Users = new List<TUserRole>();
		}

		// Properties
		public virtual ICollection<TUserRole> Users { get; private set; }

		public virtual TKey Id { get; set; }

		public virtual string Name { get; set; }

		public virtual IList<User> Usuarios { get; set; }
	}

	public class Role : Role<string, UserRole>
	{
		//constructors 
		public Role()
		{
			this.Id = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so a named role also gets a new GUID Id.
		/// </summary>
		public Role(string roleName) : this()
		{
			this.Name = roleName;
		}

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;

            Role p = obj as Role;

            if ((object)p == null) return false;

            if (this.Id == p.Id) return true;

            return false;
        }
        public override int GetHashCode()
        {
            return (Id + string.Empty).GetHashCode();
        }
        
    }
    #endregion
}
