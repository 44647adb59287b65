using Newtonsoft.Json;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class ApplicationSettings
    {
        [JsonProperty("parameters")]
        public Parameter[] Parameters { get; set; }
    }
}
