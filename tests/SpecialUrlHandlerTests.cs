using System.IO;
using System.Linq;
using quareTo.Services;
using Xunit;

namespace quareTo.Tests
{
    public class SpecialUrlHandlerTests
    {
        static readonly string Server = TestPhone.Server;

        [Fact]
        public void DownloadAndTwoFactorAddressesFollowTheSettings()
        {
            TestPhone.StartServer(("FORMS_SERVER_DOWNLOAD_PATTERN", "GetForm.aspx"));
            TestPhone.Start();

            Assert.True((Server + "/WebMobile/Handlers/DownloadService.ashx?id=1").IsDownloadUrl());
            Assert.True((Server + "/FormsHub/getform.aspx?id=2").IsDownloadUrl());
            Assert.False((Server + "/FormsHub/DownloadForm.aspx?id=2").IsDownloadUrl());

            Assert.True(SpecialUrlHandler.IsValidTwoFA(Server + "/WebMobile/TwoFactorSuccess.aspx?access_token=x"));
            Assert.False(SpecialUrlHandler.IsValidTwoFA(Server + "/WebMobile/TwoFactorReject.aspx"));
            Assert.True(SpecialUrlHandler.IsRejectTwoFA(Server + "/WebMobile/TwoFactorReject.aspx"));
            Assert.False(SpecialUrlHandler.IsRejectTwoFA(Server + "/WebMobile/TwoFactor.aspx"));
        }

        [Fact]
        public void APortalPageIsLeftToTheCallerAndEveryOtherLinkIsHandledOutsideTheApp()
        {
            TestPhone.StartServer();
            var device = TestPhone.Start();
            bool Handle(string url) => device.Run(() => SpecialUrlHandler.HandleWebMobileLink(url));

            Assert.False(Handle(Server + "/WebMobile/Services/TermsOfUse.aspx"));
            Assert.True(Handle(Server + "/FormsHub/DownloadForm.aspx?id=2"));
            Assert.True(Handle("al.solvavik.quareto://external?url=https%3A%2F%2Fportal.example%2Fligji"));
            Assert.True(Handle("https://portal.example/ndihme"));
            device.WaitIdle();

            Assert.Equal(new[] { "https://portal.example/ligji", "https://portal.example/ndihme" }, device.Browser);
            Assert.Equal("dokument.pdf", Path.GetFileName(device.Downloads.Single()));
        }
    }
}
