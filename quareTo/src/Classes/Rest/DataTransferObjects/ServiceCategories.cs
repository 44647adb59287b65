using Newtonsoft.Json;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class ServiceCategories
    {
        [JsonProperty("categories")]
        public Category[] Categories { get; set; }
    }
}
