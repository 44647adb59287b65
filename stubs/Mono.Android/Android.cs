// Stand-in for Mono.Android (Android.App, Android.Content, Android.OS, Android.Runtime, Android.Util,
// Android.Net, Android.Graphics, Android.Views, Android.Widget, Android.Hardware, Java.Lang, Java.IO):
// the members quareTo.Droid calls, backed by the plain device in Android.Runtime.Phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        /// <summary>Android's default: the activity finishes and the one below it comes back.</summary>
        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            IsFinishing = true;
            Phone.Finish(this);
        }

        internal void Create() { OnCreate(null); OnStart(); OnResume(); }
        internal void Pause() => OnPause();
        internal void Resume() => OnResume();
        internal void Destroy() { OnStop(); OnDestroy(); }
    }

    public class Application : Context
    {
        public static Context Context => Phone.AppContext;
    }

    public enum DownloadNetwork { Mobile = 1, Wifi = 2 }
    public enum DownloadVisibility { Visible = 0, VisibleNotifyCompleted = 1, Hidden = 2 }

    public class DownloadManager : Java.Lang.Object
    {
        public static DownloadManager FromContext(Context context) => new DownloadManager();

        /// <summary>Registers a file already on the device: it shows in the device's downloads.</summary>
        public long AddCompletedDownload(string title, string description, bool isMediaScannerScannable, string mimeType, string path, long length, bool showNotification)
        {
            Phone.Downloaded(path);
            return Phone.Downloads.Count;
        }

        /// <summary>Downloads the address into the request's destination in the background.</summary>
        public long Enqueue(Request request)
        {
            var url = request.Uri.ToString();
            var path = request.Destination ?? Path.Combine(Phone.ExternalFilesDir(Android.OS.Environment.DirectoryDownloads), Path.GetFileName(new System.Uri(url).LocalPath));
            Phone.Track(async () =>
            {
                try
                {
                    using var http = new HttpClient();
                    var bytes = await http.GetByteArrayAsync(url);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    await File.WriteAllBytesAsync(path, bytes);
                    Phone.Downloaded(path);
                }
                catch (Exception ex)
                {
                    Phone.Record("download failed: " + url + " (" + ex.Message + ")");
                }
            });
            return Phone.Downloads.Count + 1;
        }

        public class Request : Java.Lang.Object
        {
            internal Android.Net.Uri Uri;
            internal string Destination;

            public Request(Android.Net.Uri uri) { Uri = uri; }

            public void AllowScanningByMediaScanner() { }
            public Request SetAllowedNetworkTypes(DownloadNetwork flags) => this;
            public Request SetAllowedOverRoaming(bool allowed) => this;
            public Request SetAllowedOverMetered(bool allow) => this;
            public Request SetTitle(string title) => this;
            public Request SetDescription(string description) => this;
            public Request SetMimeType(string mimeType) => this;
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request SetVisibleInDownloadsUi(bool isVisible) => this;

            /// <summary>The subpath is appended to the folder as Android does, even when it looks absolute.</summary>
            public Request SetDestinationInExternalFilesDir(Context context, string dirType, string subPath)
            {
                Destination = Path.Join(context.GetExternalFilesDir(dirType).AbsolutePath, subPath);
                return this;
            }

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                Destination = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(dirType).AbsolutePath, subPath);
                return this;
            }
        }
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public class Intent : Java.Lang.Object
    {
        internal Type Activity;

        public Intent(Context packageContext, Type type) { Activity = type; }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string FingerprintService = "fingerprint";

        public string PackageName => Phone.Manifest.Root.Attribute("package")?.Value;
        public PackageManager PackageManager { get; } = new PackageManager();
        public Resources Resources => Phone.Resources;

        /// <summary>As on Android, the activity is started on the main thread once the caller's work is done.</summary>
        public void StartActivity(Intent intent) => Phone.Post(() => Phone.Launch(intent.Activity));

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            WindowService => new Android.Views.WindowManager(),
            FingerprintService => Phone.FingerprintHardware ? new Android.Hardware.Fingerprints.FingerprintManager() : null,
            _ => null
        };

        public Java.IO.File GetExternalFilesDir(string type) => new Java.IO.File(Phone.ExternalFilesDir(type));

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(Path.Combine(Phone.DataFolder, "shared_prefs", name + ".xml"));
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
        bool Commit();
    }

    /// <summary>Kept as Android keeps them: a map of strings in an XML file of the app's data folder.</summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string file;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public SharedPreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
                foreach (var e in XDocument.Load(file).Root.Elements("string"))
                    values[(string)e.Attribute("name")] = e.Value;
        }

        public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? v : defValue;
        public bool Contains(string key) => values.ContainsKey(key);
        public ISharedPreferencesEditor Edit() => this;

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            values[key] = value;
            return this;
        }

        public ISharedPreferencesEditor Remove(string key)
        {
            values.Remove(key);
            return this;
        }

        public void Apply() => Commit();

        public bool Commit()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            new XDocument(new XElement("map", values.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value)))).Save(file);
            return true;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Keyboard = 16, KeyboardHidden = 32, Orientation = 128, UiMode = 512, ScreenSize = 1024 }

    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>Read from the app's AndroidManifest.xml, as the installed package would say.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var root = Phone.Manifest.Root;
            if (root.Attribute("package")?.Value != packageName)
                throw new NameNotFoundException(packageName);
            XNamespace android = "http://schemas.android.com/apk/res/android";
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = (string)root.Attribute(android + "versionName"),
                VersionCode = (int?)root.Attribute(android + "versionCode") ?? 0,
                ApplicationInfo = new ApplicationInfo { Label = (string)root.Element("application")?.Attribute(android + "label") }
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal string Label;

        public string LoadLabel(PackageManager pm) => Phone.Resources.Resolve(Label);
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode { TypeNormal = 1, NightNo = 16, NightYes = 32, NightMask = 48 }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        public UiMode UiMode { get; set; }
        public Orientation Orientation { get; set; }
    }

    public class ColorStateList : Java.Lang.Object
    {
        public int[][] States { get; }
        public int[] Colors { get; }

        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
    }

    /// <summary>The app's resources: strings from its Resources/values/*.xml, ids from its Resource class.</summary>
    public class Resources : Java.Lang.Object
    {
        readonly Dictionary<string, int> systemIds = new Dictionary<string, int>();

        public Configuration Configuration => new Configuration
        {
            UiMode = UiMode.TypeNormal | (Phone.Night ? UiMode.NightYes : UiMode.NightNo),
            Orientation = Phone.Rotation % 2 == 0 ? Orientation.Portrait : Orientation.Landscape
        };

        public string GetString(int id)
        {
            var name = IdField("String", f => (int)f.GetValue(null) == id)?.Name ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return Phone.Strings.TryGetValue(name, out var value) ? value : throw new NotFoundException("String resource " + name);
        }

        /// <summary>"pkg:type/entry" or entry with defType; Android's own ids ("android:") get ids of their own, unknown ones 0.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var package = name.Contains(':') ? name.Substring(0, name.IndexOf(':')) : defPackage;
            name = name.Substring(name.IndexOf(':') + 1);
            var type = name.Contains('/') ? name.Substring(0, name.IndexOf('/')) : defType;
            name = name.Substring(name.IndexOf('/') + 1);
            if (package == "android")
            {
                if (!systemIds.TryGetValue(type + "/" + name, out var id))
                    systemIds[type + "/" + name] = id = 0x01020000 + systemIds.Count + 1;
                return id;
            }
            var typeName = char.ToUpperInvariant(type[0]) + type.Substring(1);
            return (int?)IdField(typeName, f => f.Name == name)?.GetValue(null) ?? 0;
        }

        /// <summary>"@string/Name" resolved through strings.xml; other text stays.</summary>
        internal string Resolve(string value) =>
            value != null && value.StartsWith("@string/") && Phone.Strings.TryGetValue(value.Substring(8), out var s) ? s : value;

        static System.Reflection.FieldInfo IdField(string type, Func<System.Reflection.FieldInfo, bool> match) =>
            Phone.AppAssembly?.GetTypes().Where(t => t.Name == type && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields()).Where(f => f.IsStatic && f.FieldType == typeof(int)).FirstOrDefault(match);

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { JellyBean = 16, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.SdkInt;
            public static string Release => Phone.Release;
        }
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Directory.CreateDirectory(Path.Combine(Phone.DataFolder, "sdcard", type)).FullName);
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public interface IJavaObject { }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>An exception no code caught on the main thread: the app's handlers hear of it first.</summary>
        internal static void Raise(Exception e)
        {
            UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(e));
            Java.Lang.Thread.DefaultUncaughtExceptionHandler?.UncaughtException(Java.Lang.Thread.CurrentThread(), new Java.Lang.Throwable(e.ToString()));
        }
    }

    public static class ResourceIdManager
    {
        /// <summary>Ids are read from the app's Resource class as they are, so there is nothing to renumber.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Write("E", tag, msg + " " + tr?.Message);
        public static int Wtf(string tag, Java.Lang.Throwable tr, string msg) => Write("F", tag, msg + " " + tr?.Message);

        static int Write(string level, string tag, string msg)
        {
            var line = level + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string value;

        Uri(string value) { this.value = value; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => value.Contains(':') ? value.Substring(0, value.IndexOf(':')) : null;
        public string Host => System.Uri.TryCreate(value, UriKind.Absolute, out var u) ? u.Host : null;
        public override string ToString() => value;
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object { }

    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b, int a) { argb = a << 24 | r << 16 | g << 8 | b; }

        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
        public static Color DarkGray => new Color(unchecked((int)0xFFA9A9A9));

        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            var v = Convert.ToUInt32(hex, 16);
            return new Color(unchecked((int)(hex.Length == 6 ? v | 0xFF000000 : v)));
        }

        public static implicit operator int(Color c) => c.argb;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int? Tint { get; private set; }

        public void SetTint(int tintColor) => Tint = tintColor;
    }
}

namespace Android.Views
{
    /// <summary>A native view: an id, a context and children to find by id.</summary>
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; }
        public ColorStateList BackgroundTintList { get; set; }
        public ViewGroup Parent { get; internal set; }

        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        protected virtual void OnConfigurationChanged(Configuration newConfig) { }

        internal virtual void DispatchConfigurationChanged(Configuration newConfig) => OnConfigurationChanged(newConfig);
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
        }

        public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        internal override void DispatchConfigurationChanged(Configuration newConfig)
        {
            base.DispatchConfigurationChanged(newConfig);
            foreach (var c in children)
                c.DispatchConfigurationChanged(newConfig);
        }
    }

    public class LayoutInflater : Java.Lang.Object { }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation => (SurfaceOrientation)Phone.Rotation;
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Toast(text, true);
        public void Cancel() => Phone.Toast(text, false);
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Context context) : base(context) { }

        public Android.Graphics.Drawables.Drawable Drawable { get; } = new Android.Graphics.Drawables.Drawable();
        public Android.Graphics.Color? ColorFilter { get; private set; }

        public void SetColorFilter(Android.Graphics.Color color) => ColorFilter = color;
    }

    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context) { }
    }

    /// <summary>Android's search view with its magnifier and close icons.</summary>
    public class SearchView : Android.Views.ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
            AddView(new ImageView(context) { Id = Resources.GetIdentifier("android:id/search_mag_icon", null, null) });
            AddView(new ImageView(context) { Id = Resources.GetIdentifier("android:id/search_close_btn", null, null) });
        }
    }
}

namespace Android.Hardware.Fingerprints
{
    public class FingerprintManager : Java.Lang.Object
    {
        public bool IsHardwareDetected => Phone.FingerprintHardware;
        public bool HasEnrolledFingerprints => Phone.FingerprintHardware && Phone.EnrolledFingerprints;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
        }
    }

    public static class Resource
    {
        public static class Attribute
        {
            public const int StateFocused = 16842908;
        }
    }
}

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public void Dispose() => GC.SuppressFinalize(this);
    }

    public class Throwable : Exception
    {
        public Throwable(string message) : base(message) { }
    }

    public class Thread : Object
    {
        static readonly Thread main = new Thread();

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        public static Thread CurrentThread() => main;

        public interface IUncaughtExceptionHandler : IJavaObject
        {
            void UncaughtException(Thread t, Throwable e);
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public string AbsolutePath { get; }
    }
}
