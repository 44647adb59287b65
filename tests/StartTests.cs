using Xunit;

namespace quareTo.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheIntroThenTheHomePageWithTheServersCategories()
        {
            TestPhone.StartServer();
            var device = TestPhone.Start();
            Assert.Contains("Vazhdo i pa-identifikuar", device.Screen());
            Assert.Contains("IDENTIFIKOHU", device.Screen());

            device.Tap("Vazhdo i pa-identifikuar");
            var screen = device.Screen();
            Assert.IsType<MainPage>(device.Application.MainPage);
            Assert.True(screen.IndexOf("MË TË PËRDORURAT") < screen.IndexOf("Arsimi"));
            Assert.Contains("Transporti", screen);
        }

        [Fact]
        public void WithoutTheServerTheNoInternetPageRetriesUntilItIsBack()
        {
            TestPhone.StopServer();
            var device = TestPhone.Start();
            Assert.Contains("Nuk ka lidhje me internetin!", device.Screen());

            device.Tap("Riprovoni");
            Assert.Contains("Nuk ka lidhje me internetin!", device.Screen());

            TestPhone.StartServer();
            device.Tap("Riprovoni");
            Assert.Contains("Vazhdo i pa-identifikuar", device.Screen());
        }

        [Fact]
        public void ASecondStartSkipsTheIntro()
        {
            TestPhone.StartServer();
            var data = TestPhone.NewDataFolder();
            Assert.Contains("Vazhdo i pa-identifikuar", TestPhone.Start(data).Screen());

            var device = TestPhone.Start(data);
            Assert.IsType<MainPage>(device.Application.MainPage);
            Assert.Contains("MË TË PËRDORURAT", device.Screen());
        }

        [Fact]
        public void NightModeGivesTheDarkThemeAndAChangeSwitchesIt()
        {
            TestPhone.StartServer();
            var device = TestPhone.Start(settings: new Launcher.DeviceSettings { Night = true });
            Assert.Equal("dark", App.AppTheme);
            Assert.IsType<Styles.DarkTheme>(device.Application.Resources);

            device.Night(false);
            Assert.Equal("light", App.AppTheme);
            Assert.IsType<Styles.LightTheme>(device.Application.Resources);
        }
    }
}
