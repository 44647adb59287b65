// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: the Forms platform of the device (main thread,
// timers, the browser, named sizes, system styles, Application.Properties in the data folder) and the
// registration of the loaded assemblies' [ExportRenderer] and [Dependency] attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(WebViewRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(EntryRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.SearchBar), typeof(SearchBarRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            Phone.AfterWork = Platform.Android.Platform.Refresh;
            Phone.ConfigurationChanged = Platform.Android.Platform.ConfigurationChanged;
            IsInitialized = true;
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        public string RuntimePlatform => Phone.RuntimePlatform;
        public bool IsInvokeRequired => !Phone.IsMainThread;
        public OSAppTheme RequestedTheme => Phone.Night ? OSAppTheme.Dark : OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Phone.StartTimer(interval, callback);
        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Forms).Assembly ? 0 : 1).ToArray();

        /// <summary>The address opens in the phone's browser, outside the app.</summary>
        public void OpenUriAction(Uri uri)
        {
            lock (Phone.Browser)
                Phone.Browser.Add(uri.ToString());
        }

        public void QuitApplication() => Phone.CurrentActivity?.Finish();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 14,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Every native view measures the same, a line of text wide enough for the space.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var http = new HttpClient();
            return new MemoryStream(await http.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor);
        public override Size ScaledScreenSize => Platform.Android.Platform.ScreenSize;
        public override double ScalingFactor => 2.625;
    }

    /// <summary>Runs Forms' animations on the main thread, a frame every 16 ms.</summary>
    class AndroidTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => Phone.Post(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, 24.0), (Device.Styles.SubtitleStyleKey, 16.0), (Device.Styles.BodyStyleKey, 14.0),
                (Device.Styles.CaptionStyleKey, 12.0), (Device.Styles.ListItemTextStyleKey, 16.0), (Device.Styles.ListItemDetailTextStyleKey, 14.0) })
                resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return resources;
        }
    }

    /// <summary>Application.Properties, kept in the data folder as Xamarin's Android platform keeps them.</summary>
    class PropertiesDeserializer : IDeserializer
    {
        static readonly object gate = new object();
        static string File => Path.Combine(Phone.DataFolder, "PropertyStore.forms");
        static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (gate)
            {
                if (!System.IO.File.Exists(File))
                    return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
                using var stream = System.IO.File.OpenRead(File);
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)Serializer.ReadObject(stream));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (gate)
            {
                using var stream = System.IO.File.Create(File);
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's own file store (Forms keeps downloaded images there), a folder of the data folder.</summary>
    class IsolatedStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Phone.DataFolder, "files", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Full(path)));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
