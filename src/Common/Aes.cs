/*
 * Encrypts and decrypts strings with AES using one fixed key and IV held in static fields, and
 * passes the ciphertext around as Base64. Decrypt_AES reverses Encrypt_AES only because both
 * methods use the same two arrays.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// 本地保存数据的 AES 加解密
    /// </summary>
    public static class Aes
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("JJDown.BackEnd.LocalData.Key.256");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("JJDown.LocalData");

        public static string Encrypt_AES(string Text)
        {
            // Aes.Create defaults to CBC mode with PKCS7 padding, so the output is rounded up to
            // whole 16-byte blocks.
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(Text);
                return Convert.ToBase64String(aes.CreateEncryptor(Key, IV).TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt_AES(string Text)
        {
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
                // Input that is not Base64 throws FormatException. Base64 data not made with this
                // key and IV usually fails the padding check with CryptographicException.
                byte[] data = Convert.FromBase64String(Text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor(Key, IV).TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
