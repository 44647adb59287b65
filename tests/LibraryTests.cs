using System.Text;
using PelviLix.Encryption;
using PelviLix.Exception;
using Xunit;

namespace quareTo.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void PublicParametersEncryptAndPrivateOnesDecrypt()
        {
            var keys = new GgEncryption();
            var sender = new GgEncryption(keys.GetRsaParameters());
            var cipher = sender.RsaEncrypt(Encoding.UTF8.GetBytes("fjalëkalim"));
            Assert.Equal("fjalëkalim", Encoding.UTF8.GetString(keys.RsaDecrypt(cipher)));
            Assert.Throws<RsaException>(() => sender.RsaDecrypt(cipher));
        }

        [Fact]
        public void EncryptionFailuresCarryTheirCodes()
        {
            Assert.Equal("902", Assert.Throws<RsaException>(() => new GgEncryption("<nope/>")).ErrorCode);
            var keys = new GgEncryption();
            Assert.Equal("903", Assert.Throws<RsaException>(() => keys.RsaEncrypt(new byte[1000])).ErrorCode);
            var cipher = keys.RsaEncrypt(new byte[] { 1, 2, 3 });
            Assert.Equal("904", Assert.Throws<RsaException>(() => new GgEncryption().RsaDecrypt(cipher)).ErrorCode);
        }

        [Fact]
        public void GgExceptionDefaultsAndDerivedCodes()
        {
            var plain = new GgException();
            Assert.Equal(("999", "Internal Error"), (plain.ErrorCode, plain.Message));
            GgException derived = new AuthenticateException("700", "Kredenciale të gabuara");
            Assert.Equal(("700", "Kredenciale të gabuara"), (derived.ErrorCode, derived.Message));
            Assert.Equal("Internal Error", new ResetPasswordException("701").Message);
        }
    }
}
