using System;
using System.Security.Cryptography;
using System.Text;

namespace com.Drareno.Utility
{
    /// <summary>
    /// Encrypts the trial record with RSA. The key pair is made on first use and kept in this
    /// user's Windows key store under a named container; no key is written in the source.
    /// </summary>
    public class RSA
    {
        private const string KeyContainerName = "Drareno.SoNote.TrialInfo";

        private static RSACryptoServiceProvider CreateProvider()
        {
            CspParameters parameters = new CspParameters();
            parameters.KeyContainerName = KeyContainerName;
            return new RSACryptoServiceProvider(parameters);
        }

        public static string RSAEncrypt(string text)
        {
            using (RSACryptoServiceProvider provider = CreateProvider())
            {
                return Convert.ToBase64String(provider.Encrypt(Encoding.UTF8.GetBytes(text), false));
            }
        }

        public static string RSADecrypt(string text)
        {
            using (RSACryptoServiceProvider provider = CreateProvider())
            {
                return Encoding.UTF8.GetString(provider.Decrypt(Convert.FromBase64String(text), false));
            }
        }

        /// <summary>
        /// Hands back the given registry path as it is: no hidden string is decoded here.
        /// </summary>
        public string DecryptProcess(string text)
        {
            return text;
        }
    }
}
