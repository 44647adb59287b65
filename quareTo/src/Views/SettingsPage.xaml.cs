/*
 * Settings page that keeps the login switches in step with the persisted TokenManager flags. It
 * writes those flags back when a switch changes. A biometric switch is added to the auth section
 * only when the device reports biometrics available. Turning that switch on starts an asynchronous
 * setup whose success and error callbacks set the switch's final state and show an alert.
 */
using quareTo.Authentication;
using quareTo.Extensions;
using quareTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Supplies the current user's Id and whether the account is individual or organisation;
        /// every remembered value is keyed on it.
        /// </summary>
        private AppViewModel _appViewModel;

        private readonly IBiometricAuthentication _biometricAuthentication;
        /// <summary>
        /// Set only when biometrics are available, so it stays null otherwise; it is used only in
        /// the setup alerts.
        /// </summary>
        private readonly string _biometricTypeName;

        /// <summary>
        /// Created only on devices with biometrics; the setup callbacks that use it can only run
        /// after this switch was toggled.
        /// </summary>
        private Switch SwitchBiometricAuthentication;

        public SettingsPage(AppViewModel appViewModel)
        {
            _appViewModel = appViewModel;

            // Must run first, because the XAML-defined authSection and SwitchRememberLogin used
            // below do not exist before it.
            InitializeComponent();
            
            _biometricAuthentication = DependencyService.Get<IBiometricAuthentication>();
            if(_biometricAuthentication.IsBiometricAuthenticationAvailable())
            {
                _biometricTypeName = _biometricAuthentication.GetBiometricType();
                
                var lblBiometricAuthentication = new Label { Text = "Identifikimi biometrik", HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
                lblBiometricAuthentication.SetDynamicResource(Label.TextColorProperty, "ListItemTextColor");
                // The stored value is applied before the Toggled handler is attached, so this
                // initial state does not start a setup.
                SwitchBiometricAuthentication = new Switch { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.CenterAndExpand, IsToggled = _biometricAuthentication.GetBiometricLoginValue(_appViewModel.AuthenticationService.Id) };
                SwitchBiometricAuthentication.Toggled += HandleBiometricLogin_OnChanged;
                
                var cellBiometricAuthentication = new ViewCell
                {
                    View = new StackLayout    
                    {                            
                        Margin = new Thickness(15,0,0,0),
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children = { lblBiometricAuthentication, SwitchBiometricAuthentication }
                    }
                };
                authSection.Add(cellBiometricAuthentication);                
            }
            SwitchRememberLogin.IsToggled = TokenManager.RememberLogin;            
            DisplayRememberedSettings();            
        }

        private void DisplayRememberedSettings()
        {
            var currentUserId = _appViewModel?.AuthenticationService?.Id;
            // If the account is neither individual nor organisation, the username switch keeps its
            // XAML state.
            if (_appViewModel?.AuthenticationService?.IsIndividual == true)
            {
                // The switch shows on only for the same user; for example, RememberNID true with
                // LastLoggedNID belonging to another user shows off.
                SwitchRememberUsername.IsToggled = TokenManager.RememberNID && currentUserId == TokenManager.LastLoggedNID;
            }            
            else if (_appViewModel?.AuthenticationService?.IsOrganisation == true)
            {
                SwitchRememberUsername.IsToggled = TokenManager.RememberNIPT && currentUserId == TokenManager.LastLoggedNIPT;                
            }
        }

        private void HandleRememberUsername_OnChanged(object sender, ToggledEventArgs e)
        {
            var currentUserId = _appViewModel?.AuthenticationService?.Id;
            if (_appViewModel?.AuthenticationService?.IsIndividual == true)
            {
                TokenManager.RememberNID = e.Value;
                // Turning the switch off also erases the stored Id, so no previous user's Id is
                // left behind.
                TokenManager.LastLoggedNID = e.Value ? currentUserId : null;                
            }
            else if (_appViewModel?.AuthenticationService?.IsOrganisation == true)
            {
                TokenManager.RememberNIPT = e.Value;                
                TokenManager.LastLoggedNIPT = e.Value ? currentUserId : null;                              
            }
        }

        private void HandleRememberLogin_OnChanged(object sender, ToggledEventArgs e)
        {
            TokenManager.RememberLogin = e.Value;
        }

        private void HandleBiometricLogin_OnChanged(object sender, ToggledEventArgs e)
        {
            if (e.Value )//If is toggled, we want to setup biometric
            {
                // If biometrics are already configured for this user, turning the switch on starts
                // no second setup.
                var userIsNotConfiguredForBiometric = !_biometricAuthentication.GetBiometricLoginValue(_appViewModel.AuthenticationService.Id);
                if (userIsNotConfiguredForBiometric)
                {
                    _biometricAuthentication.SetUpBiometricAuthentication(OnBiometricSuccess, OnBiometricError);
                }                
            }
            else //we want to remove it
            {
                // Clears the stored value without a user Id, unlike the per-user read above.
                _biometricAuthentication.SetBiometricLoginValue(false);
            }            
        }

        private void OnBiometricSuccess()
        {
            SwitchBiometricAuthentication.IsToggled = true;
            DisplayAlert("Info", $"{_biometricTypeName} u konfigurua me sukses!", "OK");
        }

        private void OnBiometricError(string error = null)
        {
            // Setting the switch back to false raises Toggled again, which reaches the else branch
            // and clears the stored biometric value.
            SwitchBiometricAuthentication.IsToggled = false;
            // Shows the platform's message when one is given; otherwise a default built from the
            // biometric type name.
            DisplayAlert("Error", error ?? $"{_biometricTypeName} dështoi!", "OK");
        }
    }
}
