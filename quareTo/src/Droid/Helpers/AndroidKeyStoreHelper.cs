using System;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;

namespace quareTo.Droid.Helpers
{
    /// <summary>
    /// Secret values kept AES-encrypted in the app's private shared preferences; the AES key is
    /// kept beside them, created on first use.
    /// </summary>
    public class AndroidKeyStoreHelper
    {
        private const string PreferencesName = "quareTo.keystore";
        private const string KeyName = "__aes_key";

        private readonly ISharedPreferences _preferences =
            Application.Context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);

        public bool HasKey(string key)
        {
            return _preferences.Contains(key);
        }

        public void SetValue(string key, string value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = GetAesKey();
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value ?? string.Empty), aes.IV);
                var stored = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(stored, 0);
                cipher.CopyTo(stored, aes.IV.Length);
                _preferences.Edit().PutString(key, Convert.ToBase64String(stored)).Commit();
            }
        }

        /// <summary>
        /// Null when nothing is kept under the key.
        /// </summary>
        public string GetValue(string key)
        {
            var stored = _preferences.GetString(key, null);
            if (stored == null)
            {
                return null;
            }
            var bytes = Convert.FromBase64String(stored);
            using (var aes = Aes.Create())
            {
                aes.Key = GetAesKey();
                var iv = new byte[16];
                Array.Copy(bytes, iv, iv.Length);
                return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(iv.Length), iv));
            }
        }

        private byte[] GetAesKey()
        {
            var key = _preferences.GetString(KeyName, null);
            if (key == null)
            {
                key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
                _preferences.Edit().PutString(KeyName, key).Commit();
            }
            return Convert.FromBase64String(key);
        }
    }
}
