/*
 * Runs a login page that checks a user name and password, authenticates them through the app's
 * AuthenticationService and then either opens a two-factor web view or pops back. Two login modes,
 * QYTETAR and BIZNES, share one form. The mode changes the form's look and picks which remembered
 * user name TokenManager loads and stores. The page keeps the mode in currentLoginMode, so
 * SwitchToLoginMode must run before DisplayRememberedSettings or SaveRememberedSettings. A
 * biometric button hands control to IBiometricAuthentication, which calls back with stored
 * credentials that skip validation. The header rows resize on every size change to fit portrait or
 * landscape.
 */
using quareTo.Authentication;
using quareTo.Classes.Util;
using quareTo.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
    public partial class NativeLoginPage : ContentPage
    {
        /// <summary>
        /// Resolved through DependencyService in the constructor and used to show the button, label
        /// it and run the biometric prompt.
        /// </summary>
        private readonly IBiometricAuthentication _biometricAuthentication;

        /// <summary>
        /// Chooses which TokenManager pair is read and written: RememberNID/LastLoggedNID for
        /// QYTETAR, RememberNIPT/LastLoggedNIPT for BIZNES.
        /// </summary>
        enum LoginMode
        {
            QYTETAR,
            BIZNES,
        }

        /// <summary>
        /// Holds QYTETAR, the enum default, until the constructor sets it, and only
        /// SwitchToLoginMode changes it.
        /// </summary>
        private LoginMode currentLoginMode;
        
        public NativeLoginPage()
        {
            _biometricAuthentication = DependencyService.Get<IBiometricAuthentication>();

            InitializeComponent();

            // The "D" long date pattern under the sq-AL culture gives month and day names in that
            // culture, whatever the device locale is.
            currentDate.Text = System.DateTime.Now.ToString("D", System.Globalization.CultureInfo.CreateSpecificCulture("sq-AL"));

            // The button shows only when GetBiometricLoginValue(null) returns true, and its label
            // comes from GetBiometricType.
            btnBiometricLogin.IsVisible = _biometricAuthentication.GetBiometricLoginValue(null);
            btnBiometricLogin.Text = _biometricAuthentication.GetBiometricType();

            // Must come before DisplayRememberedSettings, because that method branches on
            // currentLoginMode.
            SwitchToLoginMode(LoginMode.QYTETAR);

            DisplayRememberedSettings();
        }

        /// <summary>
        /// When remembering is off for the current mode, the user name field is set to null, so
        /// switching modes drops any typed text.
        /// </summary>
        private void DisplayRememberedSettings()
        {
            if (currentLoginMode == NativeLoginPage.LoginMode.QYTETAR)
            {
                if (TokenManager.RememberNID)
                {
                    txtUsername.Text = TokenManager.LastLoggedNID;
                    chkRememberMe.IsChecked = true;
                }
                else
                {
                    txtUsername.Text = null;
                    chkRememberMe.IsChecked = false;
                }
            }
            else if (currentLoginMode == NativeLoginPage.LoginMode.BIZNES)
            {
                if (TokenManager.RememberNIPT)
                {
                    chkRememberMe.IsChecked = true;
                    txtUsername.Text = TokenManager.LastLoggedNIPT;
                } 
                else
                {
                    txtUsername.Text = null;
                    chkRememberMe.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Called only after authentication succeeds, and it touches only the current mode's pair.
        /// Unchecking clears the stored name, so the next display shows an empty field.
        /// </summary>
        private void SaveRememberedSettings()
        {
            if (chkRememberMe.IsChecked)
            {
                if (currentLoginMode == LoginMode.QYTETAR)
                {
                    TokenManager.RememberNID = true;
                    TokenManager.LastLoggedNID = txtUsername.Text;
                }
                else if (currentLoginMode == NativeLoginPage.LoginMode.BIZNES)
                {
                    TokenManager.RememberNIPT = true;
                    TokenManager.LastLoggedNIPT = txtUsername.Text;
                }
            }
            else
            {
                if (currentLoginMode == LoginMode.QYTETAR)
                {
                    TokenManager.RememberNID = false;
                    TokenManager.LastLoggedNID = null;
                }
                else if (currentLoginMode == NativeLoginPage.LoginMode.BIZNES)
                {
                    TokenManager.RememberNIPT = false;
                    TokenManager.LastLoggedNIPT = null;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Applies the orientation layout using the page's current size, as well as on later
            // size allocations.
            ResizeForm(this.Width, this.Height);
        }

        /// <summary>
        /// Lets a tap on the label next to the checkbox flip it.
        /// </summary>
        private void OnRememberMeTapped(object sender, System.EventArgs args)
        {
            this.chkRememberMe.IsChecked = !chkRememberMe.IsChecked;
        }

        /// <summary>
        /// Pressing Enter in the user name field moves focus to the password field.
        /// </summary>
        private void Handle_UsernameCompleted(object sender, System.EventArgs e)
        {
            this.txtPassword.Focus();
        }

        private async void Handle_PasswordCompleted(object sender, System.EventArgs e)
        {
            await SubmitLoginFormAsync(this.txtUsername.Text, this.txtPassword.Text);
        }

        private async void Handle_LoginClicked(object sender, System.EventArgs e)
        {
            await SubmitLoginFormAsync(txtUsername.Text, txtPassword.Text);
        }

        /// <summary>
        /// The biometric path passes validate as false. The user name is checked first, so when
        /// both fields are empty only its message appears.
        /// </summary>
        private async System.Threading.Tasks.Task SubmitLoginFormAsync(string username, string password, bool validate = true)
        {
            if(validate)
            {
                if (string.IsNullOrWhiteSpace(username))
                {
                    await ShowLoginFailed("Ju lutem plotësoni kodin e përdoruesit!");
                    return;
                }
                if (string.IsNullOrWhiteSpace(password))
                {
                    await ShowLoginFailed("Ju lutem plotësoni fjalëkalimin!");
                    return;
                }
            }

            this.spinner.On();
            string errorMessage = null;
            try
            {
                
                App app = Application.Current as App;
                // If this returns false without throwing, errorMessage stays null and control
                // falls through to an alert with an empty message.
                if(await app.AuthenticationService.AuthenticateByUsernamePasswordAsync(username, password))
                {
                    SaveRememberedSettings();
                    // With two-factor enabled, Android pushes the web view onto the Detail
                    // navigation of the FlyoutPage main page, and iOS simply pops. Other platforms
                    // only return.
                    if(Constants.TWO_FACTOR_AUTH_ENABLED)
                    {
                        string twoFAPage = null;
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            twoFAPage = GetTwoFAPage(app.AuthenticationService.AccessToken, app.AuthenticationService.Expires);

                            var mainPage = (FlyoutPage)app.MainPage;
                            await mainPage.Detail.Navigation.PushAsync(new TwoFactorAuthWebView(twoFAPage, app.AppViewModel));
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            // ConfigureAwait(false) is harmless here, because the method returns
                            // right after with no UI work.
                            await Navigation.PopAsync().ConfigureAwait(false);
                        }


                    }
                    else
                        await Navigation.PopAsync().ConfigureAwait(false);

                    return;
                }
            }
            catch (PelviLix.Exception.GgException ex)
            {
                // Error code "700" is replaced by a fixed message. Any other code shows the
                // exception's own message.
                errorMessage = ex.ErrorCode == "700" ? "Ju lutem plotësoni saktë kredencialet!" : ex.Message;
            }
            catch (System.Exception ex)
            {
                errorMessage = ex.Message;
            }

            this.spinner.Off();

            // Turns a null message into an empty string before the alert.
            await ShowLoginFailed(errorMessage ?? "");
        }

        /// <summary>
        /// Joins the values as given, with no escaping. A base B, expires E and token T give
        /// "B?expires=E&amp;access_token=T".
        /// </summary>
        public string GetTwoFAPage(string accessToken, string expires)
        {
            string baseUrl = Constants.TWO_FACTOR_AUTH_VALIDATION_PAGE;

            return baseUrl + "?expires=" + expires + "&access_token=" + accessToken;
        }

        async System.Threading.Tasks.Task ShowLoginFailed(string failureReason)
        {
            // Uses a fixed title and a single OK button.
            await DisplayAlert("Identifikimi dështoi", failureReason, "OK");
        }

        async void Handle_ResetPassword(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new ResetPasswordPage());
        }

        protected void Handle_BiometricClicked(object sender, System.EventArgs e)
        {
            // The service gets one callback for success, which carries the credentials, and one
            // for error, which carries a message.
            _biometricAuthentication.BiometricLogin(OnBiometricSuccess, OnBiometricError);
        }

        private void OnBiometricSuccess(string username, string password)
        {
           // Skips validation so the stored credentials go straight to authentication. The task is
           // not awaited, so this returns before login finishes.
           SubmitLoginFormAsync(username, password, false);
        }

        private void OnBiometricError(string errorMessage)
        {
           // Not awaited, so the callback returns while the alert is still showing.
           ShowLoginFailed(errorMessage);
        }

        /// <summary>
        /// The early return keeps typed text when the active mode is tapped, since
        /// DisplayRememberedSettings would overwrite it.
        /// </summary>
        private void Handle_QytetarSelected(object sender, System.EventArgs e)
        {
            if (currentLoginMode == LoginMode.QYTETAR)
            {
                // Already qytetar mode, don't switch
                return;
            }

            SwitchToLoginMode(LoginMode.QYTETAR);

            DisplayRememberedSettings();
        }

        private void Handle_BiznesSelected(object sender, System.EventArgs e)
        {
            if (currentLoginMode == LoginMode.BIZNES)
            {
                // Already in biznes mode, don't switch
                return;
            }

            SwitchToLoginMode(LoginMode.BIZNES);

            DisplayRememberedSettings();
        }

        /// <summary>
        /// Reads the "Primary" and "InactiveLoginMode" colours from application resources and sets
        /// the logo, title and placeholder for the chosen mode.
        /// </summary>
        private void SwitchToLoginMode(LoginMode mode)
        {
            var primaryColor = (Color)Application.Current.Resources["Primary"];
            var inactiveLoginModeColor = (Color)Application.Current.Resources["InactiveLoginMode"];

            if (mode == LoginMode.QYTETAR)
            {
                loginModeQytetar.BackgroundColor = primaryColor;
                loginModeBiznes.BackgroundColor = inactiveLoginModeColor;
                loginModeLogo.Source = "login_qytetar";
                loginModeTitle.Text = "Qytetar";
                txtUsername.Placeholder = "NID";
            }
            else if (mode == LoginMode.BIZNES)
            {
                loginModeQytetar.BackgroundColor = inactiveLoginModeColor;
                loginModeBiznes.BackgroundColor = primaryColor;
                loginModeLogo.Source = "login_biznes";
                loginModeTitle.Text = "Biznes";
                txtUsername.Placeholder = "NIPT";
            }

            // Assigned last, so the mode-dependent settings that follow see the new mode.
            currentLoginMode = mode;
        }

        /// <summary>
        /// Runs on every layout change, such as rotation, so the form tracks orientation.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            ResizeForm(width, height);
        }

        /// <summary>
        /// Only height greater than width counts as portrait, so a square size gets the landscape
        /// layout. Landscape collapses the header rows to zero and hides the mode logo and title to
        /// make room for the form.
        /// </summary>
        private void ResizeForm(double width, double height)
        {
            if (height > width)
            {
                // Portrait
                rowHeaderMargin.Height = 5;
                rowEalbaniaLogo.Height = 50;
                rowCurrentDate.Height = 20;
                rowCurrentDateMargin.Height = 10;
                rowLoginModeSwitches.Height = 48;
                rowLoginModeSwitchesMargin.Height = 10;
                rowLoginFormMargin.Height = 10;
                loginModeLogo.IsVisible = true;
                loginModeTitle.IsVisible = true;
            }
            else
            {
                // Landscape
                rowHeaderMargin.Height = 0;
                rowEalbaniaLogo.Height = 0;
                rowCurrentDate.Height = 0;
                rowCurrentDateMargin.Height = 0;
                rowLoginModeSwitches.Height = 32;
                rowLoginModeSwitchesMargin.Height = 5;
                rowLoginFormMargin.Height = 0;
                loginModeLogo.IsVisible = false;
                loginModeTitle.IsVisible = false;
            }
        }

        /// <summary>
        /// The icon names the action the next tap will take: "password_hide" while the text is
        /// visible.
        /// </summary>
        void ShowHidePassword_Clicked(object sender, System.EventArgs e)
        {
            if (txtPassword.IsPassword)
            {
                txtPassword.IsPassword = false;
                btnShowHidePassword.Source = "password_hide";
            }
            else
            {
                txtPassword.IsPassword = true;
                btnShowHidePassword.Source = "password_show";
            }
        }
    }
}
