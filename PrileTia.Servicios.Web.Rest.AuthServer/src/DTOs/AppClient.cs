/*
 * Holds an application client's settings as a mutable entity. Each boolean flag is backed by an
 * integer property, so the bool and int views always read and write one stored value. The generic
 * class leaves the key type open, and the string-keyed subclass adds equality by Id.
 */
using Microsoft.AspNet.Identity;
using PrileTia.Servicios.Web.Rest.AuthServer.DTOs.Interfaces;
using System;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs
{
    #region AppClient
    public class AppClient<TKey> : IClient<TKey>
    {
        public virtual string Secret { get; set; }

        public virtual string Name { get; set; }

        public virtual int ApplicationType { get; set; }

        public virtual int? RefreshTokenLifeTime { get; set; }

        public virtual int? AccessTokeLifeTime { get; set; }

        public virtual int? AuthCodeLifeTime { get; set; }

        public virtual string AllowedOrigin { get; set; }

        public virtual TKey Id { get; set; }

        /// <summary>
        /// Reading goes through Convert.ToBoolean, so any nonzero iActive, for example 2, reads as
        /// true; writing stores exactly 1 or 0.
        /// </summary>
        public virtual bool Active {
            get { return Convert.ToBoolean(iActive); }
            set { iActive = Convert.ToInt32(value); }
        }

        public virtual int iActive { get; set; }

        public virtual bool AllowFlowCode {
            get { return Convert.ToBoolean(iAllowFlowCode); }
            set { iAllowFlowCode = Convert.ToInt32(value); }
        }

        public virtual bool AllowFlowPassword
        {
            get { return Convert.ToBoolean(iAllowFlowPassword); }
            set { iAllowFlowPassword = Convert.ToInt32(value); }
        }

        public virtual int iAllowFlowCode { get; set; }

        public virtual int iAllowFlowPassword { get; set; }

        public virtual string uriExternal { get; set; }

        public virtual int iRequireStatusCode { get; set; }

        public virtual bool RequireStatusCode
        {
            get { return Convert.ToBoolean(iRequireStatusCode); }
            set { iRequireStatusCode = Convert.ToInt32(value); }
        }

        /// <summary>
        /// Unlike the other flag integers this one is nullable; a null value boxes to null, which
        /// Convert.ToBoolean reads as false. The setter always stores 1 or 0, never null.
        /// </summary>
        public virtual int? iAllowRefreshToken { get; set; }

        public virtual bool AllowRefreshToken
        {
            get { return Convert.ToBoolean(iAllowRefreshToken); }
            set { iAllowRefreshToken = Convert.ToInt32(value); }
        }
    }

    public class AppClient : AppClient<string>
    {
        /// <summary>
        /// Equality uses only Id, compared as strings by value; null or any object that is not an
        /// AppClient is unequal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null) return false;

            AppClient p = obj as AppClient;

            if ((object)p == null) return false;

            if (this.Id == p.Id) return true;

            return false;
        }
        public override int GetHashCode()
        {
            // Appending string.Empty turns a null Id into "" before hashing, so a client with no
            // Id still hashes, and its hash is the same as for an empty Id.
            return (Id + string.Empty).GetHashCode();
        }

    }

    #endregion
}
