using quareTo.Classes.Rest.GGAuthAPI;
using quareTo.Classes.Rest.GGAuthApi;
using quareTo.Classes.Util;
using PelviLix.Exception;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace quareTo.Classes.Rest.GGAuthAPI
{
    public static class GGAuthClient
    {
        public static readonly string BASE_URL = (Environment.GetEnvironmentVariable("QUARETO_SERVER") ?? "https://portal.example") + "/GGAuthAPI/api/Authenticate";

        private static readonly int HTTP_CLIENT_BUFFER_SIZE = 1024 * 1024 * 2; // 2 MBs
        private static readonly TimeSpan HTTP_CLIENT_TIMEOUT = TimeSpan.FromSeconds(60);

        private static T ThrowIfUnsuccessful<T>(T response) where T : GGAuthGenericResponse
        {
            if (response is null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            if (!response.Success || !"000".Equals(response.ErrorCode))
            {
                throw new GgException(response.ErrorCode, response.ErrorDescription);
            }

            return response;
        }

        public static async Task<AuthenticationResponse> Authenticate(string username, string encryptedPassword, string encryptedAesKey, string encryptedAesInitVector)
        {
            string url = BASE_URL + "/Authenticate";

            AuthenticationRequest req = new AuthenticationRequest
            {
                Username = username,
                Password = encryptedPassword,
                EncryptedAesKey = encryptedAesKey,
                EncryptedAesInitVector = encryptedAesInitVector,
                IsOTPVerification = Constants.TWO_FACTOR_AUTH_ENABLED
            };

            var result = await Post<AuthenticationRequest, AuthenticationResponse>(url, req);
            return ThrowIfUnsuccessful(result);
        }

        public static async Task<GetPublicKeyResponse> GetPublicKey()
        {
            string url = BASE_URL + "/GetPublicKey";

            var result = await Get<GetPublicKeyResponse>(url);
            return ThrowIfUnsuccessful(result);
        }

        public static async Task<ResetPasswordResponse> ResetPassword(string username, string securityQuestionAnswer, string encryptedAesKey, string encryptedAesInitVector)
        {
            string url = BASE_URL + "/ResetPassword";

            var req = new ResetPasswordRequest
            {
                UserIdentifier = username,
                SecurityQuestionAnswer = securityQuestionAnswer,
                EncryptedAesKey = encryptedAesKey,
                EncryptedAesInitVector = encryptedAesInitVector
            };

            var result = await Post<ResetPasswordRequest, ResetPasswordResponse>(url, req);
            return ThrowIfUnsuccessful(result);
        }

        public static async Task<ChangeSecurityQuestionResponse> ChangeSecurityQuestion(string samlToken, int securityQuestionId, string securityQuestionResponse)
        {
            string url = BASE_URL + "/ChangeSecurityQuestion";

            var req = new ChangeSecurityQuestionRequest()
            {
                SamlTokenForUserClaims = samlToken,
                SecurityQuestionId = securityQuestionId,
                SecurityQuestionResponse = securityQuestionResponse
            };

            var result = await Post<ChangeSecurityQuestionRequest, ChangeSecurityQuestionResponse>(url, req);
            return ThrowIfUnsuccessful(result);
        }

        public static async Task<GetSecurityQuestionResponses> GetSecurityQuestions(int langId)
        {
            string url = $"{BASE_URL}/GetSecurityQuestions?langId={langId}";

            var result = await Get<GetSecurityQuestionResponses>(url);
            return ThrowIfUnsuccessful(result);
        }

        public static async Task<VerifySecurityQuestionResponse> VerifySecurityQuestion(string username)
        {
            string url = BASE_URL + "/VerifySecurityQuestion";

            var req = new VerifySecurityQuestionRequest { Username = username };
            var result = await Post<VerifySecurityQuestionRequest, VerifySecurityQuestionResponse>(url, req);
            return ThrowIfUnsuccessful(result);
        }

        public static async Task<GetUserClaimsResponse> GetUserClaims(string samlToken)
        {
            string url = BASE_URL + "/GetUserClaims";

            var req = new GetUserClaimsRequest { SamlToken = samlToken };
            var result = await Post<GetUserClaimsRequest, GetUserClaimsResponse>(url, req);
            return ThrowIfUnsuccessful(result);
        }

        public static async Task<ChangeUserClaimsResponse> ChangeUserClaims(string samlToken, string email, string mobile)
        {
            string url = BASE_URL + "/ChangeUserClaims";

            var req = new ChangeUserClaimsRequest
            {
                SamlToken = samlToken,
                Email = email,
                Mobile = mobile
            };

            var result = await Post<ChangeUserClaimsRequest, ChangeUserClaimsResponse>(url, req);
            return ThrowIfUnsuccessful(result);
        }

        public static async Task<ChangePasswordResponse> ChangePassword(string oldPassword, string newPassword, string samlToken, string encryptedAesKey, string encryptedAesInitVector)
        {
            string url = BASE_URL + "/ChangePassword";

            var req = new ChangePasswordRequest
            {
                OldPassword = oldPassword,
                NewPassword = newPassword,
                SamlToken = samlToken,
                EncryptedAesKey = encryptedAesKey,
                EncryptedAesInitVector = encryptedAesInitVector
            };

            var result = await Post<ChangePasswordRequest, ChangePasswordResponse>(url, req);
            return ThrowIfUnsuccessful(result);
        }

        private static HttpClient DefaultHttpClient
        {
            get
            {
                HttpClient httpClient = new HttpClient(new HttpClientHandler()
                {
                    ServerCertificateCustomValidationCallback = (message, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None,
                    CheckCertificateRevocationList = false,
                    AllowAutoRedirect = true
                });
                httpClient.Timeout = HTTP_CLIENT_TIMEOUT;
                httpClient.MaxResponseContentBufferSize = HTTP_CLIENT_BUFFER_SIZE;
                return httpClient;
            }
        }

        private static async Task<TResult> Get<TResult>(string url)
        {
            using (var client = DefaultHttpClient)
            {
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    using (response.EnsureSuccessStatusCode())
                    {
                        using (var responseContent = response.Content)
                        {
                            using (var responseStream = await responseContent.ReadAsStreamAsync().ConfigureAwait(false))
                            {
                                using (var streamReader = new StreamReader(responseStream))
                                {
                                    using (var jsonReader = new JsonTextReader(streamReader))
                                    {
                                        var serializer = new JsonSerializer();
                                        return serializer.Deserialize<TResult>(jsonReader);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private static async Task<TResult> Post<TSend, TResult>(string url, TSend payload)
        {
            JsonSerializer serializer = new JsonSerializer();
            string jsonPayload;
            using (var sw = new StringWriter())
            using (var jw = new JsonTextWriter(sw))
            {
                serializer.Serialize(jw, payload);
                jsonPayload = sw.ToString();
            }

            using (var client = DefaultHttpClient)
            {
                using (var requestStringContent = new StringContent(jsonPayload, Encoding.UTF8, "application/json"))
                {
                    using (var response = await client.PostAsync(url, requestStringContent).ConfigureAwait(false))
                    {
                        using (response.EnsureSuccessStatusCode())
                        {
                            using (var responseContent = response.Content)
                            {
                                using (var responseStream = await responseContent.ReadAsStreamAsync().ConfigureAwait(false))
                                {
                                    using (var streamReader = new StreamReader(responseStream))
                                    {
                                        using (var jsonReader = new JsonTextReader(streamReader))
                                        {
                                            return serializer.Deserialize<TResult>(jsonReader);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
