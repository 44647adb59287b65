using Newtonsoft.Json;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class Service
    {

        /// <summary>
        /// Never returned by the API. Used for faster search.
        /// </summary>
        internal string _searchIndex;

        [JsonProperty("service_code")]
        public string ServiceCode { get; set; }
        [JsonProperty("service_category_id", NullValueHandling = NullValueHandling.Include)]
        public int? ServiceCategoryId { get; set; }
        [JsonProperty("institution_id", NullValueHandling = NullValueHandling.Include)]
        public int? InstitutionId { get; set; }
        [JsonProperty("institution_name")]
        public string InstitutionName { get; set; }
        [JsonProperty("service_name")]
        public string ServiceName { get; set; }
        [JsonProperty("service_path")]
        public string ServicePath { get; set; }
        [JsonProperty("keyword")]
        public string Keyword { get; set; }
        [JsonProperty("service_type")]
        public string ServiceType { get; set; }
        [JsonProperty("e_service_yn")]
        public string EServiceYn { get; set; }
        [JsonProperty("payment_yn")]
        public string PaymentYn { get; set; }
        [JsonProperty("complexity_level")]
        public string ComplexityLevel { get; set; }
        [JsonProperty("order_seq")]
        public int? OrderSeq { get; set; }
        [JsonProperty("service_usage_score", NullValueHandling = NullValueHandling.Include)]
        public int? ServiceUsageScore { get; set; }
        [JsonProperty("department_id", NullValueHandling = NullValueHandling.Include)]
        public int? DepartmentId { get; set; }

        public bool IsEService { get { return "Y".Equals(EServiceYn); } }
        public bool IsPaymentRequired { get { return "Y".Equals(PaymentYn); } }

        public string ServiceIcon
        {
            get
            {
                const string defaultIcon = "sherbimnormal";
                const string eServiceIcon = "sherbimelektronik";

                return IsEService ? eServiceIcon : defaultIcon;
            }
        }


    }
}
