// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity, the renderer bases the app
// extends (Entry, SearchBar, WebView), and the platform that puts the app's pages on the device's
// screen: it lays them out, sends Appearing/Disappearing as they come and go, creates the exported
// renderer of each element it shows, keeps alerts open until answered and handles the back button.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;
using AActivity = Android.App.Activity;
using ABitmap = Android.Graphics.Bitmap;
using AColor = Android.Graphics.Color;
using AConfiguration = Android.Content.Res.Configuration;
using AContext = Android.Content.Context;
using AEditText = Android.Widget.EditText;
using APhone = Android.Runtime.Phone;
using ASearchView = Android.Widget.SearchView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AWebView = Android.Webkit.WebView;
using AWebViewClient = Android.Webkit.WebViewClient;
using IWebResourceRequest = Android.Webkit.IWebResourceRequest;
using WebResourceError = Android.Webkit.WebResourceError;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        bool started;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Platform.Start(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started && application != null)
            {
                started = true;
                application.SendStart();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (started)
                application?.SendResume();
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : AViewGroup, IVisualElementRenderer where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context) { }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            if (Element != null)
                Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, AEditText>
    {
        public EntryRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new AEditText(Context));
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, ASearchView>
    {
        public SearchBarRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new ASearchView(Context));
        }
    }

    /// <summary>Loads the element's Source into an Android web view and raises the element's Navigating and Navigated.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>, IWebViewDelegate
    {
        bool ignoreSourceChanges;
        WebNavigationEvent eventState = WebNavigationEvent.NewPage;

        public WebViewRenderer(AContext context) : base(context) { }

        IWebViewController ElementController => Element;

        protected virtual FormsWebViewClient GetWebViewClient() => new FormsWebViewClient(this);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                var webView = new AWebView(Context);
                webView.SetWebViewClient(GetWebViewClient());
                SetNativeControl(webView);
            }
            if (e.OldElement is IWebViewController old)
            {
                old.GoBackRequested -= OnGoBackRequested;
                old.ReloadRequested -= OnReloadRequested;
            }
            if (e.NewElement is IWebViewController controller)
            {
                controller.GoBackRequested += OnGoBackRequested;
                controller.ReloadRequested += OnReloadRequested;
                Load();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName && !ignoreSourceChanges)
                Load();
        }

        void Load() => Element.Source?.Load(this);

        public void LoadUrl(string url) => Control.LoadUrl(url);

        public void LoadHtml(string html, string baseUrl) => Control.LoadDataWithBaseURL(baseUrl, html, "text/html", "UTF-8", null);

        void OnGoBackRequested(object sender, EventArgs e)
        {
            if (Control.CanGoBack())
            {
                eventState = WebNavigationEvent.Back;
                Control.GoBack();
            }
            UpdateCanGoBack();
        }

        void OnReloadRequested(object sender, EventArgs e)
        {
            eventState = WebNavigationEvent.Refresh;
            Control.Reload();
        }

        internal bool SendNavigatingCanceled(string url)
        {
            if (Element == null)
                return true;
            var args = new WebNavigatingEventArgs(eventState, new UrlWebViewSource { Url = url }, url);
            ElementController.SendNavigating(args);
            return args.Cancel;
        }

        internal void SendNavigated(string url, WebNavigationResult result)
        {
            if (Element == null)
                return;
            if (result == WebNavigationResult.Success && !(Element.Source is HtmlWebViewSource))
            {
                ignoreSourceChanges = true;
                ((IElementController)Element).SetValueFromRenderer(WebView.SourceProperty, new UrlWebViewSource { Url = url });
                ignoreSourceChanges = false;
            }
            ElementController.SendNavigated(new WebNavigatedEventArgs(eventState, Element.Source, url, result));
            eventState = WebNavigationEvent.NewPage;
            UpdateCanGoBack();
        }

        void UpdateCanGoBack() => ElementController.CanGoBack = Control.CanGoBack();
    }

    public class FormsWebViewClient : AWebViewClient
    {
        readonly WebViewRenderer renderer;
        WebNavigationResult result = WebNavigationResult.Success;

        public FormsWebViewClient(WebViewRenderer renderer) { this.renderer = renderer; }

        public override bool ShouldOverrideUrlLoading(AWebView view, IWebResourceRequest request) => renderer.SendNavigatingCanceled(request.Url.ToString());

        public override void OnPageStarted(AWebView view, string url, ABitmap favicon)
        {
            result = WebNavigationResult.Success;
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnReceivedError(AWebView view, IWebResourceRequest request, WebResourceError error)
        {
            if (request.IsForMainFrame)
                result = error.ErrorCode == global::Android.Webkit.ClientError.Timeout ? WebNavigationResult.Timeout : WebNavigationResult.Failure;
            base.OnReceivedError(view, request, error);
        }

        public override void OnPageFinished(AWebView view, string url)
        {
            base.OnPageFinished(view, url);
            renderer.SendNavigated(url, result);
        }
    }

    /// <summary>An alert or action sheet a page shows; it stays open until a button is chosen.</summary>
    public class Dialog
    {
        readonly Action<string> answer;

        internal Dialog(string title, string message, IEnumerable<string> buttons, Action<string> answer)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToList();
            this.answer = answer;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        public void Answer(string button)
        {
            Platform.Dialogs.Remove(this);
            answer(button);
        }
    }

    public class Platform
    {
        static readonly object subscriber = new object();
        static ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static AActivity activity;
        static List<Page> shown = new List<Page>();

        /// <summary>Popup pages over the app's pages (Rg.Plugins.Popup's stack), last on top.</summary>
        public static readonly List<Page> Popups = new List<Page>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();

        /// <summary>The pages on screen now, outermost first: the main or modal page, the pages it shows, then popups.</summary>
        public static IReadOnlyList<Page> Pages => shown;

        public static Size ScreenSize => APhone.Rotation % 2 == 0 ? new Size(APhone.Width, APhone.Height) : new Size(APhone.Height, APhone.Width);

        public static IVisualElementRenderer GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var r) ? r : null;

        internal static void Start(AActivity owner, Application application)
        {
            activity = owner;
            Application.SetCurrentApplication(application);
            shown = new List<Page>();
            renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
            Popups.Clear();
            Dialogs.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
                Dialogs.Add(new Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }, b => a.SetResult(b == a.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
                Dialogs.Add(new Dialog(a.Title, null, a.Buttons.Concat(new[] { a.Destruction, a.Cancel }), a.SetResult)));
        }

        /// <summary>The pages a page shows, itself first: a flyout's open menu and detail, a navigation page's or tabbed page's current page.</summary>
        public static IEnumerable<Page> Chain(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            var inner = page is FlyoutPage flyout ? (flyout.IsPresented ? new[] { flyout.Flyout, flyout.Detail } : new[] { flyout.Detail })
                : page is IPageContainer<Page> container ? new[] { container.CurrentPage } : new Page[0];
            foreach (var p in inner.SelectMany(Chain))
                yield return p;
        }

        /// <summary>A page's elements in visual order, list headers, rows (cells) and footers and table rows included; the pages it holds are left out.</summary>
        public static IEnumerable<Element> Walk(Element element, bool visibleOnly = true)
        {
            if (visibleOnly && element is VisualElement v && !v.IsVisible)
                yield break;
            yield return element;
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is ListView list)
                children = children.Append(list.HeaderElement).Concat(((ITemplatedItemsView<Cell>)list).TemplatedItems).Append(list.FooterElement).Where(c => c != null);
            if (element is TableView table)
                children = children.Concat(table.Root.SelectMany(section => section));
            foreach (var child in children.Where(c => !(c is Page)).ToList())
                foreach (var e in Walk(child, visibleOnly))
                    yield return e;
        }

        /// <summary>After the main thread's work: the screen shows the pages now visible, as Xamarin's platform does.</summary>
        public static void Refresh()
        {
            var application = Application.Current;
            if (activity == null || application?.MainPage == null)
                return;
            for (var pass = 0; pass < 5; pass++)
            {
                var top = application.MainPage.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
                var now = Chain(top).Concat(Popups.ToList().SelectMany(Chain)).ToList();
                var bounds = new Rectangle(Point.Zero, ScreenSize);
                foreach (var page in now)
                {
                    foreach (var e in Walk(page, false).OfType<VisualElement>())
                    {
                        e.IsPlatformEnabled = true;
                        if (!renderers.TryGetValue(e, out _) && Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(e, activity) is IVisualElementRenderer renderer)
                        {
                            renderers.Add(e, renderer);
                            renderer.SetElement(e);
                        }
                    }
                    page.Layout(bounds);
                }
                var gone = shown.Except(now).Reverse().ToList();
                var come = now.Except(shown).ToList();
                shown = now;
                if (gone.Count == 0 && come.Count == 0)
                    return;
                foreach (var page in gone)
                    page.SendDisappearing();
                foreach (var page in come)
                    page.SendAppearing();
            }
        }

        /// <summary>The back button as Forms handles it: the top popup, the modal page, else the main page's own handling.</summary>
        public static bool SendBackButtonPressed()
        {
            var application = Application.Current;
            if (Popups.Count > 0)
            {
                var popup = Popups.Last();
                if (!popup.SendBackButtonPressed())
                    Popups.Remove(popup);
                return true;
            }
            var modal = application?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    application.MainPage.Navigation.PopModalAsync();
                return true;
            }
            return application?.MainPage?.SendBackButtonPressed() ?? false;
        }

        internal static void ConfigurationChanged(AConfiguration config)
        {
            if (Device.Info != null)
                Device.Info.CurrentOrientation = APhone.Rotation % 2 == 0 ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
            foreach (var page in shown)
                foreach (var e in Walk(page, false).OfType<VisualElement>())
                    GetRenderer(e)?.View.DispatchConfigurationChanged(config);
        }
    }
}
