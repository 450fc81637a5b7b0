// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption of the maker's framework. The
// maker's algorithm and key are not known; this is an own reversible cipher (AES-256-CBC with a
// fixed key and IV of this stand-in, Base64 text), deterministic so that equal texts give equal
// ciphertexts, as the configuration lookups by Encrypt(id) need.
using System;
using System.Security.Cryptography;
using System.Text;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static partial class CLS_Encryption
    {
        private static readonly byte[] Key = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes("stubs/LORVAVEX.PROCNASA CLS_Encryption key"));
        private static readonly byte[] IV = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes("stubs/LORVAVEX.PROCNASA CLS_Encryption iv"));

        /// <summary>
        /// Null or empty text comes back as is.
        /// </summary>
        public static string Encrypt(string Text)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return Text;
            }
            using (Aes aes = Aes.Create())
            using (ICryptoTransform t = aes.CreateEncryptor(Key, IV))
            {
                byte[] data = Encoding.UTF8.GetBytes(Text);
                return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string Text)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return Text;
            }
            using (Aes aes = Aes.Create())
            using (ICryptoTransform t = aes.CreateDecryptor(Key, IV))
            {
                byte[] data = Convert.FromBase64String(Text);
                return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
