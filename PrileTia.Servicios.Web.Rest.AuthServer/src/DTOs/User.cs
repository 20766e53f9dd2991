/*
 * Defines the identity records for a user, its link to an app client and its link to a role, with
 * all properties virtual and most flags stored as integers. User compares by Id, and its ClientId
 * prefers the linked AppClient's name over the stored value. UserAppClient and UserRole are keyed
 * by a pair of ids, so equality and hashing use both parts.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNet.Identity;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs
{

    // Add profile data for application users by adding properties to the User class
    public class User : IUser
    {
        private string _clientId;

        public User()
        {
            // Fixed starting values, plus an empty role list and ClientId, so a new User has no
            // null Roles or ClientId.
            EmailConfirmed = -1;
            AccessFailedCount = 3;
            LockoutEnabled = 0;
            PhoneNumberConfirmed = -1;
            TwoFactorEnabled = 0;
            Roles = new List<string>();
            ClientId = string.Empty;
        }

        public virtual string Id { get; set; }
        public virtual string UserName { get; set; }
        public virtual string PasswordHash { get; set; }
        public virtual string SecurityStamp { get; set; }
        /// <summary>
        /// Boolean view of iResetToken: any nonzero value reads as true, and setting it stores 1 or
        /// 0.
        /// </summary>
        public virtual bool ResetToken { get { return Convert.ToBoolean(iResetToken); } set { iResetToken = Convert.ToInt32(value); } }
        public virtual int iResetToken { get; set; }
        public virtual int EmailConfirmed { get; set; }
        public virtual int PhoneNumberConfirmed { get; set; }
        public virtual int TwoFactorEnabled { get; set; }
        public virtual int LockoutEnabled { get; set; }
        public virtual int AccessFailedCount { get; set; }
        public virtual IList<Role> RolesUser { get; set; }
        public virtual ICollection<string> Roles { get; set; }
        public virtual string passwordPlain { get; set; }
        public virtual string ClientId
        {
            // Returns appClient.Name when appClient and its Name are set; otherwise it returns the
            // last assigned value, so setting ClientId has no visible effect while that name
            // exists.
            get { return appClient != null && appClient.Name != null ? appClient.Name : _clientId; }
            set { _clientId = value; }
        }
        public virtual AppClient appClient { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            User toCompare = obj as User;
            if (toCompare == null) return false;
            // Equality uses only Id, so users with the same Id match even if other fields differ.
            if (Id == toCompare.Id) return true;
            return false;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    public class UserAppClient
    {
        public UserAppClient()
        {
            RefreshTokenLifeTime = 7000;
        }

        public virtual string UserId { get; set; }
        public virtual string ClientId { get; set; }
        public virtual int RefreshTokenLifeTime { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            UserAppClient toCompare = obj as UserAppClient;
            if (toCompare == null) return false;
            // Both UserId and ClientId must match, which makes the pair a composite key.
            if ((UserId == toCompare.UserId && ClientId == toCompare.ClientId)) return true;
            return false;
        }

        public override int GetHashCode()
        {
            // The separator keeps equal pairs hashing alike: UserId "7" with ClientId "web" hashes
            // the string "7|web".
            return (UserId + "|" + ClientId).GetHashCode();
        }
    }

    public class UserRole<TKey>
    {
        public virtual TKey UserId { get; set; }
        public virtual TKey RoleId { get; set; }
    }

    /// <summary>
    /// String-keyed role link that compares on both UserId and RoleId, the same way UserAppClient
    /// does.
    /// </summary>
    public class UserRole : UserRole<string>
    {
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            UserRole toCompare = obj as UserRole;
            if (toCompare == null) return false;
            if ((UserId == toCompare.UserId && RoleId == toCompare.RoleId)) return true;
            return false;
        }

        public override int GetHashCode()
        {
            return (UserId + "|" + RoleId).GetHashCode();
        }
    }
}
