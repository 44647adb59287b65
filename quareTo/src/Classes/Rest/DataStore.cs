using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using quareTo.Classes.Rest.DataTransferObjects;

namespace quareTo.Classes.Rest
{
    /// <summary>
    /// Reads the portal's mobile API (JSON over GET).
    /// </summary>
    public class DataStore
    {
        public static readonly string BASE_URL = (Environment.GetEnvironmentVariable("QUARETO_SERVER") ?? "https://mobile.portal.example") + "/MobileAPI/api";

        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public static async Task<T> GetAsync<T>(string path)
        {
            var json = await Client.GetStringAsync(BASE_URL + path).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(json);
        }

        public Task<ServiceCategories> GetCategoriesAsync()
        {
            return GetAsync<ServiceCategories>("/ServiceCategories");
        }

        public Task<ServicesCatalogue> GetServicesAsync()
        {
            return GetAsync<ServicesCatalogue>("/Services");
        }
    }
}
