/*
 * Downloads a federation metadata XML document from a live or a test host and turns the first
 * X509Certificate element in it into an X509Certificate2. LiveAsync and TestAsync differ only in
 * the URL they pass to GetAsync. GetAsync fetches the document again on every call and caches
 * nothing.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml;

namespace quareTo.Authentication
{
    public static class GGCertificate
    {
        /// <summary>
        /// Read once when the class is first used. When set, it replaces the host in both URLs, so
        /// LiveAsync and TestAsync then fetch the same document.
        /// </summary>
        private static readonly string SERVER = Environment.GetEnvironmentVariable("QUARETO_SERVER");
        private static readonly string CERT_LIVE_URL = (SERVER ?? "https://e-albania.gov.al") + "/FPSTS/FederationMetadata/2007-06/FederationMetadata.xml";
        private static readonly string CERT_TEST_URL = (SERVER ?? "https://test.e-albania.gov.al") + "/FPSTS/FederationMetadata/2007-06/FederationMetadata.xml";

        public static async Task<X509Certificate2> LiveAsync()
        {
            return await GetAsync(CERT_LIVE_URL);
        }

        public static async Task<X509Certificate2> TestAsync()
        {
            return await GetAsync(CERT_TEST_URL);
        }

        private static async Task<X509Certificate2> GetAsync(string url)
        {
            using (var webClient = new WebClient())
            {
                webClient.Headers.Add(HttpRequestHeader.ContentType, "text/xml");
                var content = await webClient.DownloadStringTaskAsync(new Uri(url));

                return await Task.Run(() =>
                {
                    var xDoc = new XmlDocument();
                    // With no resolver, external references in the document are not fetched while
                    // it loads.
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(content);
                    var nodes = xDoc.GetElementsByTagName("X509Certificate");
                    // Only the first match in document order is used. If there is none, the
                    // indexer yields null and reading InnerText throws.
                    var encodedCert = nodes[0].InnerText;
                    var cert = Convert.FromBase64String(encodedCert);
                    return new X509Certificate2(cert);
                });
            }
        }
    }
}
