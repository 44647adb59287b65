using System;
using System.Linq;
using quareTo.Classes.Rest;
using quareTo.Launcher;
using Device = quareTo.Launcher.Device;
using quareTo.Views;
using Xamarin.Forms;
using Xunit;

namespace quareTo.Tests
{
    public class CatalogueTests
    {
        /// <summary>A first start on the server with the named settings replaced, past the intro.</summary>
        static Device Home(params (string, string)[] settings)
        {
            TestPhone.StartServer(settings);
            var device = TestPhone.Start();
            device.Tap("Vazhdo i pa-identifikuar");
            return device;
        }

        /// <summary>Signs the citizen in as the home page's IDENTIFIKOHU does.</summary>
        static void SignIn(Device device)
        {
            device.Tap("IDENTIFIKOHU");
            device.Type("txtUsername", "J12345678A");
            device.Type("txtPassword", "Qytetar123!");
            device.Tap("HYR");
        }

        static Page Top(Device device) => device.Pages.Last();

        /// <summary>The list rows on the screen: the open menu's, else the page's.</summary>
        static string[] Rows(Device device)
        {
            var screen = device.Screen();
            var menu = screen.IndexOf("-- menu --");
            if (menu >= 0)
                screen = screen.Substring(menu, screen.IndexOf("-- page --") - menu);
            return screen.Split('\n').Where(l => l.StartsWith("- ")).Select(l => l.Substring(2).Trim()).ToArray();
        }

        static string Html(Device device) => device.Run(() => ((HtmlWebViewSource)Top(device).FindByName<WebView>("webView").Source).Html);

        /// <summary>Each part is in the page, in this order.</summary>
        static void InOrder(string html, params string[] parts)
        {
            var at = parts.Select(p => html.IndexOf(p, StringComparison.Ordinal)).ToList();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
        }

        static bool MenuOpen(Device device) => device.Run(() => ((FlyoutPage)device.Application.MainPage).IsPresented);

        [Fact]
        public void HomeOpensTheCatalogueByCategoryAndBySearchAndRefreshesOrWarns()
        {
            var device = Home();
            Assert.Empty(device.Dialogs);
            device.Tap("Arsimi");
            Assert.Equal("Arsimi", Top(device).Title);
            Assert.Equal(new[] { "Vërtetim për diplomën e studimeve" }, Rows(device));

            device.Back();
            device.Type("search", "leje");
            device.Enter("search");
            Assert.Equal("Shërbimet", Top(device).Title);
            Assert.Equal(new[] { "Rinovimi i lejes së drejtimit" }, Rows(device));

            device.Back();
            var app = (App)device.Application;
            var catalogue = app.AppViewModel.ServicesCatalogue;
            device.Refresh();
            Assert.NotSame(catalogue, app.AppViewModel.ServicesCatalogue);
            Assert.Empty(device.Dialogs);

            TestPhone.StopServer();
            device.Refresh();
            Assert.Equal("Kujdes!", device.Dialogs.Single().Title);
            Assert.DoesNotContain("(refreshing)", device.Screen());
        }

        [Fact]
        public void MostUsedShowsTheTopScoresByNameAndTheMenusCatalogueSearchesLooseText()
        {
            var device = Home();
            SignIn(device);
            device.Tap("MË TË PËRDORURAT");
            Assert.Equal(new[] { "Çertifikatë familjare", "Çertifikatë lindjeje", "Rinovimi i lejes së drejtimit" }, Rows(device));
            Assert.DoesNotContain("<search", device.Screen());

            device.Back();
            device.Menu();
            device.Tap("Shërbimet");
            Assert.Equal(8, Rows(device).Length);
            device.Type("search", "FAMILJARE certifikatë");
            Assert.Equal(new[] { "Çertifikatë familjare" }, Rows(device));
            device.Type("search", "cregjistrim");
            Assert.Equal(new[] { "Çregjistrimi i automjetit" }, Rows(device));
        }

        [Fact]
        public void InstitutionsListFilterAndOpenTheirPageWhoseLinksGoToTheBrowser()
        {
            var device = Home();
            device.Menu();
            device.Tap("Institucionet");
            Assert.Equal(new[] { "Drejtoria e Përgjithshme e Gjendjes Civile", "Qendra Kombëtare e Biznesit",
                "Ministria e Arsimit dhe Sportit", "Fondi i Sigurimit të Detyrueshëm të Kujdesit Shëndetësor" }, Rows(device));
            device.Type("filter", "qkb");
            Assert.Equal(new[] { "Qendra Kombëtare e Biznesit" }, Rows(device));
            device.Tap("Qendra Kombëtare e Biznesit");
            Assert.IsType<SingleInstitution>(Top(device));
            Assert.Contains("link: https://portal.example/biznesi", device.Screen());
            device.Open("https://portal.example/biznesi");
            Assert.Equal(new[] { "https://portal.example/biznesi" }, device.Browser);
            Assert.IsType<SingleInstitution>(Top(device));

            var all = InstitutionsService.GetInstitutions().Result;
            device.Run(() => Top(device).Navigation.PushAsync(new DependentInstitutions(all.Where(i => i.InstitutionId > 3), all)));
            device.WaitIdle();
            Assert.Equal(new[] { "Qendra Kombëtare e Biznesit", "Drejtoria e Përgjithshme e Shërbimeve të Transportit Rrugor" }, Rows(device));
            device.Type("filter", "e");
            Assert.Equal(new[] { "Drejtoria e Përgjithshme e Shërbimeve të Transportit Rrugor", "Qendra Kombëtare e Biznesit" }, Rows(device));
            device.Tap("Drejtoria e Përgjithshme e Shërbimeve të Transportit Rrugor");
            Assert.Contains("link: https://portal.example/transporti", device.Screen());
        }

        [Fact]
        public void NewsListFilterByDescriptionAndShowTheTappedNews()
        {
            var device = Home();
            device.Menu();
            device.Tap("Lajmet");
            Assert.Equal(new[] { "Shërbime të reja elektronike", "Mirëmbajtje e planifikuar", "Pagesat e energjisë në aplikacion" }, Rows(device));
            device.Type("filter", "hapesira");
            device.Tap("Pagesat e energjisë në aplikacion");
            Assert.Equal("Pagesat e energjisë në aplikacion", Top(device).Title);
            InOrder(Html(device), "<h3>Pagesat e energjisë në aplikacion</h3>", "<img src='" + TestPhone.Server + "/Images/News/3.png'",
                "<h5>Faturat e energjisë tani paguhen nga Hapësira ime.</h5>", "faturat tuaja</a>");
        }

        [Fact]
        public void ANewsletterOpensItsContentsInContentIdOrder()
        {
            var device = Home();
            device.Menu();
            device.Tap("Ditari");
            Assert.Equal(new[] { "Buletini i marsit", "Buletini i prillit" }, Rows(device));
            device.Type("filter", "MARS");
            Assert.Equal(new[] { "Buletini i marsit" }, Rows(device));
            device.Tap("Buletini i marsit");
            Assert.IsType<NewsletterContentPage>(Top(device));
            Assert.Equal("Buletini i marsit", Top(device).Title);
            InOrder(Html(device), "Fjala e hapjes", "Statistikat e muajit", "Shërbimet më të përdorura");
        }

        [Fact]
        public void TheMenuOpensEachPageOnceAndFollowsTheSignIn()
        {
            var device = Home();
            SignIn(device);
            var entries = new (string, Type)[]
            {
                ("Shërbimet", typeof(ServicesCatalog)), ("Institucionet", typeof(InstituionMainPage)), ("Lajmet", typeof(NewsMainPage)),
                ("e-Albania", typeof(solvaVikMainPage)), ("Profili i përdoruesit", typeof(UserProfileMainPage)), ("Hapësira ime", typeof(MySpace)),
                ("Info të dobishme", typeof(UseFulInfo)), ("Ditari", typeof(NewsletterPage)), ("Kushtet e përdorimit", typeof(TermOfUse)),
                ("Politikat e privatësisë", typeof(PrivacyPolicies)), ("Rreth aplikacionit", typeof(AboutPage))
            };
            device.Menu();
            Assert.Equal(entries.Select(e => e.Item1).Take(10).Append("Dil").Append("Rreth aplikacionit"), Rows(device));
            foreach (var (entry, type) in entries)
            {
                device.Menu();
                device.Tap(entry);
                Assert.IsType(type, Top(device));
                Assert.False(MenuOpen(device));
            }
            var depth = device.Run(() => Top(device).Navigation.NavigationStack.Count);
            device.Menu();
            device.Tap("Rreth aplikacionit");
            Assert.Equal(depth, device.Run(() => Top(device).Navigation.NavigationStack.Count));

            device.Menu();
            device.Tap("Dil");
            Assert.IsType<HomePage>(Top(device));
            device.Menu();
            Assert.Equal(new[] { "Institucionet", "Lajmet", "e-Albania", "Info të dobishme", "Ditari", "Kushtet e përdorimit",
                "Politikat e privatësisë", "Rreth aplikacionit" }, Rows(device));
            device.Tap("cancel");
            Assert.False(MenuOpen(device));
        }

        [Fact]
        public void ANewerServerVersionShowsTheUpdateAlertOnceAndUpdateOpensTheLink()
        {
            var device = Home(("APP_LATEST_VERSION", "2"));
            Assert.Equal("Përditësim", device.Dialogs.Single().Title);
            device.Answer("Përditëso");
            Assert.Equal(new[] { TestPhone.Server + "/WebMobile/AppUpdate.aspx" }, device.Browser);

            device.Run(() => { ((App)device.Application).EnterAppMainPage(); return 0; });
            device.WaitIdle();
            Assert.IsType<HomePage>(Top(device));
            Assert.Empty(device.Dialogs);
        }

        [Fact]
        public void AboutShowsTheManifestsNameIdAndVersionAndTheOsVersion()
        {
            var device = Home();
            device.Menu();
            device.Tap("Rreth aplikacionit");
            Assert.Equal(new[] { "Emri i aplikacionit | quareTo", "ID e aplikacionit | al.solvavik.quareTo", "Versioni i aplikacionit | 1.0",
                "Versioni i Sistemit Operativ | 10", "Zhvilluesi | TALNONOR" }, Rows(device));
        }

        [Fact]
        public void TheIosMainPageHostsItsTabsInANavigationPageThatOpensNewslettersAndTheProfile()
        {
            TestPhone.StartServer();
            var device = TestPhone.Start(settings: new DeviceSettings { RuntimePlatform = Xamarin.Forms.Device.iOS });
            device.Tap("Vazhdo i pa-identifikuar");
            var tabs = device.Run(() => (TabbedMainPage)((NavigationPage)device.Application.MainPage).RootPage);
            Assert.Equal(new[] { "Kryesore", "Shërbimet", "Institucionet", "Lajmet", "e-Albania", "Info të dobishme", "Ditari",
                "Kushtet e përdorimit", "Politikat e privatësisë", "Rreth Aplikacionit" }, tabs.Children.Select(c => c.Title));
            device.Answer("Anulo");

            device.Tap("Ditari");
            device.Tap("Buletini i marsit");
            Assert.IsType<NewsletterContentPage>(Top(device));
            Assert.Equal("Buletini i marsit", Top(device).Title);
            device.Back();
            Assert.IsType<TabbedMainPage>(Top(device).Parent);

            device.Tap("Kryesore");
            SignIn(device);
            device.Tap("e-Albania");
            device.Tap("ProfileVerified");
            Assert.IsType<UserProfileMainPage>(Top(device));
            Assert.Contains("NID | J12345678A", device.Screen());
        }
    }
}
