// Stand-in for Microsoft.Owin.Security (Katana is not served here): tickets, their properties,
// sign-in, data protection with a key of the app's, and the ticket format that tokens carry.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Owin.Security
{
    public enum AuthenticationMode
    {
        Active,
        Passive
    }

    public abstract class AuthenticationOptions
    {
        protected AuthenticationOptions(string authenticationType)
        {
            AuthenticationType = authenticationType;
            AuthenticationMode = AuthenticationMode.Active;
        }

        public string AuthenticationType { get; set; }

        public AuthenticationMode AuthenticationMode { get; set; }
    }

    public class AuthenticationProperties
    {
        private const string IssuedKey = ".issued";
        private const string ExpiresKey = ".expires";
        private const string RefreshKey = ".refresh";

        public AuthenticationProperties() : this(null)
        {
        }

        public AuthenticationProperties(IDictionary<string, string> dictionary)
        {
            Dictionary = dictionary ?? new Dictionary<string, string>(StringComparer.Ordinal);
        }

        /// <summary>The caller's values; issue, expiry and refresh are kept apart from them.</summary>
        public IDictionary<string, string> Dictionary { get; private set; }

        /// <summary>
        /// Issue, expiry and refresh are kept here and never appear in Dictionary, unlike Katana,
        /// which stores them under .issued, .expires and .refresh inside Dictionary itself.
        /// </summary>
        internal IDictionary<string, string> Internos { get; } = new Dictionary<string, string>(StringComparer.Ordinal);

        public DateTimeOffset? IssuedUtc
        {
            get { return LeerFecha(IssuedKey); }
            set { EscribirFecha(IssuedKey, value); }
        }

        public DateTimeOffset? ExpiresUtc
        {
            get { return LeerFecha(ExpiresKey); }
            set { EscribirFecha(ExpiresKey, value); }
        }

        public bool? AllowRefresh
        {
            get { return Internos.TryGetValue(RefreshKey, out var valor) ? bool.Parse(valor) : (bool?)null; }
            set
            {
                if (value.HasValue) Internos[RefreshKey] = value.Value.ToString();
                else Internos.Remove(RefreshKey);
            }
        }

        private DateTimeOffset? LeerFecha(string clave)
        {
            return Internos.TryGetValue(clave, out var valor) ? DateTimeOffset.Parse(valor, CultureInfo.InvariantCulture) : (DateTimeOffset?)null;
        }

        private void EscribirFecha(string clave, DateTimeOffset? valor)
        {
            if (valor.HasValue) Internos[clave] = valor.Value.ToString("o", CultureInfo.InvariantCulture);
            else Internos.Remove(clave);
        }

        internal AuthenticationProperties Copiar()
        {
            var copia = new AuthenticationProperties(new Dictionary<string, string>(Dictionary, StringComparer.Ordinal));
            foreach (var par in Internos)
                copia.Internos[par.Key] = par.Value;
            return copia;
        }
    }

    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties ?? new AuthenticationProperties();
        }

        public ClaimsIdentity Identity { get; private set; }

        public AuthenticationProperties Properties { get; private set; }
    }

    public interface IAuthenticationManager
    {
        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);
    }

    internal class AuthenticationManager : IAuthenticationManager
    {
        /// <summary>The last sign-in of this request, which the authorize endpoint turns into a code.</summary>
        public AuthenticationTicket SignInGrant { get; private set; }

        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            // Only the first identity is kept, or null when none is passed, unlike Katana, which
            // keeps every identity in one principal in its response grant.
            SignInGrant = new AuthenticationTicket(identities.FirstOrDefault(), properties);
        }
    }

    /// <summary>
    /// Writes a ticket (identity, claims and properties) as text and reads it back, protected by
    /// an <see cref="DataProtection.IDataProtector"/>.
    /// </summary>
    public class TicketDataFormat
    {
        private readonly DataProtection.IDataProtector _protector;

        public TicketDataFormat(DataProtection.IDataProtector protector)
        {
            _protector = protector;
        }

        public string Protect(AuthenticationTicket ticket)
        {
            using (var memoria = new MemoryStream())
            {
                using (var escritor = new BinaryWriter(memoria, Encoding.UTF8, true))
                {
                    escritor.Write(ticket.Identity.AuthenticationType ?? string.Empty);
                    escritor.Write(ticket.Identity.Label ?? string.Empty);
                    // Only each claim's type and value are written, so issuer, value type and the
                    // identity's name and role claim types come back as defaults, unlike Katana's
                    // ticket serializer, which keeps them.
                    var claims = ticket.Identity.Claims.ToList();
                    escritor.Write(claims.Count);
                    foreach (var claim in claims)
                    {
                        escritor.Write(claim.Type);
                        escritor.Write(claim.Value);
                    }
                    EscribirDiccionario(escritor, ticket.Properties.Dictionary);
                    EscribirDiccionario(escritor, ticket.Properties.Internos);
                }
                return Base64Url(_protector.Protect(memoria.ToArray()));
            }
        }

        /// <summary>The ticket, or null when the text was not made by this format and key.</summary>
        public AuthenticationTicket Unprotect(string protectedText)
        {
            byte[] datos;
            try
            {
                datos = _protector.Unprotect(DeBase64Url(protectedText));
            }
            catch (Exception)
            {
                return null;
            }
            if (datos == null)
                return null;

            using (var lector = new BinaryReader(new MemoryStream(datos), Encoding.UTF8))
            {
                string tipo = lector.ReadString();
                string etiqueta = lector.ReadString();
                var claims = new List<Claim>();
                int total = lector.ReadInt32();
                for (int i = 0; i < total; i++)
                    claims.Add(new Claim(lector.ReadString(), lector.ReadString()));
                var identity = new ClaimsIdentity(claims, string.IsNullOrEmpty(tipo) ? null : tipo) { Label = string.IsNullOrEmpty(etiqueta) ? null : etiqueta };
                var propiedades = new AuthenticationProperties(LeerDiccionario(lector));
                foreach (var par in LeerDiccionario(lector))
                    propiedades.Internos[par.Key] = par.Value;
                return new AuthenticationTicket(identity, propiedades);
            }
        }

        private static void EscribirDiccionario(BinaryWriter escritor, IDictionary<string, string> valores)
        {
            escritor.Write(valores.Count);
            foreach (var par in valores)
            {
                escritor.Write(par.Key);
                escritor.Write(par.Value ?? string.Empty);
            }
        }

        private static IDictionary<string, string> LeerDiccionario(BinaryReader lector)
        {
            var valores = new Dictionary<string, string>(StringComparer.Ordinal);
            int total = lector.ReadInt32();
            for (int i = 0; i < total; i++)
                valores[lector.ReadString()] = lector.ReadString();
            return valores;
        }

        private static string Base64Url(byte[] datos)
        {
            return Convert.ToBase64String(datos).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] DeBase64Url(string texto)
        {
            string base64 = texto.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}

namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);
        byte[] Unprotect(byte[] protectedData);
    }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }

    /// <summary>
    /// Protects data with a key that the app keeps in its settings (appSettings
    /// "owin:DataProtectionKey", base64 of 32 bytes or more) instead of Windows DPAPI, so that
    /// protected tickets read back across requests, processes and restarts.
    /// </summary>
    public class DpapiDataProtectionProvider : IDataProtectionProvider
    {
        public const string ClaveSetting = "owin:DataProtectionKey";

        public DpapiDataProtectionProvider()
        {
        }

        /// <summary>
        /// The app name is ignored, unlike Katana, which feeds it to DPAPI, so providers made with
        /// different names here share keys.
        /// </summary>
        public DpapiDataProtectionProvider(string appName)
        {
        }

        public IDataProtector Create(params string[] purposes)
        {
            string clave = ConfigurationManager.AppSettings[ClaveSetting];
            // Create throws when the setting is absent, and Convert.FromBase64String throws
            // FormatException when it is not base64; Katana's provider needs no setting.
            if (string.IsNullOrWhiteSpace(clave))
                throw new ConfigurationErrorsException(string.Format("Falta el setting '{0}' con la clave de protección de datos.", ClaveSetting));
            return new AesHmacDataProtector(Convert.FromBase64String(clave), purposes);
        }
    }

    /// <summary>AES-256-CBC, then HMAC-SHA256 over IV and cipher text; keys derived from the app key and the purposes.</summary>
    internal class AesHmacDataProtector : IDataProtector
    {
        private readonly byte[] _claveCifrado;
        private readonly byte[] _claveFirma;

        public AesHmacDataProtector(byte[] clave, string[] purposes)
        {
            using (var hmac = new HMACSHA256(clave))
            {
                string proposito = string.Join("\0", purposes ?? new string[0]);
                _claveCifrado = hmac.ComputeHash(Encoding.UTF8.GetBytes("cifrado\0" + proposito));
                _claveFirma = hmac.ComputeHash(Encoding.UTF8.GetBytes("firma\0" + proposito));
            }
        }

        public byte[] Protect(byte[] userData)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _claveCifrado;
                aes.GenerateIV();
                byte[] cifrado;
                using (var encriptor = aes.CreateEncryptor())
                    cifrado = encriptor.TransformFinalBlock(userData, 0, userData.Length);
                byte[] cuerpo = aes.IV.Concat(cifrado).ToArray();
                using (var hmac = new HMACSHA256(_claveFirma))
                    return cuerpo.Concat(hmac.ComputeHash(cuerpo)).ToArray();
            }
        }

        public byte[] Unprotect(byte[] protectedData)
        {
            if (protectedData == null || protectedData.Length < 16 + 16 + 32)
                throw new CryptographicException("Datos protegidos no validos.");
            byte[] cuerpo = protectedData.Take(protectedData.Length - 32).ToArray();
            byte[] firma = protectedData.Skip(protectedData.Length - 32).ToArray();
            using (var hmac = new HMACSHA256(_claveFirma))
            {
                byte[] esperada = hmac.ComputeHash(cuerpo);
                int diferencia = 0;
                for (int i = 0; i < 32; i++)
                    diferencia |= esperada[i] ^ firma[i];
                if (diferencia != 0)
                    throw new CryptographicException("La firma de los datos protegidos no es valida.");
            }
            using (var aes = Aes.Create())
            {
                aes.Key = _claveCifrado;
                aes.IV = cuerpo.Take(16).ToArray();
                using (var desencriptor = aes.CreateDecryptor())
                    return desencriptor.TransformFinalBlock(cuerpo, 16, cuerpo.Length - 16);
            }
        }
    }

    public static class AppBuilderExtensions
    {
        private const string ClaveProveedor = "security.DataProtectionProvider";

        public static IDataProtectionProvider GetDataProtectionProvider(this global::Owin.IAppBuilder app)
        {
            // When no provider is stored, this stub creates one and stores it, while Katana
            // returns null; Katana also expects a delegate under this key rather than an
            // IDataProtectionProvider.
            if (!app.Properties.TryGetValue(ClaveProveedor, out var proveedor))
                app.Properties[ClaveProveedor] = proveedor = new DpapiDataProtectionProvider();
            return (IDataProtectionProvider)proveedor;
        }
    }
}
