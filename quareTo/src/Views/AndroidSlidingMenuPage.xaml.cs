/*
 * Builds the Android side menu as a list whose entries depend on whether the user is signed in,
 * and rebuilds it when the page appears and on each login or logout event. Tapping an entry runs
 * its action, which mostly sends a "Menu" message carrying a newly created page for a subscriber
 * to show. The close button sends "CloseMenu", and the header opens the profile only for a
 * signed-in user. The shared AppViewModel is handed to the pages that need it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quareTo.Services;
using quareTo.ViewModels;
using Xamarin.Forms;

namespace quareTo.Views
{
	public partial class AndroidSlidingMenuPage : ContentPage
	{
        private AppViewModel _appViewModel;

        public ListView MenuListView { get { return menuListView; } }

        public AndroidSlidingMenuPage(AppViewModel appViewModel)
		{
            _appViewModel = appViewModel;

            // Rebuilding on both events makes sign-in-only entries appear or vanish at once. These
            // handlers are not removed anywhere in this class.
            _appViewModel.AuthenticationService.LoggedIn += (sender, e) => PopulateMenu();
            _appViewModel.AuthenticationService.LoggedOut += (sender, e) => PopulateMenu();

            InitializeComponent();

            // The header binds to the authentication service itself, so its bindings read that
            // service's properties.
            menuHeaderStack.BindingContext = appViewModel.AuthenticationService;
        }

        /// <summary>
        /// The `?.` skips an item whose Action is null.
        /// </summary>
        void Handle_MenuItemTapped(object sender, ItemTappedEventArgs e)
        {
            (e.Item as MenuItemViewModel).Action?.Invoke();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            PopulateMenu();
        }

        private void PopulateMenu()
        {
            // An entry is kept when it does not require authentication, or when IsAuthenticated is
            // true. Four of the twelve entries require it, so a signed-out user sees 8 entries and
            // a signed-in user sees all 12. Each call assigns a fresh list, and each tap
            // constructs a fresh page.
            menuListView.ItemsSource = new List<MenuItemViewModel>
            {
                new MenuItemViewModel() { Label = "Shërbimet", Icon = "sherbime",   Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new ServicesCatalog(_appViewModel)), RequiresAuthentication = true },
                new MenuItemViewModel() { Label = "Institucionet", Icon = "ealbania",   Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new InstituionMainPage()) },
                new MenuItemViewModel() { Label = "Lajmet", Icon = "lajme",   Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new NewsMainPage()) },
                new MenuItemViewModel() { Label = "e-Albania", Icon = "ealbania",   Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new solvaVikMainPage()) },
                new MenuItemViewModel() { Label = "Profili i përdoruesit", Icon = "profili",   Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new UserProfileMainPage(_appViewModel)), RequiresAuthentication = true },
                new MenuItemViewModel() { Label = "Hapësira ime", Icon = "profili",   Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new MySpace(_appViewModel)), RequiresAuthentication = true },
                new MenuItemViewModel() { Label = "Info të dobishme",   Icon = "info",   Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new UseFulInfo()) },
                new MenuItemViewModel() { Label = "Ditari",  Icon = "ditari",  Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new NewsletterPage()) },
                new MenuItemViewModel() { Label = "Kushtet e përdorimit", Icon = "kushte_perdorimi", Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new TermOfUse()) },
                new MenuItemViewModel() { Label = "Politikat e privatësisë",  Icon = "politika_privatsie", Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new PrivacyPolicies()) },
                new MenuItemViewModel() { Label = "Dil", Icon = "logout", Action = () => _appViewModel.AuthenticationService.Logout(), RequiresAuthentication = true },
                new MenuItemViewModel() { Label = "Rreth aplikacionit", Action = () => MessagingCenter.Send<Page, Page>(this, "Menu", new AboutPage())},
            }.Where(i => i.RequiresAuthentication == false || i.RequiresAuthentication == _appViewModel.AuthenticationService.IsAuthenticated).ToList();
        }

        /// <summary>
        /// This message carries only the sender, with no page argument.
        /// </summary>
        void Handle_CloseMenuTapped(object sender, EventArgs e)
        {
            MessagingCenter.Send<Page>(this, "CloseMenu");
        }

        void Handle_ProfileMenuTapped(object sender, EventArgs e)
        {
            // A tap on the header by a signed-out user does nothing.
            if (_appViewModel.AuthenticationService.IsAuthenticated)
            {
                MessagingCenter.Send<Page, Page>(this, "Menu", new UserProfileMainPage(_appViewModel));
            }
        }
    }
}
