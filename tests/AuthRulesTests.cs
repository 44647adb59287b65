using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using PelviLix.Encryption;
using PelviLix.Exception;
using quareTo.Authentication;
using quareTo.Classes.Rest.GGAuthApi;
using quareTo.Classes.Rest.GGAuthAPI;
using Xunit;

namespace quareTo.Tests
{
    public class AuthRulesTests
    {
        public static X509Certificate2 OtherCertificate() =>
            new CertificateRequest("CN=other", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));

        /// <summary>An access token as the sign-in service writes them, signed with cert.</summary>
        public static string Jwt(X509Certificate2 cert, string issuer = null, string audience = null, DateTime? expires = null, params (string Type, string Value)[] claims) =>
            new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(issuer ?? AuthenticationService.Issuer, audience ?? AuthenticationService.AudienceUri,
                claims.Select(c => new Claim(c.Type, c.Value)), DateTime.UtcNow.AddHours(-2), expires ?? DateTime.UtcNow.AddHours(1), new X509SigningCredentials(cert)));

        /// <summary>Texts encrypted as the app sends them: one AES key and IV, both RSA-encrypted with the service's key.</summary>
        static (string[] Values, string Key, string Iv) Encrypt(string publicKey, params string[] texts)
        {
            var rsa = new GgEncryption(publicKey);
            using var aes = Aes.Create();
            aes.KeySize = 256;
            return (texts.Select(t => Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(t), aes.IV))).ToArray(),
                Convert.ToBase64String(rsa.RsaEncrypt(aes.Key)), Convert.ToBase64String(rsa.RsaEncrypt(aes.IV)));
        }

        static async Task<AuthenticationResponse> SignIn(string user, string password)
        {
            var e = Encrypt((await GGAuthClient.GetPublicKey()).PublicKey, password);
            return await GGAuthClient.Authenticate(user, e.Values[0], e.Key, e.Iv);
        }

        static async Task<TokenValidator> Validate(string jwt, TokenType type = TokenType.RestAuthJwtAccessToken)
        {
            var validator = new TokenValidator(new Token(jwt, type));
            await validator.ValidateAsync();
            return validator;
        }

        [Fact]
        public async Task TokenValidatorTakesTheServersTokensOnlyWhileValidFromItsIssuer()
        {
            TestPhone.StartServer();
            var server = Server.ServerHost.SigningCertificate;
            var valid = await Validate((await SignIn("J12345678A", "Qytetar123!")).AccessToken);
            Assert.True(valid.IsValid);
            Assert.Equal("J12345678A", valid.Claims["nid"]);
            Assert.InRange(valid.Expires.Value, 3500, 3600);

            await Assert.ThrowsAnyAsync<SecurityTokenInvalidSignatureException>(() => Validate(Jwt(OtherCertificate())));
            await Assert.ThrowsAsync<SecurityTokenExpiredException>(() => Validate(Jwt(server, expires: DateTime.UtcNow.AddHours(-1))));
            Assert.False((await Validate(Jwt(server, expires: DateTime.UtcNow.AddMinutes(-1)))).IsValid);
            await Assert.ThrowsAsync<SecurityTokenInvalidIssuerException>(() => Validate(Jwt(server, "https://other.example/FPSTS")));
            await Assert.ThrowsAsync<SecurityTokenInvalidAudienceException>(() => Validate(Jwt(server, audience: "https://other.example/")));
            await Assert.ThrowsAsync<SecurityTokenInvalidAudienceException>(() => Validate(Jwt(server, audience: "https://other.example/"), TokenType.WebAuthJwtAccessToken));
        }

        [Fact]
        public async Task AuthenticationServiceMapsTheClaimsOfCitizensAndBusinesses()
        {
            TestPhone.StartServer();
            TestPhone.Start();
            var auth = new AuthenticationService();
            Assert.True(await auth.AuthenticateByUsernamePasswordAsync("K12345678B", "Biznes123!"));
            Assert.True(auth.IsAuthenticated && auth.IsOrganisation && !auth.IsIndividual && auth.ProfileApproved);
            Assert.Equal(("K12345678B", "Shqiponja Ndërtim shpk", "SN", "200417", "info.shqiponja@portal.example", "+355682345678"),
                (auth.Id, auth.UserName, auth.UserNameInitials, auth.ProfileId, auth.Email, auth.Mobile));

            auth.Logout();
            var citizen = Jwt(Server.ServerHost.SigningCertificate, claims: new[] { ("nid", "J1"), ("given_name", "ana"), ("family_name", "kola"), ("name", "Ana Maria Kola"), ("profile_type", "Individual") });
            Assert.True(await auth.AuthenticateByTokenAsync(new Token(citizen, TokenType.WebAuthJwtAccessToken), null));
            Assert.True(auth.IsIndividual && !auth.ProfileApproved);
            Assert.Equal("AK", auth.UserNameInitials);

            Assert.False(await auth.AuthenticateByTokenAsync(new Token(Jwt(OtherCertificate()), TokenType.WebAuthJwtAccessToken), null));
        }

        [Fact]
        public async Task SignInServiceCallsOfASession()
        {
            TestPhone.StartServer();
            var session = await SignIn("J12345678A", "Qytetar123!");
            Assert.Equal("arben.hoxha@portal.example", (await GGAuthClient.GetUserClaims(session.SamlToken)).Claims["email"]);
            await GGAuthClient.ChangeUserClaims(session.SamlToken, "arben@portal.example", "+355690000000");
            Assert.Equal("arben@portal.example", (await GGAuthClient.GetUserClaims(session.SamlToken)).Claims["email"]);
            await GGAuthClient.ChangeSecurityQuestion(session.SamlToken, 3, "Byrek");
            Assert.Equal(3, (await GGAuthClient.VerifySecurityQuestion("J12345678A")).SecurityQuestionId);

            var e = Encrypt((await GGAuthClient.GetPublicKey()).PublicKey, "Qytetar123!", "IRi12345!");
            await GGAuthClient.ChangePassword(e.Values[0], e.Values[1], session.SamlToken, e.Key, e.Iv);
            Assert.NotNull((await SignIn("J12345678A", "IRi12345!")).AccessToken);

            Assert.Equal("700", (await Assert.ThrowsAsync<GgException>(() => SignIn("J12345678A", "Qytetar123!"))).ErrorCode);
            Assert.Equal("750", (await Assert.ThrowsAsync<GgException>(() => GGAuthClient.GetUserClaims("unknown"))).ErrorCode);
            Assert.Equal("771", (await Assert.ThrowsAsync<GgException>(() => GGAuthClient.ChangePassword(e.Values[0], e.Values[1], session.SamlToken, e.Key, e.Iv))).ErrorCode);
        }

        [Fact]
        public async Task SignInServiceCallsOfAPasswordReset()
        {
            TestPhone.StartServer();
            Assert.Equal("In which city were you born?", (await GGAuthClient.GetSecurityQuestions(2)).SecurityQuestions[0].Question);
            var question = await GGAuthClient.VerifySecurityQuestion("K12345678B");
            Assert.Equal((2, "Si quhej mësuesja juaj e parë?"), (question.SecurityQuestionId, question.SecurityQuestion));

            var e = Encrypt((await GGAuthClient.GetPublicKey()).PublicKey, "Besa", "Tjetër");
            Assert.True((await GGAuthClient.ResetPassword("K12345678B", e.Values[0], e.Key, e.Iv)).Success);
            Assert.Equal("711", (await Assert.ThrowsAsync<GgException>(() => GGAuthClient.ResetPassword("K12345678B", e.Values[1], e.Key, e.Iv))).ErrorCode);
            Assert.Equal("720", (await Assert.ThrowsAsync<GgException>(() => GGAuthClient.VerifySecurityQuestion("X0"))).ErrorCode);
        }
    }
}
