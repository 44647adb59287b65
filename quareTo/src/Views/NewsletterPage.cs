/*
 * Shows a searchable list of newsletters and opens one when tapped. On first appearance it fetches
 * the newsletters, sorts them and caches them, and search text then filters that cache without
 * fetching again. Tapping a row fetches its content and opens it in a new page. A spinner covers
 * the list while loading.
 */
namespace quareTo.Views {
    using System;
    using System.Threading.Tasks;
    using quareTo.Classes.Rest;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;


    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("/Users/devuser/Projects/e-albania-app/quareTo/Views/NewsletterPage.xaml")]
    public class NewsletterPage : global::Xamarin.Forms.ContentPage {

        /// <summary>
        /// Sorted list from the first successful fetch, which the search filter reads. It stays
        /// null until that fetch succeeds.
        /// </summary>
        global::System.Collections.Generic.IEnumerable<global::quareTo.Classes.Rest.DataTransferObjects.Newsletter> _newsletters;

        global::Xamarin.Forms.SearchBar filter;

        global::Xamarin.Forms.ListView listView;

        global::Xamarin.Forms.AbsoluteLayout absoluteLayout;

        global::quareTo.Views.SpinnerView spinner;

        public NewsletterPage() {
            InitializeComponent();
            spinner.On();
            listView.ItemTemplate = new DataTemplate(typeof(global::quareTo.Classes.Cells.NewsletterCell));
        }

        /// <summary>
        /// Fetches only while the cache is null, so a failed fetch, whose exception is ignored, is
        /// retried on the next appearance. The spinner started in the constructor is turned off
        /// either way.
        /// </summary>
        protected override async void OnAppearing() {
            base.OnAppearing();
            if (_newsletters == null) {
                try {
                    var newsletters = await NewsletterService.GetNewsletter();
                    // Sorting runs on a worker thread so the UI thread stays free.
                    var sortedNewsletters = await Task.Run(() => NewsletterService.SortByOrderSeq(newsletters));
                    listView.ItemsSource = _newsletters = sortedNewsletters;
                } catch (Exception) {
                }
            }
            spinner.Off();
        }

        /// <summary>
        /// Uses the runtime markup when a resource loader or XAML file provider can supply it.
        /// Otherwise it builds the tree in code: a stack holding the search bar and the list fills
        /// the layout through proportional bounds 0,0,1,1. The spinner is added after the stack so
        /// it draws on top.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery resourceLoadingQuery;
            resourceLoadingQuery = new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery();
            resourceLoadingQuery.AssemblyName = typeof(global::quareTo.Views.NewsletterPage).Assembly.GetName();
            resourceLoadingQuery.ResourcePath = "Views/NewsletterPage.xaml";
            resourceLoadingQuery.Instance = this;
            if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled && global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(resourceLoadingQuery)) {
                this.__InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                this.__InitComponentRuntime();
                return;
            }
            global::Xamarin.Forms.Xaml.DynamicResourceExtension dynamicResourceExtension;
            dynamicResourceExtension = new global::Xamarin.Forms.Xaml.DynamicResourceExtension();
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dynamicResourceExtension, new global::System.Uri((("/Users/devuser/Projects/e-albania-app/quareTo/Views/NewsletterPage.xaml" + ";assembly=") + "quareTo.Droid"), global::System.UriKind.Relative), 2, 60);
            global::Xamarin.Forms.SearchBar searchBar;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(searchBar = new global::Xamarin.Forms.SearchBar(), new global::System.Uri((("/Users/devuser/Projects/e-albania-app/quareTo/Views/NewsletterPage.xaml" + ";assembly=") + "quareTo.Droid"), global::System.UriKind.Relative), 6, 18);
            global::Xamarin.Forms.ListView listView;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(listView = new global::Xamarin.Forms.ListView(), new global::System.Uri((("/Users/devuser/Projects/e-albania-app/quareTo/Views/NewsletterPage.xaml" + ";assembly=") + "quareTo.Droid"), global::System.UriKind.Relative), 7, 18);
            global::Xamarin.Forms.StackLayout stackLayout;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(stackLayout = new global::Xamarin.Forms.StackLayout(), new global::System.Uri((("/Users/devuser/Projects/e-albania-app/quareTo/Views/NewsletterPage.xaml" + ";assembly=") + "quareTo.Droid"), global::System.UriKind.Relative), 5, 14);
            global::quareTo.Views.SpinnerView spinnerView;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(spinnerView = new global::quareTo.Views.SpinnerView(), new global::System.Uri((("/Users/devuser/Projects/e-albania-app/quareTo/Views/NewsletterPage.xaml" + ";assembly=") + "quareTo.Droid"), global::System.UriKind.Relative), 9, 14);
            global::Xamarin.Forms.AbsoluteLayout absoluteLayout;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(absoluteLayout = new global::Xamarin.Forms.AbsoluteLayout(), new global::System.Uri((("/Users/devuser/Projects/e-albania-app/quareTo/Views/NewsletterPage.xaml" + ";assembly=") + "quareTo.Droid"), global::System.UriKind.Relative), 4, 10);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new global::System.Uri((("/Users/devuser/Projects/e-albania-app/quareTo/Views/NewsletterPage.xaml" + ";assembly=") + "quareTo.Droid"), global::System.UriKind.Relative), 2, 2);
            global::Xamarin.Forms.Internals.INameScope nameScope;
            nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this);
            if (nameScope == null) {
                nameScope = new global::Xamarin.Forms.Internals.NameScope();
            }
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("absoluteLayout", absoluteLayout);
            if ((absoluteLayout.StyleId == null)) {
                absoluteLayout.StyleId = "absoluteLayout";
            }
            nameScope.RegisterName("filter", searchBar);
            if ((searchBar.StyleId == null)) {
                searchBar.StyleId = "filter";
            }
            nameScope.RegisterName("listView", listView);
            if ((listView.StyleId == null)) {
                listView.StyleId = "listView";
            }
            nameScope.RegisterName("spinner", spinnerView);
            if ((spinnerView.StyleId == null)) {
                spinnerView.StyleId = "spinner";
            }
            this.absoluteLayout = absoluteLayout;
            this.filter = searchBar;
            this.listView = listView;
            this.spinner = spinnerView;
            dynamicResourceExtension.Key = "BackgroundColor";
            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider serviceProvider;
            serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(new object[] {
                        this}, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, nameScope));
            serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), serviceProvider.GetService(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget)));
            global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver xmlNamespaceResolver;
            xmlNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
            xmlNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
            xmlNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
            xmlNamespaceResolver.Add("views", "clr-namespace:quareTo.Views");
            xmlNamespaceResolver.Add("ios", "clr-namespace:Xamarin.Forms.PlatformConfiguration.iOSSpecific;assembly=Xamarin.Forms.Core");
            serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(xmlNamespaceResolver, typeof(global::quareTo.Views.NewsletterPage).Assembly));
            serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(2, 60)));
            global::Xamarin.Forms.Internals.DynamicResource dynamicResource;
            dynamicResource = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Internals.DynamicResource>)dynamicResourceExtension).ProvideValue(serviceProvider);
            this.SetDynamicResource(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, dynamicResource.Key);
            this.SetValue(global::Xamarin.Forms.Page.TitleProperty, "Ditari");
            this.SetValue(global::Xamarin.Forms.Page.IconProperty, new global::Xamarin.Forms.FileImageSourceConverter().ConvertFromInvariantString("ditari"));
            this.SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            absoluteLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            absoluteLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            absoluteLayout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 0));
            absoluteLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 0));
            stackLayout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
            stackLayout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.All);
            stackLayout.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
            stackLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            stackLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            stackLayout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 0));
            stackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 0));
            stackLayout.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0d);
            searchBar.TextChanged += new global::System.EventHandler<global::Xamarin.Forms.TextChangedEventArgs>(this.Handle_TextChanged);
            searchBar.SetValue(global::Xamarin.Forms.SearchBar.PlaceholderProperty, "Kërko");
            searchBar.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 45d);
            stackLayout.Children.Add(searchBar);
            listView.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 0));
            listView.SetValue(global::Xamarin.Forms.ListView.RowHeightProperty, 70);
            listView.ItemTapped += new global::System.EventHandler<global::Xamarin.Forms.ItemTappedEventArgs>(this.Handle_ItemTapped);
            listView.SetValue(global::Xamarin.Forms.ListView.SeparatorVisibilityProperty, global::Xamarin.Forms.SeparatorVisibility.Default);
            stackLayout.Children.Add(listView);
            absoluteLayout.Children.Add(stackLayout);
            absoluteLayout.Children.Add(spinnerView);
            this.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, absoluteLayout);
        }

        /// <summary>
        /// Loads the markup, then sets the four control fields by name, as the in-code path does.
        /// </summary>
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::quareTo.Views.NewsletterPage));
            absoluteLayout = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.AbsoluteLayout>(this, "absoluteLayout");
            filter = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.SearchBar>(this, "filter");
            listView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "listView");
            spinner = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::quareTo.Views.SpinnerView>(this, "spinner");
        }

        /// <summary>
        /// Filters the cache by the formatted search text and sorts the matches off the UI thread.
        /// For example, if the result for "ab" arrives after "abc" was typed, it is dropped.
        /// </summary>
        private async void Handle_TextChanged(object sender, TextChangedEventArgs e) {
            var filteredNewsletter = await Task.Run(() =>
                NewsletterService.SortByOrderSeq(NewsletterService.Filter(_newsletters, global::quareTo.Extensions.StringExtensions.FormatSearch(e.NewTextValue))));
            // A filter for text the user has since changed leaves the list to the later one.
            if (e.NewTextValue == ((global::Xamarin.Forms.SearchBar)sender).Text)
                listView.ItemsSource = filteredNewsletter;
        }
        /// <summary>
        /// Fetches the tapped newsletter's content by its id and, if any comes back, sorts it by
        /// content id into a page titled with the newsletter's name. Failures are ignored.
        /// </summary>
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e) {
            spinner.On();
            try {
                global::quareTo.Classes.Rest.DataTransferObjects.Newsletter selectedNewsletterItem = (global::quareTo.Classes.Rest.DataTransferObjects.Newsletter)e.Item;
                var newsletterContent = await NewsletterService.GetNewsletterContent(selectedNewsletterItem.NewsLetterId);
                if (newsletterContent != null) {
                    var sortedNewsletterContent = NewsletterService.SortByContentId(newsletterContent);
                    var newsletterContentPage = new NewsletterContentPage(sortedNewsletterContent) { Title = selectedNewsletterItem.NewsLetterName };
                    // On iOS the page is handed off in a "DisplayNews" message instead of being
                    // pushed.
                    if (Device.RuntimePlatform == Device.iOS) {
                        global::quareTo.Extensions.Extensions.SendMessage<global::Xamarin.Forms.Page>(this, "DisplayNews", newsletterContentPage);
                    } else {
                        await Navigation.PushAsync(newsletterContentPage);
                    }
                }
            } catch (Exception) {
            }
            spinner.Off();
        }
    }
}
