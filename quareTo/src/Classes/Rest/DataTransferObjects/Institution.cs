using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class Institution
    {
        [JsonProperty("institution_id")]
        public int InstitutionId { get; set; }
        [JsonProperty("institution_name")]
        public string InstitutionName { get; set; }
        [JsonProperty("short_name")]
        public string ShortName { get; set; }
        [JsonProperty("institution_info")]
        public string InstitutionInfo { get; set; }
        [JsonProperty("website_url")]
        public string WebsiteUrl { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("address")]
        public string Address { get; set; }
        [JsonProperty("tel")]
        public string Tel { get; set; }
        [JsonProperty("city_name")]
        public string CityName { get; set; }
        [JsonProperty("institution_description")]
        public string InstitutionDescription { get; set; }
        [JsonProperty("institution_category_id", NullValueHandling = NullValueHandling.Include)]
        public int? InstitutionCategoryId { get; set; }
        [JsonProperty("location_latitude")]
        public string LocationLatitude { get; set; }
        [JsonProperty("location_longitude")]
        public string LocationLongitude { get; set; }
        [JsonProperty("institution_logo")]
        public string InstitutionLogo { get; set; }
        [JsonProperty("institution_logo_path")]
        public string InstitutionLogoPath { get; set; }
        [JsonProperty("order_seq", NullValueHandling = NullValueHandling.Include)]
        public int? OrderSeq { get; set; }
        [JsonProperty("primary_institution_yn")]
        public string PrimaryInstitutionYn { get; set; }
        [JsonProperty("dependent_institution_yn")]
        public string DependentInstitutionYn { get; set; }
        [JsonProperty("dependent_institution_no", NullValueHandling = NullValueHandling.Include)]
        public int? DependentInstitutionNo { get; set; }
        [JsonProperty("service_count", NullValueHandling = NullValueHandling.Include)]
        public int? ServiceCount { get; set; }

        public UriImageSource LogoSource
        {
            get
            {
                return new UriImageSource
                {
                    Uri = new Uri(this.InstitutionLogoPath),
                    CachingEnabled = true,
                    CacheValidity = TimeSpan.FromDays(1)
                };
            }
        }
    }
}
