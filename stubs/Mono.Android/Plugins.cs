// Stand-in for the AndroidX bindings (AppCompat, Core, Biometric) and the plugins Plugin.CurrentActivity,
// Plugin.Fingerprint and Plugin.Permissions: permissions and fingerprints are answered by the device
// settings in Android.Runtime.Phone.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Phone.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.Content.Resources
{
    /// <summary>The renderers import this namespace; nothing in it is called.</summary>
    public static class ResourcesCompat { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>The user answers the permission dialog as the device settings say.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            if (permissions.All(Phone.Granted.Contains))
                return;
            foreach (var p in permissions)
                if (Phone.GrantOnRequest)
                    Phone.Granted.Add(p);
            Phone.Record((Phone.GrantOnRequest ? "granted " : "denied ") + string.Join(", ", permissions));
        }
    }
}

namespace AndroidX.Core.Hardware.Fingerprint
{
    public class FingerprintManagerCompat : Java.Lang.Object
    {
        public static FingerprintManagerCompat From(Context context) => new FingerprintManagerCompat();

        public bool IsHardwareDetected => Phone.FingerprintHardware;
        public bool HasEnrolledFingerprints => Phone.FingerprintHardware && Phone.EnrolledFingerprints;
    }
}

namespace AndroidX.Biometric
{
    public class FingerprintDialogFragment : Java.Lang.Object
    {
        /// <summary>The dialog's layout: the fingerprint icon (the app's id "fingerprint_icon").</summary>
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var layout = new ViewGroup(Application.Context);
            layout.AddView(new ImageView(Application.Context) { Id = Application.Context.Resources.GetIdentifier("fingerprint_icon", "id", Application.Context.PackageName) });
            return layout;
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        class CurrentActivityImplementation : ICurrentActivity
        {
            Activity first;

            /// <summary>The activity in front; the one given to Init until the device knows of one.</summary>
            public Activity Activity => Phone.CurrentActivity ?? first;

            public void Init(Activity activity, Bundle bundle) => first = activity;
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason) { Title = title; Reason = reason; }

        public string Title { get; }
        public string Reason { get; }
    }

    public enum FingerprintAuthenticationResultStatus { Succeeded, Failed, NotAvailable }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    }

    public interface IFingerprint
    {
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config);
    }
}

namespace Plugin.Fingerprint
{
    using Plugin.Fingerprint.Abstractions;

    public static class CrossFingerprint
    {
        static Func<Activity> activityResolver;

        public static IFingerprint Current { get; } = new FingerprintImplementation();

        public static void SetCurrentActivityResolver(Func<Activity> resolver) => activityResolver = resolver;

        /// <summary>The user touches the sensor: an enrolled finger authenticates, otherwise the device refuses.</summary>
        class FingerprintImplementation : IFingerprint
        {
            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
            {
                var status = !Phone.FingerprintHardware || activityResolver?.Invoke() == null ? FingerprintAuthenticationResultStatus.NotAvailable
                    : Phone.EnrolledFingerprints ? FingerprintAuthenticationResultStatus.Succeeded : FingerprintAuthenticationResultStatus.Failed;
                Phone.Record("fingerprint \"" + config.Title + "\": " + status);
                return Task.FromResult(new FingerprintAuthenticationResult { Status = status });
            }
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public abstract class BasePermission
    {
        internal abstract string Name { get; }
    }

    public class MicrophonePermission : BasePermission
    {
        internal override string Name => Android.Manifest.Permission.RecordAudio;
    }

    public class Permissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(Phone.Granted.Contains(new T().Name) ? PermissionStatus.Granted : PermissionStatus.Denied);

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            AndroidX.Core.App.ActivityCompat.RequestPermissions(Phone.CurrentActivity, new[] { new T().Name }, 0);
            return CheckPermissionStatusAsync<T>();
        }
    }

    public static class CrossPermissions
    {
        public static Permissions Current { get; } = new Permissions();
    }
}
