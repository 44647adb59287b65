using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Util;


namespace quareTo.Droid
{
    /// <summary>
    /// UiMode is listed so that a system dark/light switch reaches OnConfigurationChanged instead
    /// of recreating the activity. That override re-applies the theme.
    /// </summary>
    [Activity(Label = "@string/ApplicationName",
        Icon = "@drawable/icon",
        Theme = "@style/MyTheme",
        MainLauncher = false,
        ConfigurationChanges = ConfigChanges.Orientation |
                               ConfigChanges.KeyboardHidden |
                               ConfigChanges.UiMode |
                               ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            // This handler accepts a server certificate only when the platform reported no policy
            // errors.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += (s, c, k, e) => { return e == System.Net.Security.SslPolicyErrors.None; };
#if DEBUG
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                WebView.SetWebContentsDebuggingEnabled(true);
            }
#endif

            // The crash handlers are installed before the Forms and plugin setup below, so
            // failures during that setup are already logged.
            Java.Lang.Thread.DefaultUncaughtExceptionHandler = new CustomExceptionHandler();
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            global::Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
           
            CarouselView.FormsPlugin.Droid.CarouselViewRenderer.Init();

            global::Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Plugin.Fingerprint.CrossFingerprint.SetCurrentActivityResolver(() => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);

            var app = new App();

            // The theme is chosen before LoadApplication so the first page renders with the
            // matching resource dictionary.
            ChangeUiMode(app, Resources.Configuration.UiMode);

            LoadApplication(app);
        }

        //Kjo metode anullon veprimet standarde qe pritet te ndodhin kur perdoruesi shtyp butonin "Back" te pajisjes
        public override void OnBackPressed()
        {
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            Log.Error("al.solvavik.quareTo", e.Exception.StackTrace);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Application.Current can be null or another type here, and the theme is switched only
            // for this App.
            if (Xamarin.Forms.Application.Current is App app)
                ChangeUiMode(app, newConfig.UiMode);
        }

        /// <summary>
        /// This only acts on Android 10 (Q) and later, so older versions keep whatever theme App
        /// starts with. The App.AppTheme check avoids rebuilding the dictionary when the mode is
        /// unchanged, since rotation also raises configuration changes.
        /// </summary>
        private static void ChangeUiMode(App app, Android.Content.Res.UiMode uiMode)
        {
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q && app != null)
            {
                var themeSetting = uiMode & Android.Content.Res.UiMode.NightMask;
                if (themeSetting == Android.Content.Res.UiMode.NightYes)
                {
                    if (App.AppTheme != "dark")
                    {
                        app.Resources = new Styles.DarkTheme();
                        App.AppTheme = "dark";
                    }
                }
                else
                {
                    if (App.AppTheme != "light")
                    {
                        app.Resources = new Styles.LightTheme();
                        App.AppTheme = "light";
                    }
                }
            }
        }
    }
}
