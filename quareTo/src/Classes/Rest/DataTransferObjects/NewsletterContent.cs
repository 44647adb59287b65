using Newtonsoft.Json;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class NewsletterContent
    {
        [JsonProperty("content_id")]
        public int ContentId { get; set; }
        [JsonProperty("newsletter_id")]
        public int NewsLetterId { get; set; }
        [JsonProperty("heading")]
        public string Heading { get; set; }
        [JsonProperty("image_url")]
        public string ImageUrl { get; set; }
        [JsonProperty("content_description")]
        public string ContentDescription { get; set; }
    }
}
