/*
 * Shows the signed-in user's profile and offers log-out and edit actions. The constructor stores
 * the shared AppViewModel. When a session exists, it fills the detail list with five label/value
 * rows read from the authentication service, and binds the full name and initials. Both click
 * handlers later reuse the stored view model, one to log out and one to open the update page.
 */
using System;
using quareTo.Classes.Util;
using quareTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfileMainPage : ContentPage {
        public UserProfileMainPage(AppViewModel appViewModel) {
            InitializeComponent();
            _appViewModel = appViewModel;
            
            // Without an authenticated session the list gets no template or items and
            // BindingContext stays unset, so the page shows no user data.
            if (appViewModel.AuthenticationService.IsAuthenticated) {
                UserItems[] userItems = new[] {
                    new UserItems {Id = 1, Source = "perdorues_v", Name = "NID", Description = appViewModel.AuthenticationService.Id},
                    new UserItems {Id = 2, Source = "tipi_v", Name = "TIPI I PËRDORUESIT", Description = appViewModel.AuthenticationService.ProfileType},
                    new UserItems {Id = 3, Source = "mail_v", Name = "E-MAIL", Description = appViewModel.AuthenticationService.Email},
                    new UserItems {Id = 4, Source = "tel_v", Name = "CEL", Description = appViewModel.AuthenticationService.Mobile},
                    new UserItems {Id = 5, Source = "profili_v", Name = "PROFIL ID", Description = appViewModel.AuthenticationService.ProfileId},
                };
                // Each UserItems row is rendered through the UserInfoCell template.
                UserDetailList.ItemTemplate = new DataTemplate(typeof(Classes.Cells.UserInfoCell));
                UserDetailList.ItemsSource = userItems;

                var authenticationService = appViewModel.AuthenticationService;
                // An anonymous object is the binding context, so XAML bindings resolve FullName
                // and NameInitials by property name.
                BindingContext = new 
                { 
                    FullName = authenticationService.UserName, NameInitials = authenticationService.UserNameInitials 
                };
            }

        }
        private AppViewModel _appViewModel { get; }
        void Handle_Clicked(object sender, EventArgs e) {
            var auth = _appViewModel.AuthenticationService;

            // Logout runs only while a session exists, so repeated taps after logging out do
            // nothing.
            if (auth.IsAuthenticated) {
                auth.Logout();
            }
            
        } 

        async void UpdateButton_Clicked(object sender, EventArgs e)  
        {  
            // Passes the shared view model and a mode constant to the update page.
            await Navigation.PushAsync(new UpdateUserProfile(_appViewModel, Constants.CHANGE_USER_PROFILE_PAGE));  
        }

        /// <summary>
        /// Text properties default to empty strings, but values assigned from the service may still
        /// be null.
        /// </summary>
        public class UserItems {
            public int Id { get; set; }
            public string Name { get; set; } = "";
            public string Description { get; set; }= "";
            public string Source { get; set; }= "";
        }
    }
}
