using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using PelviLix.Encryption;
using quareTo.Classes.Rest.GGAuthAPI;
using quareTo.Classes.Util;
using quareTo.Extensions;
using quareTo.Services;
using Xamarin.Forms;

namespace quareTo.Authentication
{
    /// <summary>
    /// The user's sign-in: by NID/NIPT and password through the sign-in service, or by the access
    /// token the web login hands over. Claims come from the validated access token.
    /// </summary>
    public class AuthenticationService : INotifyPropertyChanged
    {
        private static readonly string Server = Environment.GetEnvironmentVariable("QUARETO_SERVER") ?? "https://portal.example";

        public static readonly string Issuer = "https://portal.example/FPSTS";
        public static readonly string AudienceUri = "https://mobile.portal.example/";
        public static readonly string LoginUrl = Server + "/WebLogin/Login.aspx";
        public static readonly string LoginSuccessRedirectUrl = Server + "/WebLogin/LoginSuccess.aspx";

        private Dictionary<string, string> _claims = new Dictionary<string, string>();
        private bool _isAuthenticated;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler LoggedIn;
        public event EventHandler LoggedOut;

        public string AccessToken { get; private set; }

        /// <summary>
        /// Seconds the access token is still valid for, as text.
        /// </summary>
        public string Expires { get; private set; }

        /// <summary>
        /// Turning it on raises LoggedIn; the two-factor page turns it on once the second step
        /// succeeds.
        /// </summary>
        public bool IsAuthenticated
        {
            get => _isAuthenticated;
            set
            {
                if (_isAuthenticated == value)
                {
                    return;
                }
                _isAuthenticated = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                if (value)
                {
                    LoggedIn?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// NID of a citizen or NIPT of a business.
        /// </summary>
        public string Id => Claim("nid");
        public string UserName => Claim("name");
        public string Email => Claim("email");
        public string Mobile => Claim("mobile");
        public string ProfileType => Claim("profile_type");
        public string ProfileId => Claim("profile_id");
        public bool IsIndividual => ProfileType == "Individual";
        public bool IsOrganisation => ProfileType == "Organisation";

        /// <summary>
        /// A profile counts as approved once the portal has given it a profile id.
        /// </summary>
        public bool ProfileApproved => !string.IsNullOrEmpty(ProfileId);

        /// <summary>
        /// First letters of the given and family name of a citizen, of the first two words of a
        /// business name.
        /// </summary>
        public string UserNameInitials
        {
            get
            {
                var names = IsIndividual ? new[] { Claim("given_name"), Claim("family_name") } : (UserName ?? string.Empty).Split(' ');
                return string.Concat(names.Where(n => !string.IsNullOrEmpty(n)).Take(2).Select(n => char.ToUpper(n[0])));
            }
        }

        /// <summary>
        /// Encrypts the password for the sign-in service (AES-256 with a fresh key and IV, both
        /// RSA-encrypted with the service's public key) and signs in with it. The username and
        /// password are kept in LocalCache for the biometric login set-up, unless that user already
        /// signs in by fingerprint. A wrong password throws the service's GgException (code "700").
        /// </summary>
        public async Task<bool> AuthenticateByUsernamePasswordAsync(string username, string password)
        {
            var publicKey = await GGAuthClient.GetPublicKey();
            var rsa = new GgEncryption(publicKey.PublicKey);
            Credentials credentials;
            using (var aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.GenerateKey();
                aes.GenerateIV();
                credentials = new Credentials
                {
                    Username = username,
                    PasswordAesEncryptedBase64 = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(password), aes.IV)),
                    AesKeyRsaEncryptedBase64 = Convert.ToBase64String(rsa.RsaEncrypt(aes.Key)),
                    AesInitVectorRsaEncryptedBase64 = Convert.ToBase64String(rsa.RsaEncrypt(aes.IV))
                };
            }

            if (!await AuthenticateAsync(credentials))
            {
                return false;
            }
            if (DependencyService.Get<IBiometricAuthentication>()?.GetBiometricLoginValue(username) != true)
            {
                LocalCache.Add("cacheLastUsername", username);
                LocalCache.Add("cacheLastPassword", password);
            }
            return true;
        }

        /// <summary>
        /// Signs in with credentials already encrypted (those CredentialsManager keeps).
        /// </summary>
        public async Task<bool> AuthenticateAsync(Credentials credentials)
        {
            var response = await GGAuthClient.Authenticate(credentials.Username, credentials.PasswordAesEncryptedBase64,
                credentials.AesKeyRsaEncryptedBase64, credentials.AesInitVectorRsaEncryptedBase64);
            return await AuthenticateByTokenAsync(new Token(response.AccessToken, TokenType.RestAuthJwtAccessToken), credentials);
        }

        /// <summary>
        /// Validates the access token and takes the user's claims from it. A password login
        /// (credentials given) waits for the two-factor page when the portal asks for a second
        /// step; otherwise the user is signed in at once.
        /// </summary>
        public async Task<bool> AuthenticateByTokenAsync(Token token, Credentials credentials)
        {
            var validator = new TokenValidator(token);
            try
            {
                await validator.ValidateAsync();
            }
            catch (SecurityTokenException)
            {
                return false;
            }
            if (!validator.IsValid)
            {
                return false;
            }

            _claims = validator.Claims;
            AccessToken = token.Value;
            Expires = validator.Expires?.ToString();
            CredentialsManager.Set(credentials);
            _isAuthenticated = false;
            IsAuthenticated = credentials == null || !Constants.TWO_FACTOR_AUTH_ENABLED;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            return true;
        }

        public void Logout()
        {
            _claims = new Dictionary<string, string>();
            AccessToken = null;
            Expires = null;
            CredentialsManager.Set(null);
            _ = LocalCache.RemoveAsync("cacheLastUsername");
            _ = LocalCache.RemoveAsync("cacheLastPassword");
            _isAuthenticated = false;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            LoggedOut?.Invoke(this, EventArgs.Empty);
        }

        private string Claim(string type)
        {
            return _claims.TryGetValue(type, out var value) ? value : null;
        }
    }
}
