using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace com.Drareno.Utility
{
    /// <summary>
    /// DES over UTF-8 text, Base64 out; the key is the password's first 8 bytes (zero-padded),
    /// also used as the IV. Text that does not decrypt (empty, or never encrypted) comes back as
    /// it was given.
    /// </summary>
    public static class DES
    {
        private static byte[] Key(string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
            Array.Resize(ref bytes, 8);
            return bytes;
        }

        public static string EncryptDES(string text, string key)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(Key(key), Key(key)), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                    cs.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static string DecryptDES(string text, string key)
        {
            try
            {
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(Key(key), Key(key)), CryptoStreamMode.Write))
                    {
                        byte[] data = Convert.FromBase64String(text);
                        cs.Write(data, 0, data.Length);
                    }
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (Exception)
            {
                return text;
            }
        }
    }
}
