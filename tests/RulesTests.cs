using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Classes.Util;
using quareTo.Classes.Util.i18n.Extensions;
using quareTo.Extensions;
using Xamarin.Forms;
using Xunit;

namespace quareTo.Tests
{
    public class RulesTests
    {
        static Dictionary<string, object> Settings() =>
            typeof(Constants).GetProperties(BindingFlags.Public | BindingFlags.Static).ToDictionary(p => p.Name, p => p.GetValue(null));

        static Parameter P(string name, string value, string attr = null) =>
            new Parameter { ParameterName = name, ParameterValue = value, attr1 = attr, attr2 = attr, attr3 = attr, attr4 = attr, attr5 = attr };

        /// <summary>Loads the parameters and gives the names of the settings they changed.</summary>
        static string[] Load(params Parameter[] parameters)
        {
            var before = Settings();
            Constants.LoadFromApplicationSettings(new ApplicationSettings { Parameters = parameters });
            return Settings().Where(s => !Equals(s.Value, before[s.Key])).Select(s => s.Key).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void SettingsParseTheirValuesWithFallbacksAndTakeAttributesOnlyForPages()
        {
            var saved = Settings();
            try
            {
                Assert.Equal(new[] { "APP_UPDATE_LINK" }, Load(P("APP_UPDATE_LINK", "https://portal.example/update", "a"), P("UNKNOWN", "b", "b")));
                Assert.Equal(new[] { "MY_SPACE_HELP_PAGE", "MY_SPACE_HELP_PAGE_ATTR1", "MY_SPACE_HELP_PAGE_ATTR2", "MY_SPACE_HELP_PAGE_ATTR5" },
                    Load(P("MY_SPACE_HELP_PAGE", "https://portal.example/help", "c")));
                Assert.Equal(new[] { "MY_SPACE_SPARE_2_ATTR1", "MY_SPACE_SPARE_2_ATTR2", "MY_SPACE_SPARE_2_ATTR5", "MY_SPACE_SPARE_2_PAGE" },
                    Load(P("MY_SPACE_SPARE_2", "https://portal.example/spare", "d")));
                Assert.Equal(new[] { "APP_VERSION_NUMBER" }, Load(P("STORE_VERSION_NUMBER", "9.9")));
                Assert.Empty(Load());
                Assert.Empty(Load(null));
                Constants.LoadFromApplicationSettings(null);

                Load(P("NUM_OF_MOST_USED_SERVICES_TO_SHOW", " 20 "), P("POPUP_WIDTH_SCALE", "9e-1"), P("POPUP_HEIGHT_SCALE", "0.5"), P("2FA_AUTH_ENABLED", "Y"));
                Assert.Equal((20, 0.9, true), (Constants.NUM_OF_MOST_USED_SERVICES_TO_SHOW, Constants.POPUP_WIDTH_SCALE, Constants.TWO_FACTOR_AUTH_ENABLED));
                Load(P("NUM_OF_MOST_USED_SERVICES_TO_SHOW", "-3"));
                Assert.Equal(-3, Constants.NUM_OF_MOST_USED_SERVICES_TO_SHOW);
                Load(P("NUM_OF_MOST_USED_SERVICES_TO_SHOW", "20.5"), P("POPUP_WIDTH_SCALE", "0,9"), P("POPUP_HEIGHT_SCALE", ""), P("2FA_AUTH_ENABLED", "y"));
                Assert.Equal((15, 0.8, 0.36, false), (Constants.NUM_OF_MOST_USED_SERVICES_TO_SHOW, Constants.POPUP_WIDTH_SCALE,
                    Constants.POPUP_HEIGHT_SCALE, Constants.TWO_FACTOR_AUTH_ENABLED));
                Load(P("2FA_AUTH_ENABLED", "Y"), P("SUPPORT_ASSISTANT_ENABLED", "Y"));
                Assert.Equal(new[] { "APP_UPDATE_LINK", "SUPPORT_ASSISTANT_ENABLED", "TWO_FACTOR_AUTH_ENABLED" },
                    Load(P("2FA_AUTH_ENABLED", null), P("SUPPORT_ASSISTANT_ENABLED", null), P("APP_UPDATE_LINK", "https://portal.example/later")));
            }
            finally
            {
                foreach (var s in saved)
                    typeof(Constants).GetProperty(s.Key).SetValue(null, s.Value);
            }
        }

        [Fact]
        public void FindMatchesNormalizedWordsInAnyOrderAndTheFiltersNarrowTheList()
        {
            TestPhone.StartServer();
            var app = (App)TestPhone.Start().Application;
            var catalogue = app.AppViewModel.ServicesCatalogue;
            var services = catalogue.Services;
            string[] Codes(IEnumerable<Service> list) => list.Select(s => s.ServiceCode).ToArray();

            Assert.Empty(new ServicesCatalogue().Find("lindje"));
            Assert.Same(services, catalogue.Find(""));
            Assert.Equal(new[] { "SRV001", "SRV002" }, Codes(catalogue.Find("ÇERTIFIKATË")));
            Assert.Equal(new[] { "SRV005", "SRV006" }, Codes(catalogue.Find("kombetare")));
            Assert.Equal(new[] { "SRV002" }, Codes(catalogue.Find(" lindjeje  certifikate ")));
            Assert.Empty(catalogue.Find("lindjeje patente"));
            Assert.Equal(new[] { "SRV001", "SRV007", "SRV002", "SRV005" }, Codes(catalogue.Find("e i")).Take(4));

            var business = app.AppViewModel.Categories.Single(c => c.CategoryName == "Biznesi");
            Assert.Equal(new[] { "SRV005", "SRV006" }, Codes(services.FilterByCategory(business)));
            Assert.Same(services, services.FilterByCategory(null));
            Assert.Null(((Service[])null).FilterByCategory(business));
            Assert.Equal(new[] { "SRV007", "SRV008" }, Codes(services.FilterByInstitution(new Institution { InstitutionId = 5 })));
            Assert.Equal(new[] { "SRV004", "SRV007" }, Codes(services.FilterByEServiceType("N")));
            Assert.Same(services, services.FilterByEServiceType(" "));
            Assert.Equal(Codes(services), Codes(services.AsEnumerable().Reverse().Concat(services).DistinctServices().Reverse()));
        }

        [Fact]
        public void VersionCheckGivesWholeHexBlocksAndNeedsThePublishDate()
        {
            var saved = Constants.APP_PUBLISH_DATE;
            try
            {
                Constants.APP_PUBLISH_DATE = "15.03.2024";
                Assert.Matches("^[0-9A-F]{32}$", VersionCheckUtils.VersionCheck("1.2.3"));
                Assert.Equal(64, VersionCheckUtils.VersionCheck("1.2.3.4.5.6.7.89").Length);
                var check = VersionCheckUtils.VersionCheck("1.2.3");
                Assert.Equal(check, VersionCheckUtils.VersionCheck("1.2.3"));
                using (var aes = Aes.Create())
                {
                    aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("15.03.2024"));
                    Assert.Equal("1.2.3", Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromHexString(check), new byte[16])));
                }
                Constants.APP_PUBLISH_DATE = null;
                Assert.Throws<ArgumentNullException>(() => VersionCheckUtils.VersionCheck("1.2.3"));
            }
            finally
            {
                Constants.APP_PUBLISH_DATE = saved;
            }
        }

        static readonly List<string> cleaned = new List<string>();
        class Leaf : ContentPage, ICleanup { public void Cleanup() => cleaned.Add(Title); }
        class Nav : NavigationPage, ICleanup { public Nav(Page root) : base(root) { } public void Cleanup() => cleaned.Add(Title); }
        class Tabs : TabbedPage, ICleanup { public void Cleanup() => cleaned.Add(Title); }
        class Flyout : MasterDetailPage, ICleanup { public void Cleanup() => cleaned.Add(Title); }

        [Fact]
        public void PageCleanuperCleansThePageThenTheCleanablePagesInside()
        {
            var device = TestPhone.Start();
            cleaned.Clear();
            device.Run(() =>
            {
                var nav = new Nav(new Leaf { Title = "B" }) { Title = "N" };
                nav.PushAsync(new Leaf { Title = "C" });
                var tabs = new Tabs { Title = "T", Children = { new Leaf { Title = "A" }, new NavigationPage(new Leaf { Title = "X" }) { Title = "P" }, nav } };
                PageCleanuper.Cleanup(new Flyout { Title = "F", Master = new Leaf { Title = "M" }, Detail = tabs });
                return 0;
            });
            Assert.Equal(new[] { "F", "M", "T", "A", "N", "B", "C" }, cleaned);
        }

        [Fact]
        public void StoppableTimerRunsUntilItsCallbackSaysNoOrItIsStoppedAndStartsAgain()
        {
            var device = TestPhone.Start();
            var ticks = 0;
            device.Run(() => { new StoppableTimer(TimeSpan.FromMilliseconds(10), () => ++ticks < 3).Start(); return 0; });
            device.WaitIdle();
            Assert.Equal(3, ticks);

            var timer = new StoppableTimer(TimeSpan.FromMilliseconds(10), () => ++ticks > 0);
            for (var round = 0; round < 2; round++)
            {
                var before = ticks;
                device.Run(() => { timer.Start(); return 0; });
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref ticks) > before + 1, 5000));
                device.Run(() => { timer.Stop(); return 0; });
                device.WaitIdle();
                Assert.True(device.Idle);
                var stopped = ticks;
                Thread.Sleep(50);
                Assert.Equal(stopped, ticks);
            }
        }
    }
}
