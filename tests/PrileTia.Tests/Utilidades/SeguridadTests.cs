/*
 * Checks the symmetric encryption manager, the hash helpers, hashing of whole objects and
 * certificate signing. The certificate test calls the openssl tool to create a throwaway
 * self-signed key and PKCS#12 file, so openssl must be on the path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using PrileTia.Utilidades.Generales.Hash;
using PrileTia.Utilidades.Generales.Json;
using PrileTia.Utilidades.Generales.Seguridad;
using Xunit;

namespace PrileTia.Tests.Utilidades
{
    public class SeguridadTests
    {
        [Fact]
        public void EncryptSymetricManager_CifraYDescifraConLasClavesGeneradas()
        {
            var manager = new EncryptSymetricManager();
            // The keys live in this instance, so GenerarClaves has to run before any Encriptar
            // call on it.
            manager.GenerarClaves();
            string cifrado = manager.Encriptar("clave secreta 123");

            Assert.NotEqual("clave secreta 123", cifrado);
            Assert.Equal("clave secreta 123", manager.Desencriptar(cifrado));
            byte[] datos = { 1, 2, 3, 250 };
            // The byte 250 checks that values above 127 survive the round trip.
            Assert.Equal(datos, manager.DesencriptarByte(manager.EncriptarByte(datos)));
        }

        [Fact]
        public void EncryptSymetricManager_OtraClaveNoRecuperaElTexto()
        {
            var origen = new EncryptSymetricManager();
            origen.GenerarClaves();
            string cifrado = origen.Encriptar("texto");
            var otro = new EncryptSymetricManager();
            otro.GenerarClaves();

            string leido;
            // A wrong key may either throw CryptographicException or return other text; the catch
            // maps the throw to null so both cases fail to recover "texto".
            try { leido = otro.Desencriptar(cifrado); }
            catch (CryptographicException) { leido = null; }

            Assert.NotEqual("texto", leido);
            // Empty input gives null instead of throwing.
            Assert.Null(otro.Desencriptar(""));
        }

        [Fact]
        public void HelperHash_CalculaSha256Md5YAleatorios()
        {
            // GetHash returns the SHA-256 digest as Base64; the expected string is a fixed value
            // for "abc".
            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", HelperHash.GetHash("abc"));
            Assert.Equal(HelperHash.Md5Hash("abc"), HelperHash.Md5Hash("abc"));
            Assert.NotEqual(HelperHash.Md5Hash("abc"), HelperHash.Md5Hash("abd"));
            // Each call yields a new value.
            Assert.NotEqual(HelperHash.GenerateRamdom(), HelperHash.GenerateRamdom());
        }

        [Fact]
        public void JsonHelperHash_IgualesDanElMismoHash()
        {
            // The hash function is passed in; equal property values give equal hashes, while
            // changing Edad from 3 to 4 changes it.
            var a = JsonHelperHash.GenerarHash(new Persona { Nombre = "Ana", Edad = 3 }, HelperHash.GetHash);
            var b = JsonHelperHash.GenerarHash(new Persona { Nombre = "Ana", Edad = 3 }, HelperHash.GetHash);
            var c = JsonHelperHash.GenerarHash(new Persona { Nombre = "Ana", Edad = 4 }, HelperHash.GetHash);

            Assert.Equal(a, b);
            Assert.NotEqual(a, c);
        }

        [Fact]
        public void Certificados_FirmaConPfxYHmac()
        {
            string ruta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Makes an RSA 2048 key and a self-signed certificate valid for one day, written as
            // .key and .crt beside the GUID path.
            Openssl("req -x509 -newkey rsa:2048 -nodes -subj /CN=prueba -days 1 -keyout " + ruta + ".key -out " + ruta + ".crt");
            // Packs the key and certificate into a .pfx protected with the password pwd.
            Openssl("pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -passout pass:pwd -inkey " + ruta + ".key -in " + ruta + ".crt -out " + ruta + ".pfx");

            string mensaje = "mensaje a firmar";
            // mensaje is replaced in place by the Base64 signature.
            Certificados.FirmarConClavePrivadaCertificado(ref mensaje, "pwd", ruta + ".pfx");

            var publico = (RSACryptoServiceProvider)new X509Certificate2(ruta + ".crt").PublicKey.Key;
            // Verifying with the .crt public key against the SHA1 hash of the original text shows
            // the signature came from the matching private key.
            Assert.True(publico.VerifyHash(Certificados.GetHashSHA1("mensaje a firmar"), CryptoConfig.MapNameToOID("SHA1"), Convert.FromBase64String(mensaje)));
            Assert.Null(Certificados.LoadCertificadoCurrentUser(ruta + ".no"));
            // A null path throws a plain Exception.
            Assert.Throws<Exception>(() => Certificados.FirmarConClavePrivadaCertificado("x", null));

            string hmac = "datos";
            string clave = Convert.ToBase64String(Encoding.UTF8.GetBytes("clave"));
            // The key is given as Base64 and decoded first; the result replaces hmac with the
            // Base64 HMAC-SHA256 of the UTF-8 text, matching the reference computed below.
            Certificados.FirmaHMACSHA256(ref hmac, clave);
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes("clave")))
                Assert.Equal(Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes("datos"))), hmac);
        }

        private static void Openssl(string argumentos)
        {
            using (var p = Process.Start(new ProcessStartInfo("openssl", argumentos) { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Standard error is read to the end before WaitForExit, so a full pipe cannot
                // stall openssl while the test waits for it.
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }
    }

    public class Persona
    {
        public string Nombre { get; set; }
        public int Edad { get; set; }
    }
}
