/*
 * Turns a version string into a hex token. The text is AES-CBC encrypted with a key derived from
 * Constants.APP_PUBLISH_DATE, and the ciphertext bytes are written out as uppercase hex. The same
 * version and publish date always give the same token.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace quareTo.Classes.Util
{
    public class VersionCheckUtils
    {
        public static string VersionCheck(string version)
        {
            return ConvertToHex(EncodedAppVersion(version));
        }


        private static byte[] EncodedAppVersion(string plainText)
        {
            using (AesCryptoServiceProvider aesCrypto = new AesCryptoServiceProvider())
            {
                aesCrypto.Key = GetKeyFromPublishDate();
                aesCrypto.Mode = CipherMode.CBC;
                // A fixed all-zero IV: the result carries no IV, so the same version always gives
                // the same text and the receiver can decrypt it with the key alone.
                aesCrypto.IV = new byte[16];

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesCrypto.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Disposing the writer flushes it and closes the CryptoStream, which
                        // writes the final padded block. ToArray therefore runs only after these
                        // blocks end, and it still works on the closed MemoryStream.
                        using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(plainText);
                        }
                    }

                    return memoryStream.ToArray();
                }
            }
        }
    

        private static byte[] GetKeyFromPublishDate()
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                // SHA-256 yields 32 bytes, so this is an AES-256 key; APP_PUBLISH_DATE must be
                // loaded first, since GetBytes throws on null.
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(Constants.APP_PUBLISH_DATE));
            }
        }

        public static string ConvertToHex(byte[] value)
        {
           // Example: bytes 0A FF become "0A-FF" and then "0AFF".
           return BitConverter.ToString(value).Replace("-", "");
        }

    }
}
