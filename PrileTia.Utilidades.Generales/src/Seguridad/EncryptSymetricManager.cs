/*
 * Encrypts and decrypts strings and byte arrays with Rijndael, using a 128-bit block, a 256-bit
 * key size, CBC mode and PKCS7 padding. The key and IV live as Base64 text in clave and iv and are
 * decoded back into the algorithm before every operation, so assigning either property takes
 * effect on the next call. String methods use UTF-8 plaintext and Base64 ciphertext; the byte
 * methods work on raw bytes. GenerarClaves replaces both values with fresh random ones.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PrileTia.Utilidades.Generales.Seguridad
{
    public class EncryptSymetricManager
    {
        private SymmetricAlgorithm _algoritmo;
        /// <summary>
        /// Base64 text decoded into the algorithm's key before each operation. With KeySize 256, it
        /// is expected to decode to 32 bytes.
        /// </summary>
        public string clave { get; set; }
        /// <summary>
        /// Base64 text that must decode to 16 bytes, matching the 128-bit block size.
        /// </summary>
        public string iv { get; set; }
        public SymmetricAlgorithm Algoritmo
        {
            get { return _algoritmo; }
        }

        public EncryptSymetricManager()
        {
            _algoritmo = SymmetricAlgorithm.Create("Rijndael");

            // Valores iniciales
            clave = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";
            iv = "AAAAAAAAAAAAAAAAAAAAAA==";

            configurarAlgoritmo();
        }

        private void configurarAlgoritmo()
        {
            // The sizes, mode and padding are set before configurarIV assigns the key and IV, so
            // those values are checked against these settings.
            this._algoritmo.BlockSize = 128;
            this._algoritmo.KeySize = 256;
            this._algoritmo.Mode = CipherMode.CBC;
            this._algoritmo.Padding = PaddingMode.PKCS7;

            configurarIV();
        }

        /// <summary>
        /// Loads both the key and the IV from the properties. Invalid Base64 throws
        /// FormatException, and a wrong byte length throws CryptographicException.
        /// </summary>
        private void configurarIV()
        {
            _algoritmo.Key = Convert.FromBase64String(clave);
            _algoritmo.IV = Convert.FromBase64String(iv);
        }

        /// <summary>
        /// PKCS7 padding added by FlushFinalBlock always grows the output to the next multiple of
        /// 16. For example, 5 UTF-8 bytes give 16 bytes of ciphertext, and 16 bytes give 32.
        /// MemoryStream.ToArray still works after Close. A null texto throws in GetBytes.
        /// </summary>
        public string Encriptar(string texto)
        {

            configurarIV();

            ICryptoTransform encryptor = _algoritmo.CreateEncryptor();
            byte[] mensajeBytes = Encoding.UTF8.GetBytes(texto);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(mensajeBytes, 0, mensajeBytes.Length);
            cryptoStream.FlushFinalBlock();
            memoryStream.Close();
            cryptoStream.Close();

            return Convert.ToBase64String(memoryStream.ToArray());
        }

        /// <summary>
        /// Same steps as Encriptar, but on raw bytes with no text encoding, returning the
        /// ciphertext bytes.
        /// </summary>
        public byte[] EncriptarByte(byte[] textoPlano)
        {
            configurarIV();

            ICryptoTransform encryptor = _algoritmo.CreateEncryptor();
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(textoPlano, 0, textoPlano.Length);
            cryptoStream.FlushFinalBlock();
            memoryStream.Close();
            cryptoStream.Close();

            return memoryStream.ToArray();
        }

        /// <summary>
        /// Returns null for null or empty input. The buffer is sized to the ciphertext, since
        /// unpadded plaintext is never longer, and is then trimmed to the count the Read call
        /// returned. A wrong key or IV usually surfaces as a CryptographicException about padding.
        /// </summary>
        public byte[] DesencriptarByte(byte[] mensajeEncriptado)
        {
            if (mensajeEncriptado != null && mensajeEncriptado.Length > 0)
            {
                configurarIV();

                byte[] bufferMensaje = new byte[mensajeEncriptado.Length];

                ICryptoTransform descryp = _algoritmo.CreateDecryptor();
                MemoryStream msDescifrar = new MemoryStream(mensajeEncriptado);
                CryptoStream csStream = new CryptoStream(msDescifrar, descryp, CryptoStreamMode.Read);

                var can = csStream.Read(bufferMensaje, 0, bufferMensaje.Length);

                Array.Resize(ref bufferMensaje, can);

                return bufferMensaje;
            }

            return null;
        }

        /// <summary>
        /// Expects Base64 ciphertext. Null or empty input returns null, and the bytes read are
        /// decoded as UTF-8.
        /// </summary>
        public string Desencriptar(string mensajeEncriptado)
        {
            if (!String.IsNullOrEmpty(mensajeEncriptado))
            {
                configurarIV();

                byte[] data = Convert.FromBase64String(mensajeEncriptado);
                byte[] bufferMensaje = new byte[data.Length];

                ICryptoTransform descryp = _algoritmo.CreateDecryptor();
                MemoryStream msDescifrar = new MemoryStream(data);
                CryptoStream csStream = new CryptoStream(msDescifrar, descryp, CryptoStreamMode.Read);

                var can = csStream.Read(bufferMensaje, 0, bufferMensaje.Length);

                return System.Text.Encoding.UTF8.GetString(bufferMensaje, 0, can);
            }

            return null;
        }

        /// <summary>
        /// Both properties are updated along with the algorithm, so later calls, which reload from
        /// the properties, keep using the new pair.
        /// </summary>
        public void GenerarClaves()
        {
            this.iv = this.GenerarIV();
            this.clave = this.GenerarClave();
        }

        public string GenerarIV()
        {
            _algoritmo.GenerateIV();
            return Convert.ToBase64String(_algoritmo.IV);
        }

        /// <summary>
        /// The length comes from KeySize, so 256 / 8 gives 32 random bytes.
        /// </summary>
        public string GenerarClave()
        {
            var random = System.Security.Cryptography.RandomNumberGenerator.Create();
            byte[] nuevaClave = new byte[this._algoritmo.KeySize / 8];
            random.GetBytes(nuevaClave);
            this._algoritmo.Key = nuevaClave;
            return Convert.ToBase64String(_algoritmo.Key);
        }

    }
}
