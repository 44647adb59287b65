using Newtonsoft.Json;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class Newsletter
    {
        [JsonProperty("newsletter_id")]
        public int NewsLetterId { get; set; }
        [JsonProperty("newsletter_name")]
        public string NewsLetterName { get; set; }
        [JsonProperty("order_seq", NullValueHandling = NullValueHandling.Include)]
        public int? OrderSeq { get; set; }
    }
}
