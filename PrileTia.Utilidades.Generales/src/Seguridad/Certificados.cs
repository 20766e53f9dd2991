/*
 * Holds digital signing helpers. Certificates are loaded from a file or from the CurrentUser
 * personal store by serial number. Text is signed by RSA-signing the SHA1 hash of its UTF-8 bytes,
 * or by producing an HMAC-SHA256 with a Base64 key, with both results returned in Base64. The
 * public certificate of an HTTPS site can also be fetched. EncodingRef is the single source of the
 * text-to-bytes encoding, so a verifier must hash the same UTF-8 bytes.
 */
using log4net;
using PrileTia.Utilidades.Generales.Excepciones;
using PrileTia.Utilidades.Generales.Extenciones;
using PrileTia.Utilidades.Generales.Seguridad.Auth;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace PrileTia.Utilidades.Generales.Seguridad
{
    public class Certificados
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(Certificados));

        /// <summary>
        /// Used by both GetHashSHA1 and FirmaHMACSHA256, so changing it changes every signature
        /// produced.
        /// </summary>
        public static Encoding EncodingRef()
        {
            return Encoding.UTF8;
        }

        public static string FirmarConClavePrivadaCertificado(string mensaje, X509Certificate2 certificado)
        {
            if (certificado != null)
            {
                _logger.Info(string.Format("Certificado cargado {0}", certificado.GetSerialNumberString()));
                
                // Requires a certificate with a private key of type RSACryptoServiceProvider. A
                // missing key leaves null, and another key type makes the cast throw
                // InvalidCastException.
                RSACryptoServiceProvider llavePrivadaRSA = (RSACryptoServiceProvider)certificado.PrivateKey;

                byte[] bytesMensaje = GetHashSHA1(mensaje);

                // The OID passed must match the hash algorithm, here the 20-byte SHA1 digest from
                // GetHashSHA1.
                byte[] firmaMensaje = llavePrivadaRSA.SignHash(bytesMensaje, CryptoConfig.MapNameToOID("SHA1"));

                mensaje = Convert.ToBase64String(firmaMensaje);
            }
            else
            {
                throw new Exception("No fue posible encontrar certificado de firma digital");
            }

            return mensaje;
        }

        /// <summary>
        /// On success, mensaje is replaced by the Base64 signature and that value is also returned.
        /// The password is masked in the log. A certificate that is not found arrives as null and
        /// makes the inner overload throw. Every failure is logged and rethrown as
        /// PrileTiaException.
        /// </summary>
        public static string FirmarConClavePrivadaCertificado(ref string mensaje, string password, string pathCertificado,string certSerial = "")
        {
            try
            {
                _logger.Info(string.Format("{0} - {1} - {2} - {3}", mensaje, "****", pathCertificado, certSerial));
                var llaveCertificado = LoadCertificadoCurrentUser(pathCertificado, password, certSerial);
                mensaje = FirmarConClavePrivadaCertificado(mensaje, llaveCertificado);
            }
            catch (Exception exc)
            {
                _logger.Error("Error firmando", exc);
                throw new PrileTiaException(exc.RecuperarExceptionInicial().Message, exc);
            }

            return mensaje;
        }

        public static byte[] GetHashSHA1(string mensaje)
        {
            System.Security.Cryptography.SHA1 sha1 = SHA1.Create();
            byte[] dataMensaje = EncodingRef().GetBytes(mensaje);

            return sha1.ComputeHash(dataMensaje);
        }

        /// <summary>
        /// The key must be Base64 text, or FromBase64String throws FormatException. The 32-byte MAC
        /// replaces mensaje as Base64.
        /// </summary>
        public static void FirmaHMACSHA256(ref string mensaje, string key)
        {
            
            byte[] secretkeyBytes = System.Convert.FromBase64String(key);
            using (System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(secretkeyBytes))
            {
                byte[] inputBytes = EncodingRef().GetBytes(mensaje);
                byte[] hash = hmac.ComputeHash(inputBytes);
                mensaje = System.Convert.ToBase64String(hash);
            }
            
        }

        /// <summary>
        /// A path to an existing file takes precedence, opened with the password when one is given.
        /// Otherwise a non-empty serial is searched in the CurrentUser personal store. The method
        /// returns null when neither yields a certificate.
        /// </summary>
        public static X509Certificate2 LoadCertificadoCurrentUser(string path = null, string password = null, string serial = null)
        {
            X509Certificate2 llaveCertificado = new X509Certificate2(); ;

            llaveCertificado = null;

            if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
            {
                if (!String.IsNullOrEmpty(password))
                {
                    llaveCertificado = new X509Certificate2(path, password);
                }
                else
                {
                    llaveCertificado = new X509Certificate2(path);
                }
            }
            else if (!String.IsNullOrEmpty(serial))
            {
                X509Store certStore = new X509Store(StoreName.My , StoreLocation.CurrentUser);

                if (certStore != null)
                {
                    // No ReadOnly or ReadWrite flag is given, and ReadOnly is the zero value, so
                    // the store opens for reading with archived certificates included.
                    certStore.Open(OpenFlags.IncludeArchived);

                    // validOnly false returns expired or untrusted certificates too. Only the
                    // first match is used.
                    var certificates = certStore.Certificates.Find(X509FindType.FindBySerialNumber, serial, false);

                    if (certificates != null && certificates.Count > 0)
                    {
                        llaveCertificado = certificates[0];
                    }
                }
            }

            return llaveCertificado;
        }


        /// <summary>
        /// Este método es usado para recuperar un certificado asociado a un servicio o sitio HTTPS
        /// </summary>
        /// <param name="sitio">Sitio o Servicio del cual se descargará el certificado</param>
        /// <returns>Certificado Publico asociado al sitio</returns>
        public static X509Certificate2 GetCertificadoPublicoFromSite(Uri sitio)
        {
            // Performs a full request, closes the response, and then reads the certificate that
            // the ServicePoint kept from the TLS handshake. GetResponse throws WebException for
            // error status codes. The result is null when no certificate was presented, as with
            // plain HTTP.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sitio);

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            response.Close();

            X509Certificate certRef = request.ServicePoint?.Certificate;

            // Convert to an X509Certificate2
            if (certRef != null)
            {
                X509Certificate2 cert2 = new X509Certificate2(request.ServicePoint.Certificate);
                return cert2;
            }

            return null;
        }
        
    }
}
