using System.Linq;
using System.Net;
using quareTo.Authentication;
using quareTo.Launcher;
using quareTo.Views;
using Xunit;

namespace quareTo.Tests
{
    public class SignInTests
    {
        const string Citizen = "J12345678A", CitizenPassword = "Qytetar123!";

        /// <summary>A fresh device past the intro, on the home page.</summary>
        static Device Home(string data = null)
        {
            var device = TestPhone.Start(data);
            device.Tap("Vazhdo i pa-identifikuar");
            return device;
        }

        static void SignIn(Device device, string user = Citizen, string password = CitizenPassword)
        {
            device.Tap("IDENTIFIKOHU");
            device.Type("txtUsername", user);
            device.Type("txtPassword", password);
            device.Tap("HYR");
        }

        static void MenuTap(Device device, string item)
        {
            device.Menu();
            device.Tap(item);
        }

        static AuthenticationService Auth(Device device) => ((App)device.Application).AuthenticationService;

        [Fact]
        public void NativeLoginChecksTheFormSignsInAndRemembersTheIdPerMode()
        {
            TestPhone.StartServer();
            var device = Home();
            device.Tap("IDENTIFIKOHU");
            Assert.DoesNotContain("Identifikimi biometrik", device.Screen());
            device.Tap("HYR");
            Assert.Contains("Ju lutem plotësoni kodin e përdoruesit!", device.Screen());
            device.Answer("OK");
            device.Type("txtUsername", Citizen);
            device.Tap("HYR");
            Assert.Contains("Ju lutem plotësoni fjalëkalimin!", device.Screen());
            device.Answer("OK");
            device.Type("txtPassword", "Gabim123!");
            device.Tap("HYR");
            Assert.Contains("Ju lutem plotësoni saktë kredencialet!", device.Screen());
            device.Answer("OK");
            device.Type("txtPassword", CitizenPassword);
            device.Tap("Më mbaj mend");
            device.Tap("HYR");
            Assert.Contains("ARBEN HOXHA - HAPËSIRA IME", device.Screen());
            device.Menu();
            Assert.Contains("- Profili i përdoruesit", device.Screen());

            device.Tap("Dil");
            device.Tap("IDENTIFIKOHU");
            Assert.Contains("<txtUsername: J12345678A>", device.Screen());
            device.Tap("Biznes");
            Assert.Contains("<txtUsername: (NIPT)>", device.Screen());
            device.Type("txtUsername", "K12345678B");
            device.Type("txtPassword", "Biznes123!");
            device.Tap("HYR");
            Assert.Contains("SHQIPONJA NDËRTIM SHPK - HAPËSIRA IME", device.Screen());
        }

        [Fact]
        public void TwoFactorPageSignsInOnItsSuccessAddressAndOutOnItsRejectAddress()
        {
            TestPhone.StartServer(("2FA_AUTH_ENABLED", "Y"));
            var device = Home();
            SignIn(device);
            Assert.False(Auth(device).IsAuthenticated);
            Assert.Equal(TestPhone.Server + "/WebMobile/TwoFactor.aspx?expires=" + Auth(device).Expires + "&access_token=" + Auth(device).AccessToken, device.WebAddress);
            device.Open(TestPhone.Server + "/WebMobile/TwoFactorSuccess.aspx");
            Assert.Contains("ARBEN HOXHA - HAPËSIRA IME", device.Screen());

            MenuTap(device, "Dil");
            SignIn(device);
            device.Open(TestPhone.Server + "/WebMobile/TwoFactorReject.aspx");
            Assert.False(Auth(device).IsAuthenticated);
            Assert.Contains("[IDENTIFIKOHU]", device.Screen());
            Assert.IsType<HomePage>(Assert.Single(((MainPage)device.Application.MainPage).Detail.Navigation.NavigationStack));
        }

        [Fact]
        public void WebLoginSignsInWithTheServersTokenAndRejectsAForeignOne()
        {
            TestPhone.StartServer();
            var device = Home();
            device.Tap("IDENTIFIKOHU");
            device.Tap("Keni harruar fjalëkalimin?");
            Assert.Equal(AuthenticationService.LoginUrl, device.WebAddress);
            device.Back();
            device.Back();

            var app = (App)device.Application;
            device.Run(() => ((MainPage)app.MainPage).Detail.Navigation.PushAsync(new LoginPage(app.AppViewModel)));
            device.WaitIdle();
            Assert.Equal(AuthenticationService.LoginUrl, device.WebAddress);
            device.Open(AuthenticationService.LoginSuccessRedirectUrl + "?access_token=" + AuthRulesTests.Jwt(AuthRulesTests.OtherCertificate()));
            Assert.Contains("[alert] Identifikimi dështoi!", device.Screen());
            device.Answer("OK");
            Assert.Equal(AuthenticationService.LoginUrl, device.WebAddress);

            device.Open(AuthenticationService.LoginUrl + "?username=J12345678A&password=" + WebUtility.UrlEncode(CitizenPassword));
            Assert.Contains("ARBEN HOXHA - HAPËSIRA IME", device.Screen());
        }

        [Fact]
        public void BiometricLoginIsOfferedOnceThenSignsInAndTheSettingsSwitchTurnsItOffAndOn()
        {
            TestPhone.StartServer();
            var device = TestPhone.Start(settings: new DeviceSettings { EnrolledFingerprints = true });
            SignIn(device);
            device.Tap("Vazhdo i pa-identifikuar");
            Assert.Contains("Dëshironi të aktivizoni Identifikimi biometrik", device.Screen());
            device.Answer("Po");
            Assert.Contains("Identifikimi biometrik u konfigurua me sukses!", device.Screen());
            device.Answer("OK");

            MenuTap(device, "Dil");
            device.Tap("IDENTIFIKOHU");
            device.Tap("Identifikimi biometrik");
            Assert.Contains("ARBEN HOXHA - HAPËSIRA IME", device.Screen());

            MenuTap(device, "Hapësira ime");
            device.Tap("KONFIGURIME");
            Assert.Contains("Identifikimi biometrik | [SwitchBiometricAuthentication: on]", device.Screen());
            device.Tap("Identifikimi biometrik");
            MenuTap(device, "Dil");
            device.Tap("IDENTIFIKOHU");
            Assert.DoesNotContain("Identifikimi biometrik", device.Screen());

            device.Back();
            SignIn(device);
            MenuTap(device, "Hapësira ime");
            device.Tap("KONFIGURIME");
            device.Tap("Identifikimi biometrik");
            Assert.Contains("Identifikimi biometrik u konfigurua me sukses!", device.Screen());
            Assert.Contains("[SwitchBiometricAuthentication: on]", device.Screen());
        }

        [Fact]
        public void SettingsRememberTheUserAndTheLoginForTheNextStart()
        {
            TestPhone.StartServer();
            var data = TestPhone.NewDataFolder();
            var device = Home(data);
            SignIn(device);
            MenuTap(device, "Hapësira ime");
            device.Tap("KONFIGURIME");
            device.Tap("Mbaj mend përdoruesin");
            device.Tap("Ruaj fjalëkalimin");

            device = TestPhone.Start(data);
            Assert.Contains("ARBEN HOXHA - HAPËSIRA IME", device.Screen());
            Assert.Empty(device.Dialogs);
            MenuTap(device, "Dil");
            device.Tap("IDENTIFIKOHU");
            Assert.Contains("<txtUsername: J12345678A>", device.Screen());
            device.Tap("Biznes");
            Assert.Contains("<txtUsername: (NIPT)>", device.Screen());
            device.Type("txtUsername", "K12345678B");
            device.Type("txtPassword", "Biznes123!");
            device.Tap("HYR");
            MenuTap(device, "Hapësira ime");
            device.Tap("KONFIGURIME");
            Assert.Contains("[SwitchRememberUsername: off]", device.Screen());
            Assert.Contains("[SwitchRememberLogin: on]", device.Screen());
        }

        [Fact]
        public void ProfileShowsTheClaimsAndOpensTheChangePageWithTheCredentials()
        {
            TestPhone.StartServer();
            var device = Home();
            SignIn(device);
            MenuTap(device, "Profili i përdoruesit");
            var screen = device.Screen();
            foreach (var text in new[] { "[AH]", "Arben Hoxha", "NID | J12345678A", "TIPI I PËRDORUESIT | Individual",
                "E-MAIL | arben.hoxha@portal.example", "CEL | +355691234567", "PROFIL ID | 100231" })
                Assert.Contains(text, screen);

            device.Tap("Ndrysho të dhënat personale");
            var kept = device.Run(CredentialsManager.Get);
            Assert.Equal(TestPhone.Server + "/WebMobile/Profile/ChangeProfile.aspx?u=J12345678A&p=" + WebUtility.UrlEncode(kept.PasswordAesEncryptedBase64)
                + "&k=" + WebUtility.UrlEncode(kept.AesKeyRsaEncryptedBase64) + "&iv=" + WebUtility.UrlEncode(kept.AesInitVectorRsaEncryptedBase64), device.WebAddress);
            device.Open("al.solvavik.quareto://profileUpdated");
            Assert.Contains("[alert] Sukses: Të dhënat e profilit u përditesuan me sukses!", device.Screen());
            device.Answer("Vazhdo");
            Assert.Contains("PROFIL ID | 100231", device.Screen());
        }

        [Fact]
        public void LogoutLeavesAFreshHomePageAndASignedOutMenu()
        {
            TestPhone.StartServer();
            var device = Home();
            var oldHome = device.Pages.OfType<HomePage>().Single();
            SignIn(device);
            MenuTap(device, "Profili i përdoruesit");
            device.Tap("DIL");

            var stack = ((MainPage)device.Application.MainPage).Detail.Navigation.NavigationStack;
            Assert.NotSame(oldHome, Assert.IsType<HomePage>(Assert.Single(stack)));
            device.Menu();
            Assert.DoesNotContain("- Dil", device.Screen());
            device.Back();
            SignIn(device, "K12345678B", "Biznes123!");
            Assert.Contains("SHQIPONJA NDËRTIM SHPK - HAPËSIRA IME", device.Screen());
            Assert.Equal("ARBEN HOXHA - HAPËSIRA IME", device.Run(() => ((Xamarin.Forms.Button)oldHome.FindByName("mySpaceButton")).Text));
        }
    }
}
