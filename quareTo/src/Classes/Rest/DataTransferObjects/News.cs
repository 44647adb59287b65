using Newtonsoft.Json;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class News
    {
        [JsonProperty("news_id")]
        public int NewsId { get; set; }
        [JsonProperty("news_title")]
        public string NewsTitle { get; set; }
        [JsonProperty("news_description")]
        public string NewsDescription { get; set; }
        [JsonProperty("image_url")]
        public string ImageUrl { get; set; }
        [JsonProperty("content_data")]
        public string ContentData { get; set; }
        [JsonProperty("order_seq", NullValueHandling = NullValueHandling.Include)]
        public int? OrderSeq { get; set; }
    }
}
