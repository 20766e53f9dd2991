/*
 * Declares an empty internal class and two entities. One entity is an allowed IP with its HMAC key
 * and an integer-backed enabled flag; the other is a method name. Both compare and hash by their
 * numeric id.
 */
using System;

namespace PrileTia.Servicios.Web.Rest.AuthServer.DTOs
{
    class SoatWsDominios
    {
    }

    public class SoatWsIp
    {
        public virtual long id { get; set; }
        public virtual string ip { get; set; }
        public virtual string claveHmac { get; set; }
        public virtual int iHabilitado { get; set; }

        /// <summary>
        /// Any nonzero iHabilitado reads as true; setting the flag stores 1 or 0.
        /// </summary>
        public virtual bool Habilitado
        {
            get { return Convert.ToBoolean(iHabilitado); }
            set { iHabilitado = Convert.ToInt32(value); }
        }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;

            SoatWsIp p = obj as SoatWsIp;

            if ((object)p == null) return false;

            if (this.id == p.id) return true;

            return false;
        }

        public override int GetHashCode()
        {
            // Hashing the long id matches Equals, so two instances with the same id act as one
            // item in sets and dictionary keys.
            return id.GetHashCode();
        }
    }

    public class SoatWsMethod
    {
        public virtual long id { get; set; }
        public virtual string metodo { get; set; }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;

            SoatWsMethod p = obj as SoatWsMethod;

            if ((object)p == null) return false;

            if (this.id == p.id) return true;

            return false;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }
}
