using System.Collections.Generic;
using System.IO;
using System.Linq;
using quareTo.Launcher;
using quareTo.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Device = quareTo.Launcher.Device;
using Xunit;

namespace quareTo.Tests
{
    public class WebViewTests
    {
        const string Apology = "Shërbimi nuk mund të ofrohet për momentin! Ju lutem provoni më vonë!";

        static string Web(string path) => TestPhone.Server + "/WebMobile/" + path;

        static Device Home(string data = null, params (string, string)[] settings)
        {
            TestPhone.StartServer(settings);
            var device = TestPhone.Start(data);
            if (device.Screen().Contains("Vazhdo i pa-identifikuar"))
                device.Tap("Vazhdo i pa-identifikuar");
            return device;
        }

        static void SignIn(Device device)
        {
            device.Type("txtUsername", "J12345678A");
            device.Type("txtPassword", "Qytetar123!");
            device.Tap("HYR");
        }

        static Page Top(Device device) => device.Pages.Last();

        static IReadOnlyList<Page> Stack(Device device) => device.Run(() => device.Pages.OfType<NavigationPage>().Last().Navigation.NavigationStack.ToList());

        [Fact]
        public void AServiceAsksForTheLoginReloadsWithTheTokenAndLeavesOnAnErrorOrAFailedLoad()
        {
            var device = Home();
            device.Tap("Arsimi");
            device.Tap("Vërtetim për diplomën e studimeve");
            Assert.Equal(Web("Services/UseService.aspx?service_code=SRV003"), device.WebAddress);

            device.Open("al.solvavik.quareto://login");
            Assert.IsType<NativeLoginPage>(Top(device));
            SignIn(device);
            Assert.IsType<ServicesCatalogWebView>(Top(device));
            Assert.Equal(Web("Services/UseService.aspx?service_code=SRV003&access_token=")
                + device.Run(() => ((App)device.Application).AppViewModel.GetAccessToken()), device.WebAddress);

            device.Open("al.solvavik.quareto://error?message=Sh%C3%ABrbimi+mungon");
            Assert.Equal("Shërbimi mungon", device.Dialogs.Single().Message);
            Assert.IsType<ServicesCatalog>(Top(device));

            device.Answer("OK");
            device.Tap("Vërtetim për diplomën e studimeve");
            device.Open("http://127.0.0.1:1/");
            Assert.Equal(Apology, device.Dialogs.Single().Message);
            Assert.IsType<ServicesCatalog>(Top(device));
        }

        [Fact]
        public void ADownloadAddressIsNotLoadedButSavedInTheDownloadsWithItsNameOrTheDefault()
        {
            var device = Home();
            device.Tap("Arsimi");
            device.Tap("Vërtetim për diplomën e studimeve");
            var page = device.WebAddress;

            device.Open(TestPhone.Server + "/WebMobile/Handlers/DownloadService.ashx?id=1&filename=Certifikate_familjare.pdf&mimetype=application/pdf");
            Assert.Equal(page, device.WebAddress);
            Assert.Contains("Shkarkimi filloi…", device.Toasts);
            device.Open(TestPhone.Server + "/FormsHub/DownloadForm.aspx?id=2");

            Assert.Equal(new[] { "Certifikate_familjare.pdf", "dokument.pdf" }, device.Downloads.Select(Path.GetFileName));
            Assert.All(device.Downloads, d => Assert.Contains("Download", d));
            Assert.Equal(Path.Combine("files", "Download", "Certifikate_familjare.pdf"), device.Downloads[0]);
            Assert.Contains("Formular aplikimi", File.ReadAllText(Path.Combine(Android.Runtime.Phone.DataFolder, device.Downloads[1])));
        }

        [Fact]
        public void MySpaceShowsTheRowsMarkedYAndOpensThemWithTheToken()
        {
            var device = Home();
            device.Tap("IDENTIFIKOHU");
            SignIn(device);
            device.Tap("ARBEN HOXHA - HAPËSIRA IME");
            var screen = device.Screen();
            Assert.Contains("- PAGESAT | Historiku i pagesave", screen);
            Assert.DoesNotContain("KALENDARI", screen);

            device.Tap("PAGESAT");
            Assert.StartsWith(Web("Services/Misc/Payments.aspx?access_token=ey"), device.WebAddress);

            device.Menu();
            device.Tap("Dil");
            var app = (App)device.Application;
            device.Run(() => Top(device).Navigation.PushAsync(new MySpaceWebView(app.AppViewModel, "Payments.aspx", "PAGESAT")));
            device.WaitIdle();
            Assert.Equal("about:blank", device.WebAddress);
            Assert.Empty(device.Dialogs);
        }

        [Fact]
        public void RegistrationFromTheIntroEndsAtTheSuccessAddressWithItsMessage()
        {
            TestPhone.StartServer();
            var device = TestPhone.Start();
            device.Tap("REGJISTROHU");
            Assert.Equal(Web("Registration/Individual.aspx"), device.WebAddress);

            device.Open(Web("Registration/Success.aspx"));
            var alert = device.Dialogs.Single();
            Assert.Equal(("Kujdes!", "Për të aktivizuar llogarinë tuaj ju lutemi klikoni në linkun e dërguar në e-mail."), (alert.Title, alert.Message));
            Assert.IsType<IntroPage>(Top(device));
        }

        [Fact]
        public void InformationPagesOpenOtherLinksAsNewPagesOfTheirKindAndLeavePortalLinksToTheHandler()
        {
            var device = Home();
            device.Menu();
            device.Tap("e-Albania");
            Assert.Equal(Web("Services/Home.aspx"), device.WebAddress);

            device.Open(TestPhone.Server + "/Info/Udhezime.aspx");
            Assert.Equal(2, Stack(device).OfType<solvaVikMainPage>().Count());
            Assert.Equal(TestPhone.Server + "/Info/Udhezime.aspx", device.WebAddress);

            device.Back();
            device.Menu();
            device.Tap("Info të dobishme");
            device.Open(Web("Services/TermsOfUse.aspx"));
            device.Open("al.solvavik.quareto://external?url=https%3A%2F%2Fportal.example%2Fligji");
            Assert.Equal(new[] { Web("Services/TermsOfUse.aspx"), "https://portal.example/ligji" }, device.Browser);
            Assert.Single(Stack(device).OfType<UseFulInfo>());
            Assert.Equal(Web("Services/HelpfulInfo.aspx"), device.WebAddress);
        }

        [Fact]
        public void TheAssistantOpensWithTheDeviceTokenAsksForTheMicrophoneAndTakesThePortalsMessages()
        {
            var device = Home();
            device.Tap("IDENTIFIKOHU");
            SignIn(device);
            device.Tap("Asistenti virtual");
            var app = (App)device.Application;
            Assert.Contains("! granted android.permission.RECORD_AUDIO", device.Screen());
            var settings = device.Run(() => ((WebViewRenderer)Platform.GetRenderer(((StackLayout)Top(device).FindByName("stackLayout")).Children.Single())).Control.Settings);
            Assert.False(settings.AllowFileAccess || settings.AllowUniversalAccessFromFileURLs || settings.MixedContentMode == Android.Webkit.MixedContentHandling.AlwaysAllow);
            Assert.Equal(Web("Avatar.aspx?devicetoken=") + device.Run(() => app.AppViewModel.GetAccessToken()) + "&plarform=mobile", device.WebAddress);

            device.Open("al.solvavik.quareto://error?message=Asistenti+mungon");
            Assert.Equal("Asistenti mungon", device.Dialogs.Single().Message);
            Assert.IsType<HomePage>(Top(device));

            device.Answer("OK");
            device.Run(() => Top(device).Navigation.PushAsync(new VirtualAssistentPage(app.AppViewModel)));
            device.WaitIdle();
            Assert.Matches("^" + Web("Assistant.aspx") + "\\?version=[0-9A-F]{32}&access_token=ey", device.WebAddress);
        }

        [Fact]
        public void HomePopupsShowAsSetAndOpenTheServiceTheyPointAt()
        {
            var data = TestPhone.NewDataFolder();
            var device = Home(data, ("SHOW_POPUP_IN_APP_HOMEPAGE", "O"));
            Assert.Equal(Web("Popup.aspx"), device.WebAddress);
            device.Tap("close_btn");
            Assert.Null(device.WebAddress);
            Assert.Null(Home(data, ("SHOW_POPUP_IN_APP_HOMEPAGE", "O")).WebAddress);

            device = Home(data, ("SHOW_POPUP_IN_APP_HOMEPAGE", "A"));
            device.Open("al.solvavik.quareto://service?code=SRV001");
            Assert.Equal("Çertifikatë familjare", Top(device).Title);
            Assert.Equal(Web("Services/UseService.aspx?service_code=SRV001"), device.WebAddress);

            device = Home(data, ("SUPPORT_ASSISTANT_SHOW_POPUP", "Y"));
            device.Open("al.solvavik.quareto://service?code=0");
            Assert.IsType<NativeLoginPage>(Top(device));
            Assert.IsType<VirtualAssistentAvatar>(Stack(device).Reverse().ElementAt(1));
        }
    }
}
