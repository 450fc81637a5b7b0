// Stand-in for LORVAVEX.PROCNASA.Funciones of the maker's framework: the members the parts call.
using System.Security.Cryptography;
using System.Text;

namespace LORVAVEX.PROCNASA
{
    public static partial class Funciones
    {
        /// <summary>
        /// SHA-256 of the UTF-8 text, as lower-case hexadecimal.
        /// </summary>
        /// <summary>
        /// Encodes a password the way the password table stores it. The maker's algorithm is hidden and not
        /// reproduced: this stand-in's own one-way encoding is the SHA-256 hash, upper-case in the alternate form.
        /// </summary>
        public static string Codifica_(string Text, bool Alternate = false)
        {
            string hash = GetHash_SHA256(Text);
            return Alternate ? hash.ToUpperInvariant() : hash;
        }

        public static string GetHash_SHA256(string Text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder s = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(Text ?? string.Empty)))
                {
                    s.Append(b.ToString("x2"));
                }
                return s.ToString();
            }
        }
    }
}
