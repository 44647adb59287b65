// Stand-in for the portal's servers: the mobile API, the sign-in service (GGAuthAPI), the STS federation metadata,
// the web pages (web login, two-factor, registration, My Space...) and the download handlers quareTo calls.
// Data comes from data.json; "{server}" in it becomes the request's scheme://host:port.
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.IdentityModel.Tokens;
using PelviLix.Encryption;

namespace Server
{
    public static class ServerHost
    {
        public const string Issuer = "https://portal.example/FPSTS";
        public const string Audience = "https://mobile.portal.example/";
        const string Auth = "/GGAuthAPI/api/Authenticate";
        static readonly string[] Api = { "ApplicationSettings", "ServiceCategories", "Services", "Institutions", "News", "Newsletters" };
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        /// <summary>The signing certificate of the last server started (tests sign their own tokens with it).</summary>
        public static X509Certificate2 SigningCertificate { get; private set; }
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        public static void Main(string[] args)
        {
            int u = Array.IndexOf(args, "--urls"), d = Array.IndexOf(args, "--data");
            string url = u >= 0 && u + 1 < args.Length ? args[u + 1] : "http://127.0.0.1:5080";
            var app = Start(url, d >= 0 && d + 1 < args.Length ? args[d + 1] : null);
            Console.WriteLine("Portal stand-in listening on " + url);
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts the server on a loopback url with a fresh user list, RSA key, certificate and sessions.
        /// </summary>
        public static WebApplication Start(string url, string dataFile = null)
        {
            var data = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            var pages = new Dictionary<string, JsonNode>(data["Pages"].AsObject(), StringComparer.OrdinalIgnoreCase);
            var users = data["Users"].Deserialize<List<User>>();
            var sessions = new ConcurrentDictionary<string, User>();
            var rsa = new GgEncryption();
            var cert = new CertificateRequest("CN=portal.example FPSTS Signing", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            SigningCertificate = cert;

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            string Base(HttpContext c) => c.Request.Scheme + "://" + c.Request.Host;
            IResult Json(JsonNode node, HttpContext c) =>
                Results.Content(node.ToJsonString(JsonOut).Replace("{server}", Base(c)), "application/json; charset=utf-8");
            IResult Page(HttpContext c, string path, string note = "")
            {
                if (!pages.TryGetValue(path, out var page))
                {
                    return Results.NotFound();
                }
                string title = (string)page["title"];
                string html = $"<!DOCTYPE html>\n<html lang=\"sq\"><head><meta charset=\"utf-8\"><title>{title}</title></head>\n"
                    + $"<body><h1>{title}</h1>{note}{(string)page["body"]}</body></html>\n";
                return Results.Content(html.Replace("{server}", Base(c)), "text/html; charset=utf-8");
            }
            IResult Download(HttpContext c)
            {
                var file = data["Files"][c.Request.Query["id"].ToString()];
                return file == null ? Results.NotFound() : Results.File(Encoding.UTF8.GetBytes($"%PDF-1.4\n% {(string)file["Text"]}\n%%EOF\n"),
                    (string)file["ContentType"], (string)file["FileName"]);
            }
            User Find(string name) => users.FirstOrDefault(x => string.Equals(x.Username, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            User Session(string samlToken) => sessions.TryGetValue(samlToken ?? "", out var user) ? user : null;
            string Decrypt(string value, string key, string iv)
            {
                using var aes = Aes.Create();
                aes.Key = rsa.RsaDecrypt(Convert.FromBase64String(key));
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(value), rsa.RsaDecrypt(Convert.FromBase64String(iv))));
            }
            string Jwt(User user) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(Issuer, Audience,
                Claims(user).Select(p => new Claim(p.Key, p.Value)), DateTime.UtcNow, DateTime.UtcNow.AddHours(1), new X509SigningCredentials(cert)));
            string Question(int id) => (string)data["SecurityQuestions"]["1"].AsArray().FirstOrDefault(q => (int)q["Id"] == id)?["Question"];

            // Mobile API
            app.MapGet("/MobileAPI/api/{name}", (string name, HttpContext c) =>
            {
                string key = Api.FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase));
                return key == null ? Results.NotFound() : Json(data[key], c);
            });
            app.MapGet("/MobileAPI/api/Newsletters/{id:int}/Content", (int id, HttpContext c) =>
                Json(new JsonArray(data["NewsletterContent"].AsArray().Where(r => (int)r["newsletter_id"] == id).Select(r => r.DeepClone()).ToArray()), c));

            // Sign-in service
            app.MapGet(Auth + "/GetPublicKey", () => Reply("000", null, ("PublicKey", rsa.GetRsaParameters())));
            app.MapPost(Auth + "/Authenticate", (Body b) =>
            {
                string password;
                try
                {
                    password = Decrypt(b.Password, b.EncryptedAesKey, b.EncryptedAesInitVector);
                }
                catch (Exception)
                {
                    return Reply("701", "Fjalëkalimi nuk mund të deshifrohet.");
                }
                var user = Find(b.Username);
                if (user == null || user.Password != password)
                {
                    return Reply("700", "Përdoruesi ose fjalëkalimi është i gabuar.");
                }
                string saml = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                sessions[saml] = user;
                return Reply("000", null, ("AccessToken", Jwt(user)), ("SamlToken", saml));
            });
            app.MapPost(Auth + "/ResetPassword", (Body b) =>
            {
                var user = Find(b.UserIdentifier);
                if (user == null)
                {
                    return Reply("710", "Përdoruesi nuk ekziston.");
                }
                string answer = b.SecurityQuestionAnswer;
                try
                {
                    answer = b.EncryptedAesKey == null ? answer : Decrypt(answer, b.EncryptedAesKey, b.EncryptedAesInitVector);
                }
                catch (Exception)
                {
                    return Reply("701", "Përgjigja nuk mund të deshifrohet.");
                }
                return string.Equals(answer?.Trim(), user.SecurityAnswer, StringComparison.OrdinalIgnoreCase)
                    ? Reply("000", "Udhëzimet për fjalëkalimin e ri u dërguan në " + user.Email)
                    : Reply("711", "Përgjigja e pyetjes së sigurisë është e gabuar.");
            });
            app.MapPost(Auth + "/VerifySecurityQuestion", (Body b) =>
            {
                var user = Find(b.Username);
                return user == null ? Reply("720", "Përdoruesi nuk ekziston.")
                    : Reply("000", null, ("SecurityQuestionId", user.SecurityQuestionId), ("SecurityQuestion", Question(user.SecurityQuestionId)));
            });
            app.MapGet(Auth + "/GetSecurityQuestions", (HttpContext c) =>
                Reply("000", null, ("SecurityQuestions", (data["SecurityQuestions"][c.Request.Query["langId"].ToString()] ?? data["SecurityQuestions"]["1"]).DeepClone())));
            app.MapPost(Auth + "/ChangeSecurityQuestion", (Body b) =>
            {
                var user = Session(b.SamlTokenForUserClaims);
                if (user == null)
                {
                    return Reply("740", "Sesioni nuk është i vlefshëm.");
                }
                if (Question(b.SecurityQuestionId) == null)
                {
                    return Reply("741", "Pyetja e sigurisë nuk ekziston.");
                }
                if (string.IsNullOrWhiteSpace(b.SecurityQuestionResponse))
                {
                    return Reply("742", "Përgjigja nuk mund të jetë bosh.");
                }
                lock (user)
                {
                    user.SecurityQuestionId = b.SecurityQuestionId;
                    user.SecurityAnswer = b.SecurityQuestionResponse.Trim();
                }
                return Reply("000");
            });
            app.MapPost(Auth + "/GetUserClaims", (Body b) =>
            {
                var user = Session(b.SamlToken);
                return user == null ? Reply("750", "Sesioni nuk është i vlefshëm.") : Reply("000", null, ("Claims", Claims(user)));
            });
            app.MapPost(Auth + "/ChangeUserClaims", (Body b) =>
            {
                var user = Session(b.SamlToken);
                if (user == null)
                {
                    return Reply("760", "Sesioni nuk është i vlefshëm.");
                }
                if (!string.IsNullOrWhiteSpace(b.Email) && !b.Email.Contains('@'))
                {
                    return Reply("761", "Adresa e e-mailit nuk është e vlefshme.");
                }
                lock (user)
                {
                    user.Email = string.IsNullOrWhiteSpace(b.Email) ? user.Email : b.Email.Trim();
                    user.Mobile = string.IsNullOrWhiteSpace(b.Mobile) ? user.Mobile : b.Mobile.Trim();
                }
                return Reply("000");
            });
            app.MapPost(Auth + "/ChangePassword", (Body b) =>
            {
                var user = Session(b.SamlToken);
                if (user == null)
                {
                    return Reply("770", "Sesioni nuk është i vlefshëm.");
                }
                string oldPassword, newPassword;
                try
                {
                    oldPassword = Decrypt(b.OldPassword, b.EncryptedAesKey, b.EncryptedAesInitVector);
                    newPassword = Decrypt(b.NewPassword, b.EncryptedAesKey, b.EncryptedAesInitVector);
                }
                catch (Exception)
                {
                    return Reply("701", "Fjalëkalimi nuk mund të deshifrohet.");
                }
                lock (user)
                {
                    if (user.Password != oldPassword)
                    {
                        return Reply("771", "Fjalëkalimi aktual është i gabuar.");
                    }
                    if (newPassword.Length < 8)
                    {
                        return Reply("772", "Fjalëkalimi i ri duhet të ketë të paktën 8 karaktere.");
                    }
                    user.Password = newPassword;
                }
                return Reply("000");
            });

            // Signing certificate, as the STS publishes it
            app.MapGet("/FPSTS/FederationMetadata/2007-06/FederationMetadata.xml", () => Results.Content(
                $"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<EntityDescriptor xmlns=\"urn:oasis:names:tc:SAML:2.0:metadata\" entityID=\"{Issuer}\">"
                + "<IDPSSODescriptor protocolSupportEnumeration=\"urn:oasis:names:tc:SAML:2.0:protocol\"><KeyDescriptor use=\"signing\">"
                + "<KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><X509Data><X509Certificate>"
                + Convert.ToBase64String(cert.Export(X509ContentType.Cert))
                + "</X509Certificate></X509Data></KeyInfo></KeyDescriptor></IDPSSODescriptor></EntityDescriptor>\n", "text/xml; charset=utf-8"));

            // Web login: a GET form; right credentials redirect to the success address with an access token
            app.MapGet("/WebLogin/Login.aspx", (HttpContext c) =>
            {
                string name = c.Request.Query["username"], password = c.Request.Query["password"];
                if (name == null && password == null)
                {
                    return Page(c, "/WebLogin/Login.aspx");
                }
                var user = Find(name);
                return user != null && user.Password == password
                    ? Results.Redirect(Base(c) + "/WebLogin/LoginSuccess.aspx?access_token=" + Jwt(user))
                    : Page(c, "/WebLogin/Login.aspx", "<p class=\"error\">Përdoruesi ose fjalëkalimi është i gabuar.</p>");
            });

            // Downloads, images and plain pages
            app.MapGet("/WebMobile/Handlers/DownloadService.ashx", Download);
            app.MapGet("/FormsHub/DownloadForm.aspx", Download);
            app.MapGet("/Images/{**name}", () => Results.File(Png, "image/png"));
            app.MapGet("/{**path}", (string path, HttpContext c) => Page(c, "/" + path));

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static IResult Reply(string code, string description = null, params (string Name, object Value)[] fields)
        {
            var reply = new Dictionary<string, object> { ["Success"] = code == "000", ["ErrorCode"] = code, ["ErrorDescription"] = description };
            foreach (var (name, value) in fields)
            {
                reply[name] = value;
            }
            return Results.Json(reply);
        }

        static Dictionary<string, string> Claims(User u) => new Dictionary<string, string>
        {
            ["nid"] = u.Username, ["given_name"] = u.GivenName, ["family_name"] = u.FamilyName, ["name"] = u.Name,
            ["email"] = u.Email, ["mobile"] = u.Mobile, ["profile_type"] = u.ProfileType, ["profile_id"] = u.ProfileId
        }.Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value);

        class User
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public string ProfileType { get; set; }
            public string ProfileId { get; set; }
            public string GivenName { get; set; }
            public string FamilyName { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public string Mobile { get; set; }
            public int SecurityQuestionId { get; set; }
            public string SecurityAnswer { get; set; }
        }

        /// <summary>
        /// Every field any sign-in request carries (GGAuthClient's request DTOs).
        /// </summary>
        class Body
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public string UserIdentifier { get; set; }
            public string SecurityQuestionAnswer { get; set; }
            public string OldPassword { get; set; }
            public string NewPassword { get; set; }
            public string SamlToken { get; set; }
            public string SamlTokenForUserClaims { get; set; }
            public int SecurityQuestionId { get; set; }
            public string SecurityQuestionResponse { get; set; }
            public string Email { get; set; }
            public string Mobile { get; set; }
            public string EncryptedAesKey { get; set; }
            public string EncryptedAesInitVector { get; set; }
        }
    }
}
