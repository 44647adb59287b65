// Stand-in for the Android device itself: its settings (API level, night mode, rotation, fingerprints,
// permissions, screen size), its data folder, the installed app's manifest and strings, the activity
// stack and the main thread's message loop, and what the user sees besides the app's pages
// (toasts, the browser, downloads).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;

namespace Android.Runtime
{
    public static class Phone
    {
        // Device settings, with plain defaults; the launcher and tests change them.
        public static int SdkInt = 29;
        /// <summary>What Xamarin.Forms' Device.RuntimePlatform reports; only tests set another.</summary>
        public static string RuntimePlatform = "Android";
        public static string Release = "10";
        public static bool Night;
        public static int Rotation;
        public static bool FingerprintHardware = true;
        public static bool EnrolledFingerprints;
        /// <summary>The user's answer when the app asks for a permission.</summary>
        public static bool GrantOnRequest = true;
        public static readonly HashSet<string> Granted = new HashSet<string>();
        public static double Width = 411, Height = 731;

        /// <summary>The app's data folder; the app's own files, preferences and downloads live under it.</summary>
        public static string DataFolder { get; private set; } = Path.Combine(Path.GetTempPath(), "quareTo-device");
        /// <summary>Where the installed app's AndroidManifest.xml and values/*.xml are.</summary>
        public static string AppFolder = Path.Combine(System.AppContext.BaseDirectory, "app");
        public static Assembly AppAssembly;

        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<string> Browser = new List<string>();
        public static readonly List<string> Downloads = new List<string>();
        public static readonly List<string> Events = new List<string>();

        /// <summary>Run on the main thread after its work is done (the Forms platform lays out the screen there).</summary>
        public static Action AfterWork;
        /// <summary>Configuration changes reach the app's views through this (the Forms platform's renderers).</summary>
        public static Action<Configuration> ConfigurationChanged;

        internal static readonly Application AppContext = new Application();
        internal static readonly Resources Resources = new Resources();
        internal static readonly List<Activity> Activities = new List<Activity>();

        static XDocument manifest;
        static Dictionary<string, string> strings;
        static BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread main;
        static int pending, busy, timers;
        static readonly HttpCounter http = new HttpCounter();

        public static Activity CurrentActivity => Activities.LastOrDefault();

        internal static XDocument Manifest => manifest ??= XDocument.Load(Path.Combine(AppFolder, "AndroidManifest.xml"));

        internal static Dictionary<string, string> Strings => strings ??= Directory.GetFiles(AppFolder, "*.xml")
            .Select(XDocument.Load).Where(d => d.Root.Name == "resources").SelectMany(d => d.Root.Elements("string"))
            .GroupBy(e => (string)e.Attribute("name")).ToDictionary(g => g.Key, g => g.Last().Value);

        /// <summary>A fresh device whose app data lives in dataFolder (kept between runs, as on a phone).</summary>
        public static void Reset(string dataFolder)
        {
            queue.CompleteAdding();
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Toasts.Clear();
            Browser.Clear();
            Downloads.Clear();
            Events.Clear();
            Activities.Clear();
            Granted.Clear();
            Granted.Add(Android.Manifest.Permission.UseFingerprint);
            manifest = null;
            strings = null;
            queue = new BlockingCollection<Action>();
            pending = busy = timers = 0;
            hostWorkers = Enumerable.Range(0, 10).Min(i => { Thread.Sleep(10); return PoolThreadsAtWork(); });
            var q = queue;
            main = new Thread(() => Loop(q)) { IsBackground = true, Name = "main" };
            main.Start();
        }

        public static bool IsMainThread => Thread.CurrentThread == main;

        public static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Run(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource<bool>();
            Post(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Background work the device knows of (page loads, downloads): the device is busy until it ends.</summary>
        public static void Track(Func<Task> work)
        {
            Interlocked.Increment(ref busy);
            Task.Run(work).ContinueWith(_ => Interlocked.Decrement(ref busy));
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var counts = interval <= TimeSpan.FromSeconds(2);
            if (counts)
                Interlocked.Increment(ref timers);
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                    if (counts)
                        Interlocked.Decrement(ref timers);
                }
                else
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Waits until no main-thread work is queued and no page load, download, HTTP call or short timer is pending.</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (watch.Elapsed < timeout)
            {
                if (pending > 0 || busy > 0 || timers > 0 || http.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0 || PoolThreadsAtWork() > hostWorkers)
                    quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= 200)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Pool threads the host process (a test runner, say) keeps at work before the app starts.</summary>
        static int hostWorkers;

        /// <summary>Thread-pool threads running work (the app's tasks), the waiting caller's own thread left out.</summary>
        static int PoolThreadsAtWork()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        static void Loop(BlockingCollection<Action> q)
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in q.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    if (q.Count == 0)
                        AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        internal static void Crash(Exception e)
        {
            Record("error: " + e.GetBaseException().Message);
            Console.Error.WriteLine(e);
            AndroidEnvironment.Raise(e);
        }

        /// <summary>Starts an activity of the given type: OnCreate, OnStart, OnResume, and the one before it pauses.</summary>
        public static void Launch(Type type)
        {
            var previous = CurrentActivity;
            previous?.Pause();
            var activity = (Activity)Activator.CreateInstance(type);
            Activities.Add(activity);
            activity.Create();
            if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                Activities.Remove(previous);
                previous.Destroy();
            }
        }

        internal static void Finish(Activity activity)
        {
            var wasCurrent = activity == CurrentActivity;
            Activities.Remove(activity);
            activity.Destroy();
            if (wasCurrent)
                CurrentActivity?.Resume();
            if (Activities.Count == 0)
                Record("app closed");
        }

        /// <summary>Sends a night-mode or rotation change to the current activity, as Android does for the changes it declares.</summary>
        public static void ChangeConfiguration()
        {
            var config = Resources.Configuration;
            CurrentActivity?.OnConfigurationChanged(config);
            ConfigurationChanged?.Invoke(config);
        }

        internal static string ExternalFilesDir(string type) =>
            Directory.CreateDirectory(Path.Combine(DataFolder, "files", type ?? "")).FullName;

        internal static void Toast(string text, bool show)
        {
            lock (Toasts)
            {
                if (show)
                    Toasts.Add(text);
                else
                    Toasts.Remove(text);
            }
        }

        internal static void Downloaded(string path)
        {
            lock (Downloads)
                Downloads.Add(Path.GetRelativePath(DataFolder, path));
        }

        public static void Record(string text)
        {
            lock (Events)
                Events.Add(text);
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Counts the app's HTTP requests in flight, from HttpClient's own diagnostics.</summary>
        class HttpCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public int InFlight;

            public HttpCounter() => DiagnosticListener.AllListeners.Subscribe(this);

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref InFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref InFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
