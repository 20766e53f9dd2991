/*
 * Three static helpers return Base64 text: an MD5 digest of a string, a random value from a new
 * GUID, and a SHA-256 digest of UTF-8 bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace PrileTia.Utilidades.Generales.Hash
{
    public static class HelperHash
    {
        public static string Md5Hash(string cadena)
        {
            MD5 md5 = MD5.Create();
            // Hashes the raw UTF-16 code units, two bytes per char, so "ab" hashes 4 bytes and
            // gives a different result from GetHash's UTF-8 input.
            byte[] inputBytes = new byte[cadena.Length * 2];

            Buffer.BlockCopy(cadena.ToCharArray(), 0, inputBytes, 0, inputBytes.Length);
            return Convert.ToBase64String(md5.ComputeHash(inputBytes));
        }

        public static string GenerateRamdom()
        {
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        }

        public static string GetHash(string input)
        {
            HashAlgorithm hashAlgorithm = new SHA256CryptoServiceProvider();
            byte[] byteValue = Encoding.UTF8.GetBytes(input);
            byte[] byteHash = hashAlgorithm.ComputeHash(byteValue);
            return Convert.ToBase64String(byteHash);
        }
    }
}
