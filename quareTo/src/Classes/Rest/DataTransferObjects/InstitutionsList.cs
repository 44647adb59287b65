using Newtonsoft.Json;

namespace quareTo.Classes.Rest.DataTransferObjects
{
    public class InstitutionsList
    {
        [JsonProperty("institutions", NullValueHandling = NullValueHandling.Include)]
        public Institution[] Institutions { get; set; }


    }
}
