// Stand-in for the phone in the user's hand: the device launcher. It installs and starts quareTo.Droid on
// the plain Android device of stubs/Mono.Android, shows the screen as text and does what the user does
// (tap, type, back, menu, answer alerts, follow links, swipe, pull to refresh, rotate, night mode).
// One device runs at a time in a process: the Android device and Xamarin.Forms keep static state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Runtime;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AWebView = Android.Webkit.WebView;

namespace quareTo.Launcher
{
    public class DeviceSettings
    {
        public int SdkInt { get; set; } = 29;
        /// <summary>What Device.RuntimePlatform reports; the launcher keeps Android, a test may set iOS.</summary>
        public string RuntimePlatform { get; set; } = Xamarin.Forms.Device.Android;
        public bool Night { get; set; }
        public bool Landscape { get; set; }
        public bool FingerprintHardware { get; set; } = true;
        public bool EnrolledFingerprints { get; set; }
        /// <summary>The user's answer when the app asks for a permission (the microphone).</summary>
        public bool GrantPermissions { get; set; } = true;
    }

    public class Device
    {
        int eventsSeen;

        /// <summary>Starts the app's launcher activity on a device whose app data lives in dataFolder, and waits until it is idle.</summary>
        public Device(string dataFolder, DeviceSettings settings = null)
        {
            settings ??= new DeviceSettings();
            Phone.Reset(dataFolder);
            // A new process starts with no messaging subscribers (pages of an earlier device in this process keep theirs).
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            Phone.SdkInt = settings.SdkInt;
            Phone.RuntimePlatform = settings.RuntimePlatform;
            Phone.Night = settings.Night;
            Phone.Rotation = settings.Landscape ? 1 : 0;
            Phone.FingerprintHardware = settings.FingerprintHardware;
            Phone.EnrolledFingerprints = settings.EnrolledFingerprints;
            Phone.GrantOnRequest = settings.GrantPermissions;
            Phone.AppAssembly = Assembly.Load("quareTo.Droid");
            var launcher = Phone.AppAssembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Phone.Post(() => Phone.Launch(launcher));
            WaitIdle();
        }

        public static TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>False when the last wait ran out before the app was idle.</summary>
        public bool Idle { get; private set; }

        public Xamarin.Forms.Application Application => Xamarin.Forms.Application.Current;
        public IReadOnlyList<Page> Pages => Run(() => Platform.Pages.ToList());
        public IReadOnlyList<Dialog> Dialogs => Run(() => Platform.Dialogs.ToList());
        public IReadOnlyList<string> Toasts
        {
            get
            {
                lock (Phone.Toasts)
                    return Phone.Toasts.ToList();
            }
        }

        public IReadOnlyList<string> Browser => Phone.Browser.ToList();
        public IReadOnlyList<string> Downloads => Phone.Downloads.ToList();
        public string WebAddress => Run(() => WebView()?.Url);

        public void WaitIdle() => Idle = Phone.WaitIdle(IdleTimeout);

        /// <summary>Runs code on the app's main thread.</summary>
        public T Run<T>(Func<T> func)
        {
            var result = default(T);
            Phone.Run(() => result = func());
            return result;
        }

        /// <summary>One launcher command ("tap Hyr", "type txtUsername abc", "back", ...); returns the screen after it.</summary>
        public string Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "screen": break;
                case "tap": Tap(arg); break;
                case "type":
                    var t = arg.Split(' ', 2);
                    Type(t[0], t.Length > 1 ? t[1] : "");
                    break;
                case "enter": Enter(arg); break;
                case "back": Back(); break;
                case "menu": Menu(); break;
                case "answer": Answer(arg); break;
                case "open": Open(arg); break;
                case "swipe": Swipe(arg != "back"); break;
                case "refresh": Refresh(); break;
                case "rotate": Rotate(); break;
                case "night": Night(arg == "on"); break;
                default: throw new ArgumentException("unknown command: " + parts[0]);
            }
            return Screen();
        }

        public void Tap(string text) => Act(() =>
        {
            if (Platform.Dialogs.Count > 0)
                throw new InvalidOperationException("an alert is open: answer it");
            var targets = Targets().ToList();
            var target = targets.FirstOrDefault(c => Same(c.Label, text)) ?? targets.FirstOrDefault(c => c.Label?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ArgumentException("nothing to tap: " + text);
            target.Tap();
        });

        public void Type(string name, string text) => Act(() => InputNamed(name).Text = text);

        public void Enter(string name) => Act(() =>
        {
            switch (InputNamed(name))
            {
                case Entry entry: ((IEntryController)entry).SendCompleted(); break;
                case SearchBar search: ((ISearchBarController)search).OnSearchButtonPressed(); break;
                case Editor editor: ((IEditorController)editor).SendCompleted(); break;
            }
        });

        /// <summary>The hardware back button: Forms' own handling first, as FormsAppCompatActivity does, then the activity's.</summary>
        public void Back() => Act(() =>
        {
            var activity = Phone.CurrentActivity;
            // An open menu drawer takes the back key first and closes, as Android's DrawerLayout does.
            var menu = Platform.Pages.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (menu != null && Platform.Popups.Count == 0)
                menu.IsPresented = false;
            else if (!(activity is FormsAppCompatActivity && Platform.SendBackButtonPressed()))
                activity?.OnBackPressed();
        });

        public void Menu() => Act(() =>
        {
            var flyout = Platform.Pages.OfType<FlyoutPage>().FirstOrDefault() ?? throw new InvalidOperationException("no menu on this screen");
            flyout.IsPresented = true;
        });

        public void Answer(string button) => Act(() =>
        {
            var dialog = Platform.Dialogs.LastOrDefault() ?? throw new InvalidOperationException("no alert is open");
            dialog.Answer(dialog.Buttons.FirstOrDefault(b => Same(b, button)) ?? throw new ArgumentException("no button " + button));
        });

        /// <summary>The visible web page has a link to url and the user taps it.</summary>
        public void Open(string url) => Act(() => (WebView() ?? throw new InvalidOperationException("no web page on this screen")).FollowLink(url));

        public void Swipe(bool forward = true) => Act(() =>
        {
            var carousel = Visible().OfType<CarouselViewControl>().FirstOrDefault() ?? throw new InvalidOperationException("nothing to swipe");
            carousel.Swipe(forward);
        });

        public void Refresh() => Act(() =>
        {
            var list = Visible().OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled && l.IsEnabled) ?? throw new InvalidOperationException("nothing to refresh");
            list.BeginRefresh();
        });

        public void Rotate() => Act(() =>
        {
            Phone.Rotation = Phone.Rotation == 0 ? 1 : 0;
            Phone.ChangeConfiguration();
        });

        public void Night(bool on) => Act(() =>
        {
            Phone.Night = on;
            Phone.ChangeConfiguration();
        });

        /// <summary>The screen as text: title, tabs, toolbar, the page's texts, popups, alerts, toasts, browser and downloads.</summary>
        public string Screen() => Run(() =>
        {
            var s = new StringBuilder();
            if (Phone.CurrentActivity == null)
                s.AppendLine("(app closed)");
            var main = Platform.Pages.Where(p => !Platform.Popups.Contains(p)).ToList();
            var leaf = main.LastOrDefault();
            if (leaf != null)
                s.AppendLine("== " + (main.LastOrDefault(p => !string.IsNullOrEmpty(p.Title))?.Title ?? "(" + leaf.GetType().Name + ")") + " ==");
            foreach (var tabs in main.OfType<TabbedPage>())
                s.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "*" + c.Title + "*" : c.Title)));
            var items = main.SelectMany(p => p.ToolbarItems).ToList();
            if (items.Count > 0)
                s.AppendLine("toolbar: " + string.Join(" ", items.Select(i => "[" + (i.Text ?? ImageName(i.IconImageSource)) + "]")));
            var menu = main.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (menu != null)
            {
                s.AppendLine("-- menu --");
                Render(Platform.Chain(menu.Flyout).Last(), s);
                s.AppendLine("-- page --");
            }
            if (leaf != null)
                Render(leaf, s);
            foreach (var popup in Platform.Popups)
            {
                s.AppendLine("-- popup --");
                Render(popup, s);
            }
            foreach (var d in Platform.Dialogs)
                s.AppendLine("[alert] " + d.Title + (d.Message != null ? ": " + d.Message : "") + "  " + string.Join(" ", d.Buttons.Select(b => "(" + b + ")")));
            foreach (var t in Toasts)
                s.AppendLine("toast: " + t);
            foreach (var b in Browser)
                s.AppendLine("browser: " + b);
            foreach (var d in Downloads)
                s.AppendLine("downloaded: " + d);
            foreach (var e in Phone.Events.Skip(eventsSeen).ToList())
                s.AppendLine("! " + e);
            return s.ToString();
        });

        void Act(Action action)
        {
            lock (Phone.Toasts)
                Phone.Toasts.Clear();
            eventsSeen = Phone.Events.Count;
            Phone.Run(action);
            WaitIdle();
        }

        static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>The pages the user can touch: the top popup, else the open menu, else the page.</summary>
        static IEnumerable<Page> Touchable()
        {
            if (Platform.Popups.Count > 0)
                return new[] { Platform.Popups.Last() };
            var main = Platform.Pages.ToList();
            var menu = main.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            return menu != null ? new[] { Platform.Chain(menu.Flyout).Last() } : main.Skip(main.Count - 1);
        }

        static IEnumerable<Element> Visible() => Touchable().SelectMany(p => Platform.Walk(p));

        AWebView WebView() => (Visible().OfType<WebView>().Select(w => Platform.GetRenderer(w)).OfType<WebViewRenderer>().FirstOrDefault())?.Control;

        InputView InputNamed(string name) => Visible().OfType<InputView>().FirstOrDefault(i => Same(Name(i), name))
            ?? Visible().OfType<InputView>().FirstOrDefault(i => Same(Placeholder(i), name))
            ?? throw new ArgumentException("no entry " + name);

        static string Placeholder(InputView input) => input switch
        {
            Entry e => e.Placeholder,
            SearchBar s => s.Placeholder,
            Editor e => e.Placeholder,
            _ => null
        };

        class Target
        {
            public string Label;
            public Action Tap;
        }

        /// <summary>What can be tapped now, with the text or name it is known by.</summary>
        IEnumerable<Target> Targets()
        {
            var pages = Touchable().ToList();
            if (Platform.Popups.Count == 0)
            {
                foreach (var item in Platform.Pages.SelectMany(p => p.ToolbarItems).Where(i => i.IsEnabled))
                    foreach (var label in new[] { item.Text, Name(item), ImageName(item.IconImageSource) })
                        yield return new Target { Label = label, Tap = ((IMenuItemController)item).Activate };
                foreach (var tabs in Platform.Pages.OfType<TabbedPage>())
                    foreach (var child in tabs.Children)
                        yield return new Target { Label = child.Title, Tap = () => tabs.CurrentPage = child };
            }
            foreach (var e in pages.SelectMany(p => Platform.Walk(p)).Where(e => !(e is VisualElement v) || Enabled(v)))
            {
                switch (e)
                {
                    case Button b:
                        // A button without text laid over a label (a transparent tap area) is known by that label.
                        foreach (var label in new[] { b.Text, Name(b) }.Concat(string.IsNullOrEmpty(b.Text) ? Platform.Walk(b.Parent).OfType<Label>().Select(LabelText) : new string[0]))
                            yield return new Target { Label = label, Tap = ((IButtonController)b).SendClicked };
                        break;
                    case ImageButton ib:
                        foreach (var label in new[] { ImageName(ib.Source), Name(ib) })
                            yield return new Target { Label = label, Tap = ((IButtonController)ib).SendClicked };
                        break;
                    case Switch sw:
                        foreach (var label in SideLabels(sw).Append(Name(sw)))
                            yield return new Target { Label = label, Tap = () => sw.IsToggled = !sw.IsToggled };
                        break;
                    case CheckBox cb:
                        foreach (var label in SideLabels(cb).Append(Name(cb)))
                            yield return new Target { Label = label, Tap = () => cb.IsChecked = !cb.IsChecked };
                        break;
                    case ListView list:
                        var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems.ToList();
                        for (var i = 0; i < cells.Count; i++)
                        {
                            var (index, cell) = (i, cells[i]);
                            foreach (var label in CellTexts(cell).Append(Row(cell)))
                                yield return new Target { Label = label, Tap = () => list.NotifyRowTapped(index, cell) };
                        }
                        break;
                    case View view when Tappable(view) is View tappable:
                        foreach (var label in new[] { (view as Label)?.Text, view is Image img ? ImageName(img.Source) : null, Name(view) })
                            yield return new Target { Label = label, Tap = () => Tapped(tappable) };
                        break;
                }
            }
        }

        /// <summary>The texts of the labels beside a switch or check box, which name it to the user.</summary>
        static IEnumerable<string> SideLabels(View view) => (view.Parent as Layout<View>)?.Children.OfType<Label>().Select(LabelText) ?? new string[0];

        static bool Enabled(VisualElement v)
        {
            for (Element e = v; e != null; e = e.Parent)
                if (e is VisualElement ve && !ve.IsEnabled)
                    return false;
            return true;
        }

        static View Tappable(View view)
        {
            for (Element e = view; e is View v; e = e.Parent)
                if (v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return v;
            return null;
        }

        static void Tapped(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(tap, new object[] { view });
        }

        static IEnumerable<string> CellTexts(Cell cell) => cell switch
        {
            TextCell t => new[] { t.Text, t.Detail },
            SwitchCell sc => new[] { sc.Text + ": " + (sc.On ? "on" : "off") },
            ViewCell v => Platform.Walk(v.View).Select(Line),
            _ => new string[0]
        };

        static string Row(Cell cell) => string.Join(" | ", CellTexts(cell).Where(t => !string.IsNullOrWhiteSpace(t)));

        static string LabelText(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

        static string ImageName(ImageSource source) => source is FileImageSource f ? f.File : (source as UriImageSource)?.Uri?.ToString();

        /// <summary>x:Name (or the page's field holding the element), else StyleId.</summary>
        static string Name(Element e)
        {
            for (var owner = e.Parent; owner != null; owner = owner.Parent)
            {
                if (owner.GetType().Assembly == typeof(Element).Assembly)
                    continue;
                var field = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(f => typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(owner) == e);
                if (field != null)
                    return field.Name;
            }
            return e.StyleId;
        }

        void Render(Page page, StringBuilder s)
        {
            foreach (var e in Platform.Walk(page).Where(e => !InCell(e)))
            {
                var line = e switch
                {
                    ListView list => (list.IsRefreshing ? "(refreshing)\n" : "") + string.Concat(((ITemplatedItemsView<Cell>)list).TemplatedItems.Select(c => "- " + Row(c) + "\n")),
                    TableView table => string.Concat(table.Root.Select(section => "# " + section.Title + "\n" + string.Concat(section.Select(c => "- " + Row(c) + "\n")))),
                    _ => Line(e)
                };
                if (!string.IsNullOrWhiteSpace(line))
                    s.AppendLine(line.TrimEnd());
            }
        }

        /// <summary>How an element shows on the screen; [..] marks what can be tapped, &lt;..&gt; what can be typed in.</summary>
        static string Line(Element e) => e switch
        {
            Label l => Tappable(l) != null ? "[" + LabelText(l) + "]" : LabelText(l),
            Button b => "[" + (string.IsNullOrEmpty(b.Text) ? Name(b) ?? ImageName(b.ImageSource) ?? "button" : b.Text) + "]",
            ImageButton ib => "[" + ImageName(ib.Source) + "]",
            Image img when Tappable(img) != null => "[" + ImageName(img.Source) + "]",
            Entry en => "<" + (Name(en) ?? en.Placeholder) + ": " + (en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text ?? "(" + en.Placeholder + ")") + ">",
            SearchBar sb => "<" + (Name(sb) ?? sb.Placeholder) + ": " + (sb.Text ?? "(" + sb.Placeholder + ")") + ">",
            Editor ed => "<" + (Name(ed) ?? ed.Placeholder) + ": " + ed.Text + ">",
            Switch sw => "[" + Name(sw) + ": " + (sw.IsToggled ? "on" : "off") + "]",
            CheckBox cb => "[" + Name(cb) + ": " + (cb.IsChecked ? "checked" : "unchecked") + "]",
            ActivityIndicator a when a.IsRunning => "(loading)",
            WebView w => WebText(w),
            CarouselViewControl c => "(slide " + (c.Position + 1) + " of " + (c.ItemsSource?.GetCount() ?? 0) + ")",
            _ => null
        };

        static bool InCell(Element e)
        {
            for (var p = e.Parent; p != null; p = p.Parent)
                if (p is Cell)
                    return true;
            return false;
        }

        static string WebText(WebView w)
        {
            var web = (Platform.GetRenderer(w) as WebViewRenderer)?.Control;
            if (web == null)
                return "web: " + (w.Source as UrlWebViewSource)?.Url;
            var s = new StringBuilder("web: " + (web.Url ?? "(blank)") + (string.IsNullOrEmpty(web.Title) ? "" : "  \"" + web.Title + "\""));
            foreach (var link in web.Links.Distinct().Take(20))
                s.Append("\n  link: " + link);
            return s.ToString();
        }
    }
}
