/*
 * Handles fingerprint login for the shared code in two steps. SetUpBiometricAuthentication takes
 * the last username and password from LocalCache, confirms them with a fingerprint prompt, copies
 * them into the Android keystore and turns on a persisted enabled flag. BiometricLogin later asks
 * for a fingerprint and hands the stored pair to the caller. The enabled flag lives in LocalCache
 * while the credentials live in the keystore, and GetBiometricLoginValue checks both. Availability
 * needs the fingerprint permission, detected hardware and at least one enrolled fingerprint.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Hardware.Fingerprints;
using AndroidX.Core.Content;
using AndroidX.Core.Hardware.Fingerprint;
using quareTo.Droid.Helpers;
using quareTo.Extensions;
using quareTo.Services;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

[assembly: Xamarin.Forms.Dependency(typeof(quareTo.Droid.Dependencies.AndroidBiometricAuthentication))]

namespace quareTo.Droid.Dependencies
{
    public class AndroidBiometricAuthentication : IBiometricAuthentication
    {
        /// <summary>
        /// Holds the saved "username" and "password" entries used by setup, login and
        /// GetBiometricLoginValue.
        /// </summary>
        private readonly AndroidKeyStoreHelper keyStore = new AndroidKeyStoreHelper();
        
        async Task IBiometricAuthentication.BiometricLogin(Action<string, string> onSuccess, Action<string> onError)
        {
            var authResult = await CrossFingerprint.Current.AuthenticateAsync(
                new AuthenticationRequestConfiguration(
                    "Hyrje",
                    "Identifikohu me shenjën e gishtit")
            );

            // A failed or cancelled prompt reports an error and never touches the keystore.
            if (!authResult.Authenticated)
            {
                //Could not be authenticated.
                onError.Invoke("Identifikimi biometrik dështoi!");
                return;
            }

            // A valid fingerprint is not enough: the login still fails when setup never saved both
            // credentials.
            var success = this.TryGetCredentials(out var username, out var password);

            if (!success)
            {
                onError.Invoke("Të dhënat e përdoruesit nuk janë ruajtur! Ju lutemi identifikohuni me ID dhe fjalëkalim!");
                return;
            }

            onSuccess?.Invoke(username, password);
        }

        bool IBiometricAuthentication.GetBiometricLoginValue(string forUsername)
        {
            // Example: with the flag on and "userA" stored, a null argument or "userA" gives true
            // and "userB" gives false. With the flag off, the result is always false.
            return this.IsBiometricLoginEnabled
                   && (forUsername == null || forUsername == this.keyStore.GetValue("username"));
        }

        void IBiometricAuthentication.SetBiometricLoginValue(bool value)
        {
            this.IsBiometricLoginEnabled = value;
        }

        string IBiometricAuthentication.GetBiometricType()
        {
            return IsFingerprintAuthenticationAvailable ? "Identifikimi biometrik" : null;
        }

        bool IBiometricAuthentication.IsBiometricAuthenticationAvailable()
        {
            return IsFingerprintAuthenticationAvailable;
        }

        private void SaveUserToSecureVault(string username, string password)
        {
            this.keyStore.SetValue("username", username);
            this.keyStore.SetValue("password", password);
        }

        async Task IBiometricAuthentication.SetUpBiometricAuthentication(Action onSuccess, Action<string> onError)
        {
            var lastUsername = LocalCache.Get("cacheLastUsername");
            var lastPassword = LocalCache.Get("cacheLastPassword");

            // Both cached values must be non-empty strings. A missing key, another type or ""
            // stops setup before any prompt.
            if (!(lastUsername is string username) || !(lastPassword is string password)
                || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                onError.Invoke("Të dhënat e përdoruesit nuk janë ruajtur! Ju lutemi identifikohuni me ID dhe fjalëkalim dhe më pas riprovoni të aktivizoni identifikimin me shenjën e gishtit!");
                return;
            }

            var authResult = await CrossFingerprint.Current.AuthenticateAsync(
                new AuthenticationRequestConfiguration(
                    "Hyrje",
                    "Aprovo me shenjën e gishtit për të vazhduar")
            );

            if (!authResult.Authenticated)
            {
                onError.Invoke("Identifikimi biometrik dështoi!");
                return;
            }
            
            // Credentials are written before the flag is set, so an exception in SetValue leaves
            // login disabled.
            this.SaveUserToSecureVault(username, password);

            this.IsBiometricLoginEnabled = true;
            
            // The plain cached copies are removed after the keystore write. Another setup call
            // then fails the check above until those entries are cached again.
            await LocalCache.RemoveAsync("cacheLastUsername");
            await LocalCache.RemoveAsync("cacheLastPassword");

            onSuccess?.Invoke();
        }

        private bool IsBiometricLoginEnabled
        {
            // A missing entry or a non-bool value counts as disabled.
            get => LocalCache.Get("biometricLoginEnabled") is bool enabled && enabled;
            set => LocalCache.Add("biometricLoginEnabled", value);
        }

        private bool IsFingerprintAuthenticationAvailable
        {
            get
            {
                var context = global::Android.App.Application.Context;

                // Without the fingerprint permission, the result is false before any manager is
                // queried.
                if (ContextCompat.CheckSelfPermission(context, "android.permission.USE_FINGERPRINT")
                    != Permission.Granted)
                {
                    return false;
                }
                else if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.M)
                {
                    // Below API 23 (M), the compat manager is used.
                    var fingerprintManager = FingerprintManagerCompat.From(context);
                    return fingerprintManager != null && fingerprintManager.IsHardwareDetected && fingerprintManager.HasEnrolledFingerprints;
                }
                else
                {
                    // From API 23 on, the platform service is used. A null service counts as
                    // unavailable.
                    var fingerprintManager = (FingerprintManager)context.GetSystemService("fingerprint");
                    return fingerprintManager != null && fingerprintManager.IsHardwareDetected && fingerprintManager.HasEnrolledFingerprints;
                }
            }
        }

        private bool TryGetCredentials(out string username, out string password)
        {
            try
            {
                // Both keys must exist. If either is missing, the code falls through to null
                // outputs and false.
                if (this.keyStore.HasKey("username") && this.keyStore.HasKey("password"))
                {
                    username = this.keyStore.GetValue("username");
                    password = this.keyStore.GetValue("password");

                    // The values are already assigned here, so an empty one is returned together
                    // with false.
                    return !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password);
                }
            }
            catch (Exception)
            {
                //Do nothing.
            }
            
            // Also reached when the keystore throws, since that exception is swallowed.
            username = null;
            password = null;
            return false;
        }
    }
}
