using Newtonsoft.Json;
using quareTo.Services;

namespace quareTo.Authentication
{
    /// <summary>
    /// The sign-in request of the last password login, as sent: the password AES-encrypted, the
    /// AES key and IV RSA-encrypted with the sign-in service's key.
    /// </summary>
    public class Credentials
    {
        public string Username { get; set; }
        public string PasswordAesEncryptedBase64 { get; set; }
        public string AesKeyRsaEncryptedBase64 { get; set; }
        public string AesInitVectorRsaEncryptedBase64 { get; set; }
    }

    /// <summary>
    /// Keeps the credentials of the current sign-in in LocalCache, for the profile pages and the
    /// remembered login at start.
    /// </summary>
    public static class CredentialsManager
    {
        private const string Key = "credentials";

        /// <summary>
        /// Empty credentials (all null) when none are kept.
        /// </summary>
        public static Credentials Get()
        {
            return LocalCache.Get(Key) is string json ? JsonConvert.DeserializeObject<Credentials>(json) : new Credentials();
        }

        /// <summary>
        /// Null forgets the kept credentials.
        /// </summary>
        public static void Set(Credentials credentials)
        {
            if (credentials == null)
            {
                _ = LocalCache.RemoveAsync(Key);
            }
            else
            {
                LocalCache.Add(Key, JsonConvert.SerializeObject(credentials));
            }
        }
    }
}
