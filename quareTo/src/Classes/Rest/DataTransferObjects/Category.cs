using Newtonsoft.Json;
using Xamarin.Forms;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class Category
    {
        [JsonProperty("service_category_id")]
        public int ServiceCategoryId { get; set; }
        [JsonProperty("category_name")]
        public string CategoryName { get; set; }
        [JsonProperty("category_logo_path")]
        public string CategoryLogoPath { get; set; }
        [JsonProperty("order_seq")]
        public int? OrderSeq { get; set; }

        public Color LabelColor { get; set; } = DefaultLabelColor;
        private static readonly Color DefaultLabelColor = (Color)Application.Current.Resources["ListItemTextColor"];
    }

    public class MostUsedServicesCategory : Category
    {
        public MostUsedServicesCategory() : base()
        {
            ServiceCategoryId = -1;
            CategoryName = "MË TË PËRDORURAT";
            CategoryLogoPath = "meteperdorura";
            OrderSeq = -1;
            LabelColor = (Color)Application.Current.Resources["Primary"];
        }
    }
}
