/*
 * Encrypts strings to Base64 AES ciphertext and back, using one fixed key and IV shared by both
 * methods. Null or empty input gives null in both directions.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QXAutotrader_net47.Helpers
{
    public static class EncryptionHelper
    {
        /// <summary>
        /// These are 32 UTF-8 bytes, so Aes uses a 256-bit key. The IV below is 16 bytes, the AES
        /// block size.
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("0123456789ABCDEF0123456789ABCDEF");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("Your16CharIV1234");

        public static string EncryptString(string plainText)
        {
            // Empty input returns null, so an empty string does not survive a round trip.
            if (string.IsNullOrEmpty(plainText))
                return null;

            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = IV;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (MemoryStream ms = new MemoryStream())
                {
                    // The writer and CryptoStream must be disposed before ms.ToArray, because
                    // disposal flushes the final padded block. Reading the stream earlier would
                    // miss that block.
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    using (StreamWriter sw = new StreamWriter(cs))
                    {
                        sw.Write(plainText);
                    }
                    byte[] encrypted = ms.ToArray();
                    return Convert.ToBase64String(encrypted);
                }
            }
        }

        public static string DecryptString(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                return null;

            // Bad Base64, a wrong key or corrupt padding all end in the catch and return null, the
            // same result as empty input.
            try
            {
                byte[] cipherBytes = Convert.FromBase64String(cipherText);

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    aes.IV = IV;

                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                    using (MemoryStream ms = new MemoryStream(cipherBytes))
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    using (StreamReader sr = new StreamReader(cs))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch (Exception) 
            {
               
            }
            return null;
        }
    }
}
