using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BelsaNor
{
    /// <summary>
    /// Encrypts the licence bookkeeping values with AES under the licence's key and IV. The
    /// result is Base64 text.
    /// </summary>
    public static class AesOperation
    {
        public static string Encrypt(string plainText, byte[] iv, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }
    }
}
