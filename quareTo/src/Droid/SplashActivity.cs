/*
 * Launcher activity that starts MainActivity each time it resumes. NoHistory drops it from the
 * back stack. The StartActivity call runs inside a Task on a background thread rather than
 * directly in OnResume.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;

namespace quareTo.Droid
{
    [Activity(Label = "@string/ApplicationName",
        Icon = "@drawable/icon",
        Theme = "@style/MyTheme.Splash",
        MainLauncher = true,
        NoHistory = true,
        ConfigurationChanges = ConfigChanges.Orientation |
                               ConfigChanges.ScreenSize)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();
            Task startupWork = new Task(() =>
            {
                StartActivity(new Intent(Application.Context, typeof(MainActivity)));
            });
            startupWork.Start();
        }
    }
}
