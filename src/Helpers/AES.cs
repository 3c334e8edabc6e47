/*
 * AES encryption of text to base64 and back, as SaveUtillity uses it for the save files. The key
 * is derived from the password and the salt; the initial vector is given as 16 ASCII characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Template.Helpers
{
    public static class AES
    {
        const int keySize = 32;
        const int iterations = 1000;

        public static string Encrypt(string plainText, string password, string salt, string initialVector)
        {
            using (Aes aes = CreateAes(password, salt, initialVector))
            using (var output = new MemoryStream())
            {
                using (var stream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                    stream.Write(plainBytes, 0, plainBytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// The text that Encrypt was given; an empty string when the password, salt or vector
        /// don't match the ones it was encrypted with.
        /// </summary>
        public static string Decrypt(string cipherText, string password, string salt, string initialVector)
        {
            try
            {
                using (Aes aes = CreateAes(password, salt, initialVector))
                using (var input = new MemoryStream(Convert.FromBase64String(cipherText)))
                using (var stream = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (CryptographicException)
            {
                Debug.LogWarning("Could not decrypt: wrong password, salt or initial vector");
                return string.Empty;
            }
        }

        static Aes CreateAes(string password, string salt, string initialVector)
        {
            Aes aes = Aes.Create();
            using (var keyBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), iterations))
            {
                aes.Key = keyBytes.GetBytes(keySize);
            }
            aes.IV = Encoding.ASCII.GetBytes(initialVector);
            return aes;
        }
    }
}
