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
        public void PortalAndCustomSchemeLinksAreTakenAndAnyOtherLinkIsLeftToTheCaller()
        {
            TestPhone.StartServer();
            var device = TestPhone.Start();
            device.Tap("Vazhdo i pa-identifikuar");
            bool Handle(string url) => device.Run(() => SpecialUrlHandler.HandleWebMobileLink(url));

            Assert.False(Handle(Server + "/Info/Udhezime.aspx"));
            Assert.True(Handle(Server + "/WebMobile/Services/TermsOfUse.aspx"));
            Assert.True(Handle(Server + "/FormsHub/DownloadForm.aspx?id=2"));
            Assert.True(Handle("al.solvavik.quareto://external?url=https%3A%2F%2Fportal.example%2Fligji"));
            Assert.True(Handle("al.solvavik.quareto://service?code=SRV002"));
            device.WaitIdle();

            Assert.Equal(new[] { Server + "/WebMobile/Services/TermsOfUse.aspx", "https://portal.example/ligji" }, device.Browser);
            Assert.Equal("dokument.pdf", Path.GetFileName(device.Downloads.Single()));
            Assert.Equal(Server + "/WebMobile/Services/UseService.aspx?service_code=SRV002", device.WebAddress);
        }
    }
}
