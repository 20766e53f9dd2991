/*
 * Stores one issued refresh token with its subject, client, issue and expiry times, and protected
 * ticket; identity is the Id string, used by both Equals and GetHashCode.
 */
using System;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs
{
    public class RefreshToken
    {
        public virtual string Id { get; set; }

        public virtual string Subject { get; set; }

        public virtual string ClientId { get; set; }

        public virtual DateTime IssuedUtc { get; set; }

        public virtual DateTime ExpiresUtc { get; set; }

        public virtual string ProtectedTicket { get; set; }
        public override bool Equals(Object obj)
        {
            if (obj == null) return false;

            RefreshToken p = obj as RefreshToken;

            if ((object)p == null) return false;

            if (this.Id == p.Id) return true;

            return false;
        }
        public override int GetHashCode()
        {
            // Id must be non-null here, because no empty-string fallback is applied as it is in
            // AppClient and Role.
            return (Id).GetHashCode();
        }

    }
}
