/*
 * Builds the app's main tabbed shell. Ten tabs are created and added in a fixed order. The home,
 * services, institutions and news tabs are each wrapped in a NavigationPage, so each keeps its own
 * stack and cleans up the pages popped from it. The page title follows the selected tab, and the
 * services catalog reloads its list when its tab becomes current. On appearing, the page runs an
 * update check and a biometric opt-in prompt, and each of these is skipped once it has been
 * recorded.
 */
using quareTo.Services;
using System;
using Xamarin.Forms;

namespace quareTo.Views
{
    public partial class TabbedMainPage : TabbedPage
    {
        private ViewModels.AppViewModel _appViewModel;
        /// <summary>
        /// Resolved from the platform service while the page is being constructed; the name is then
        /// reused in the opt-in prompt and in both result alerts.
        /// </summary>
        private string BiometricTypeName = DependencyService.Get<Extensions.IBiometricAuthentication>().GetBiometricType();

        public TabbedMainPage(ViewModels.AppViewModel appViewModel)
        {
            InitializeComponent();

            _appViewModel = appViewModel;


            #region taksat

            // The profile toolbar item binds to the authentication service, not to the whole view
            // model.
            tbiProfile.BindingContext = appViewModel.AuthenticationService;

            NavigationPage HomeTabPage = new NavigationPage(new HomePage(_appViewModel))
            {
                IconImageSource = "solvavik.png",
                Title = "Kryesore",
            };
            // Popped handlers are attached only to the navigation-wrapped tabs, because only those
            // tabs have stacks that can pop pages.
            HomeTabPage.Popped += NavigationPage_Popped;
            NavigationPage ServicesPage = new NavigationPage(new ServicesCatalog(_appViewModel))
            {
                IconImageSource = "sherbime.png",
                Title = "Shërbimet",

            };
            ServicesPage.Popped += NavigationPage_Popped;

            NavigationPage InstitucionetPage = new NavigationPage(new Views.InstituionMainPage())
            {
                IconImageSource = "institucione.png",
                Title = "Institucionet",
            };
            InstitucionetPage.Popped += NavigationPage_Popped;


            NavigationPage SupportAssistantPage = new NavigationPage(new Views.VirtualAssistentAvatar(_appViewModel))
            {
                IconImageSource = "customerservice.png",
                Title = Classes.Util.Constants.SUPPORT_ASSISTANT_TAB_TITLE,
            };

            
            NavigationPage NewsPage = new NavigationPage(new NewsMainPage())
            {
                IconImageSource = "lajme.png",
                Title = "Lajmet",
            };
            NewsPage.Popped += NavigationPage_Popped;
            
            solvaVikMainPage solvaVikPage = new solvaVikMainPage()
            {
                IconImageSource = "solvavik.png",
                Title = "e-Albania",
            };

            UseFulInfo importantInfo = new UseFulInfo(null)
            {
                IconImageSource = "info.png",
                Title = "Info të dobishme",
            };
            
            NewsletterPage newsletterPage = new NewsletterPage()
            {
                IconImageSource = "ditari.png",
                Title = "Ditari",
            };
            TermOfUse termsOfUse = new TermOfUse(null)
            {
                IconImageSource = "kushte_perdorimi.png",
                Title = "Kushtet e përdorimit",
            };
            PrivacyPolicies privacyPolicies = new PrivacyPolicies(null)
            {
                IconImageSource = "politika_privatsie.png",
                Title = "Politikat e privatësisë",
            };

            AboutPage aboutPage = new AboutPage()
            {
                IconImageSource = "info.png",
                Title =  "Rreth Aplikacionit"
            };
            
            // The order of these Add calls is the order in which the tabs appear.
            this.Children.Add(HomeTabPage);
            this.Children.Add(ServicesPage);
            this.Children.Add(InstitucionetPage);
            this.Children.Add(NewsPage);
            this.Children.Add(solvaVikPage);
            this.Children.Add(importantInfo);
            this.Children.Add(newsletterPage);
            this.Children.Add(termsOfUse);
            this.Children.Add(privacyPolicies);
            this.Children.Add(aboutPage);

            #endregion
            
            // When a "DisplayNews" message arrives, the content page is pushed onto this page's
            // own navigation, not onto the selected tab's stack.
            Extensions.Extensions.Subscribe(this, "DisplayNews", (newsListPage, newsContentPage) => HandleDisplayNews(newsListPage, newsContentPage));
        }

        #region Asistenti        
        private void Assistent_Popped(object sender, NavigationEventArgs e)
        {
            if (e.Page is Extensions.ICleanup page)
            {
                page.Cleanup();
            }
        }
        #endregion
        /// <summary>
        /// Pages that do not implement ICleanup give null from the cast, so the call is skipped.
        /// </summary>
        private void NavigationPage_Popped(object sender, NavigationEventArgs e)
        {
            (e.Page as Extensions.ICleanup)?.Cleanup();
        }

        private async void HandleDisplayNews(Page newsListPage, Page newsContentPage)
        {
            await Navigation.PushAsync(newsContentPage);
        }

        private async void Handle_ProfileToolbarButtonActivated(object sender, EventArgs e)
        {
            // A tab wrapped in a NavigationPage gets the profile page pushed inside its own stack;
            // a plain content tab falls through to this page's outer navigation.
            if (CurrentPage is NavigationPage tabNavigation)
            {
                // The profile page is not pushed again if it is already at the top of this tab's
                // stack.
                if (tabNavigation.CurrentPage?.GetType() != typeof(UserProfileMainPage))
                {
                    await tabNavigation.Navigation?.PushAsync(new UserProfileMainPage(_appViewModel));
                }
            }
            else
            {
                await Navigation.PushAsync(new UserProfileMainPage(_appViewModel));
            }
        }

        protected async override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            // The old title is captured before it is overwritten, so it can become the back-button
            // title of this page.
            var previousPageTitle = Title;
            Title = CurrentPage?.Title;
            NavigationPage.SetBackButtonTitle(this, previousPageTitle);

            // The list is reloaded only when the catalog itself is at the top of the services
            // stack, not when another page has been pushed over it.
            if (CurrentPage is NavigationPage tabbedNavigation && tabbedNavigation.CurrentPage is ServicesCatalog)
            {
                await (tabbedNavigation.CurrentPage as ServicesCatalog).ReloadServiceList();
            }
        }

        protected override async  void OnAppearing()
        {
            base.OnAppearing();

            // This is a static flag, so the check runs at most once per process after it succeeds;
            // if the check throws, the flag stays false and the check is retried on the next
            // OnAppearing.
            if (!Classes.Util.UpdateManager.CheckedForUpdate)
            {
                try
                {
                    if (Classes.Util.UpdateManager.HasUpdate) await Classes.Util.UpdateManager.NotifyUpdateAsync(this);
                    Classes.Util.UpdateManager.CheckedForUpdate = true;
                }
                catch (Exception)
                {
                    //If something fails we should just let the user continue
                }
            }

            // Only whether the key exists is tested. It is stored right after the user answers,
            // whatever the answer, so the prompt appears once.
            if (LocalCache.Get("promptEnableBiometric") == null)
            {
                bool prompt = await DisplayAlert("Njoftim", $"Dëshironi të aktivizoni {BiometricTypeName} për të hyrë në e-Albania?", "Po", "Anulo");

                await LocalCache.AddAsync("promptEnableBiometric", false);

                if (prompt)
                {
                    // The setup reports back through the two callbacks below, which only show an
                    // alert.
                    DependencyService.Get<Extensions.IBiometricAuthentication>().SetUpBiometricAuthentication(OnBiometricSuccess, OnBiometricError);
                }

            }
        }

        private void OnBiometricSuccess()
        {
            DisplayAlert("Info", BiometricTypeName +" u konfigurua me sukses!", "OK");
        }

        private void OnBiometricError(string errorMessage = null)
        {
            // If no message is passed, the alert falls back to the biometric type name followed by
            // a generic failure text.
            DisplayAlert("Error", (errorMessage ?? BiometricTypeName +" dështoi!"), "OK");
        }
    }
}
