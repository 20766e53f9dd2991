// Stand-in for Microsoft.Owin's request context (Katana is not served here): the request, the
// response, per-request values and the authentication manager, over an in-memory environment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin.Security;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IOwinRequest Request { get; }
        IOwinResponse Response { get; }
        IAuthenticationManager Authentication { get; }
        IDictionary<string, object> Environment { get; }
        T Get<T>(string key);
        IOwinContext Set<T>(string key, T value);
    }

    public interface IOwinRequest
    {
        string Method { get; set; }
        string Scheme { get; set; }
        string Host { get; set; }
        PathString Path { get; set; }
        string QueryString { get; set; }
        IReadableStringCollection Query { get; }
        IHeaderDictionary Headers { get; }
        Stream Body { get; set; }
        ClaimsPrincipal User { get; set; }
        Task<IReadableStringCollection> ReadFormAsync();
    }

    public interface IOwinResponse
    {
        int StatusCode { get; set; }
        string ContentType { get; set; }
        IHeaderDictionary Headers { get; }
        Stream Body { get; set; }
        void Redirect(string location);
        Task WriteAsync(string text);
    }

    public interface IReadableStringCollection : IEnumerable<KeyValuePair<string, string[]>>
    {
        string this[string key] { get; }
        string Get(string key);
        IList<string> GetValues(string key);
    }

    public interface IHeaderDictionary : IDictionary<string, string[]>
    {
        new string this[string key] { get; set; }
    }

    public struct PathString : IEquatable<PathString>
    {
        public PathString(string value)
        {
            // Any string is accepted here, including null or one without a leading slash, unlike
            // Microsoft.Owin, whose PathString constructor throws ArgumentException when a
            // non-empty value does not start with '/'.
            Value = value;
        }

        public string Value { get; }

        public bool HasValue
        {
            get { return !string.IsNullOrEmpty(Value); }
        }

        public bool Equals(PathString other)
        {
            // Trailing slashes are trimmed before the case-insensitive compare, so "/Cuenta/"
            // equals "/cuenta" in this stub, while Microsoft.Owin compares the whole values and
            // ignores only case.
            return string.Equals(Value?.TrimEnd('/'), other.Value?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return obj is PathString otro && Equals(otro);
        }

        public override int GetHashCode()
        {
            return (Value?.TrimEnd('/').ToLowerInvariant() ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>A read-only name/values collection; names ignore case.</summary>
    public class ReadableStringCollection : IReadableStringCollection
    {
        private readonly IDictionary<string, string[]> _valores;

        public ReadableStringCollection(IDictionary<string, string[]> valores)
        {
            _valores = new Dictionary<string, string[]>(valores, StringComparer.OrdinalIgnoreCase);
        }

        public string this[string key]
        {
            get { return Get(key); }
        }

        public string Get(string key)
        {
            var valores = GetValues(key);
            return valores == null ? null : string.Join(",", valores);
        }

        public IList<string> GetValues(string key)
        {
            return _valores.TryGetValue(key, out var valores) ? valores : null;
        }

        public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator()
        {
            return _valores.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Parses "a=1&amp;b=2" (URL-encoded, as a query string or a form body).</summary>
        public static ReadableStringCollection Parse(string texto)
        {
            var valores = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var par in (texto ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int igual = par.IndexOf('=');
                string nombre = WebUtility.UrlDecode(igual < 0 ? par : par.Substring(0, igual));
                string valor = igual < 0 ? string.Empty : WebUtility.UrlDecode(par.Substring(igual + 1));
                if (!valores.TryGetValue(nombre, out var lista))
                    valores[nombre] = lista = new List<string>();
                lista.Add(valor);
            }
            return new ReadableStringCollection(valores.ToDictionary(v => v.Key, v => v.Value.ToArray()));
        }
    }

    /// <summary>Headers; names ignore case and the string indexer joins the values with commas.</summary>
    public class HeaderDictionary : Dictionary<string, string[]>, IHeaderDictionary
    {
        public HeaderDictionary() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public new string this[string key]
        {
            get { return TryGetValue(key, out var valores) ? string.Join(",", valores) : null; }
            set { base[key] = new[] { value }; }
        }

        string[] IDictionary<string, string[]>.this[string key]
        {
            get { return base[key]; }
            set { base[key] = value; }
        }
    }

    internal class OwinRequest : IOwinRequest
    {
        private IReadableStringCollection _form;

        public string Method { get; set; } = "GET";
        public string Scheme { get; set; } = "http";
        public string Host { get; set; } = "localhost";
        public PathString Path { get; set; }
        public string QueryString { get; set; } = string.Empty;
        public IReadableStringCollection Query
        {
            get { return ReadableStringCollection.Parse(QueryString); }
        }
        public IHeaderDictionary Headers { get; } = new HeaderDictionary();
        public Stream Body { get; set; } = new MemoryStream();
        public ClaimsPrincipal User { get; set; }

        public async Task<IReadableStringCollection> ReadFormAsync()
        {
            if (_form == null)
            {
                using (var lector = new StreamReader(Body, Encoding.UTF8, false, 1024, true))
                    _form = ReadableStringCollection.Parse(await lector.ReadToEndAsync());
            }
            return _form;
        }
    }

    internal class OwinResponse : IOwinResponse
    {
        public int StatusCode { get; set; } = 200;
        public string ContentType
        {
            get { return Headers["Content-Type"]; }
            set { Headers["Content-Type"] = value; }
        }
        public IHeaderDictionary Headers { get; } = new HeaderDictionary();
        public Stream Body { get; set; } = new MemoryStream();

        public void Redirect(string location)
        {
            StatusCode = 302;
            Headers["Location"] = location;
        }

        public Task WriteAsync(string text)
        {
            byte[] datos = Encoding.UTF8.GetBytes(text);
            return Body.WriteAsync(datos, 0, datos.Length);
        }
    }

    public class OwinContext : IOwinContext
    {
        private readonly Security.AuthenticationManager _authentication = new Security.AuthenticationManager();

        public OwinContext()
        {
            // The environment starts empty, and Request and Response are separate objects that
            // never write to it, unlike Microsoft.Owin, whose request and response read and write
            // the owin.* keys of this dictionary.
            Environment = new Dictionary<string, object>(StringComparer.Ordinal);
        }

        public IOwinRequest Request { get; } = new OwinRequest();

        public IOwinResponse Response { get; } = new OwinResponse();

        public IAuthenticationManager Authentication
        {
            get { return _authentication; }
        }

        public IDictionary<string, object> Environment { get; }

        /// <summary>True once a middleware has answered the request itself.</summary>
        public bool RequestCompleted { get; set; }

        public T Get<T>(string key)
        {
            // A stored value of another type gives default(T) here, while Microsoft.Owin casts it
            // and so throws InvalidCastException.
            return Environment.TryGetValue(key, out var valor) && valor is T tipado ? tipado : default(T);
        }

        public IOwinContext Set<T>(string key, T value)
        {
            Environment[key] = value;
            return this;
        }
    }
}
