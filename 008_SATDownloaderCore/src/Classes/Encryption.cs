/*
 * Static string encryption helpers that return or accept Base64 ciphertext. Encrypt and Decrypt
 * form a pair: both derive a key with PasswordDeriveBytes from a pass phrase, salt, hash name and
 * iteration count, then run Rijndael in CBC mode with an IV taken from a string's ASCII bytes, so
 * text round-trips only when all six parameters match. DecryptAES hashes its key and IV strings
 * instead, and DecryptReverse is a keyless character shift. The one-argument overloads supply
 * fixed built-in parameters.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SATDownloaderCore.Classes
{
    public static class Encryption
    {
        #region Encrypt

        /// <summary>
        /// Decrypt(string) passes the same built-in parameters, so this output is meant to be read
        /// back there.
        /// </summary>
        public static string Encrypt(string text)
        {
            /* This is an AES weak encription algorithm. 
             * If you are looking for a more robus algorithm, use Encrypt(...) with your parameters.*/

            return Encryption.Encrypt(text,
                        "PASS_PHRASE_PLACEHOLDER",
                        "SALT_VALUE_PLACEHOLDER",
                        Encoding.UTF8.GetString(new byte[] { 0x53, 0x48, 0x41, 0x31 }),
                        2,
                        Encoding.UTF8.GetString(new byte[] { 0x40, 0x31, 0x42, 0x32, 0x63, 0x33, 0x44, 0x34, 0x65, 0x35, 0x46, 0x36, 0x67, 0x37, 0x48, 0x38 }),
                        256);
        }

        public static string Encrypt(string text, string PassPhrase, string SaltValue, string HashAlgorithm, int PasswordIterations, string InitVector, int KeySize)
        {
            // The ASCII bytes become the IV as they are, so the string must encode to exactly 16
            // bytes, the Rijndael block size, or CreateEncryptor throws.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(InitVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(SaltValue);
            byte[] textBytes = Encoding.UTF8.GetBytes(text);

            PasswordDeriveBytes password = new PasswordDeriveBytes(
                PassPhrase, saltValueBytes, HashAlgorithm, PasswordIterations
            );
            // KeySize is in bits: 256 gives a 32-byte key.
            byte[] keyBytes = password.GetBytes(KeySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged
            {
                Mode = CipherMode.CBC
            };

            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(
                keyBytes, initVectorBytes
            );

            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(
                memoryStream, encryptor, CryptoStreamMode.Write
            );
            cryptoStream.Write(textBytes, 0, textBytes.Length);
            // FlushFinalBlock writes the last padded block; without it ToArray would miss the tail
            // of the ciphertext.
            cryptoStream.FlushFinalBlock();

            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();

            string cipherText = Convert.ToBase64String(cipherTextBytes);

            return cipherText;
        }

        #endregion

        #region Decrypt

        public static string DecryptReverse(string cipherText)
        {
            // Simple implementation of Reverse Encryption method
            if (cipherText.Length > 0)
            {
                // Each character is lowered by a step that starts at 121 and grows by one, then
                // the array is reversed: codes 200 and 200 become 79 and 78, returned as 78 then
                // 79. Null input throws on Length.
                int n = 121;
                char[] chars = cipherText.ToCharArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    chars[i] = (char)(chars[i] - n);
                    n++;
                }
                Array.Reverse(chars);
                return string.Join("", chars);
            }
            else
                return string.Empty;
        }

        public static string Decrypt(string cipherText)
        {
            /* This is an AES weak encription algorithm. 
             * If you are looking for a more robus algorithm, use Decrypt(...) with your parameters.*/

            return Encryption.Decrypt(cipherText,
                        "PASS_PHRASE_PLACEHOLDER",
                        "SALT_VALUE_PLACEHOLDER",
                        Encoding.UTF8.GetString(new byte[] { 0x53, 0x48, 0x41, 0x31 }),
                        2,
                        Encoding.UTF8.GetString(new byte[] { 0x40, 0x31, 0x42, 0x32, 0x63, 0x33, 0x44, 0x34, 0x65, 0x35, 0x46, 0x36, 0x67, 0x37, 0x48, 0x38 }),
                        256);
        }

        public static string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int KeySize)
        {
            byte[] init_vector_bytes = Encoding.ASCII.GetBytes(initVector);
            byte[] salt_value_bytes = Encoding.ASCII.GetBytes(saltValue);
            // Must be Base64 from Encrypt with the same parameters; text that is not valid Base64
            // throws FormatException.
            byte[] cipher_text_bytes = Convert.FromBase64String(cipherText);

            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, salt_value_bytes, hashAlgorithm, passwordIterations);
            byte[] key_bytes = password.GetBytes(KeySize / 8);

            RijndaelManaged symmetric_key = new RijndaelManaged
            {
                Mode = CipherMode.CBC
            };

            ICryptoTransform decryptor = symmetric_key.CreateDecryptor(key_bytes, init_vector_bytes);
            MemoryStream memory_stream = new MemoryStream(cipher_text_bytes);
            CryptoStream crypto_stream = new CryptoStream(memory_stream, decryptor, CryptoStreamMode.Read);

            byte[] plain_text_bytes = new byte[0];
            // The buffer is sized to the ciphertext because removing padding never makes the
            // plaintext longer; the loop reads until the stream ends and only decryptedByteCount
            // bytes are decoded, e.g. 32 cipher bytes hold at most 31 plaintext bytes.
            Array.Resize<byte>(ref plain_text_bytes, cipher_text_bytes.Length);
            int decryptedByteCount = 0;
            int readCount;
            while ((readCount = crypto_stream.Read(plain_text_bytes, decryptedByteCount, plain_text_bytes.Length - decryptedByteCount)) > 0)
                decryptedByteCount += readCount;

            memory_stream.Close();
            crypto_stream.Close();
            return Encoding.UTF8.GetString(plain_text_bytes, 0, decryptedByteCount);
        }

        public static string DecryptAES(string cipherText)
        {
            return DecryptAES(cipherText
                , "AES_KEY_PLACEHOLDER"
                , "AES_IV_PLACEHOLDER");
        }

        /// <summary>   
        /// Decrypt the given string using AES. The string can be decrypted if   
        /// you have the same Key and IV when encrypting.   
        /// </summary>   
        /// <param name="cipherText">Base 64 encoded string</param>   
        /// <param name="key">Encryption Key</param>   
        /// <param name="iv">IV to be used for decryption</param>   
        /// <returns>Decrypted string</returns>   
        public static string DecryptAES(string cipherText, string key, string iv)
        {
            // Empty strings are rejected like null, each with ArgumentNullException.
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipher_text");
            if (key == null || key.Length <= 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length <= 0)
                throw new ArgumentNullException("iv");

            //Declare the string used to hold   
            // the decrypted text.   
            string plaintext = null;
            using (Aes aesAlg = Aes.Create())
            {
                // Hashing makes strings of any length usable: SHA-256 yields a 32-byte AES-256 key
                // and MD5 a 16-byte IV.
                aesAlg.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
                aesAlg.IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(iv));

                // Create a decrytor to perform the stream transform.   
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.   
                using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // Decodes the plaintext as UTF-8 unless a byte-order mark names another
                        // encoding.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream   
                            // and place them in a string.   
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }

        #endregion
    }
}
