using Newtonsoft.Json;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class Parameter
    {
        [JsonProperty("parameter_name")]
        public string ParameterName { get; set; }
        [JsonProperty("parameter_value")]
        public string ParameterValue { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("attr1")]
        public string attr1 { get; set; }
        [JsonProperty("attr2")]
        public string attr2 { get; set; }
        [JsonProperty("attr3")]
        public string attr3 { get; set; }
        [JsonProperty("attr4")]
        public string attr4 { get; set; }
        [JsonProperty("attr5")]
        public string attr5 { get; set; }
    }
}
