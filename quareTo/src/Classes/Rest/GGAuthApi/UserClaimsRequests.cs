using System.Collections.Generic;

namespace quareTo.Classes.Rest.GGAuthApi
{
    public class GetUserClaimsRequest
    {
        public string SamlToken { get; set; }
    }

    public class GetUserClaimsResponse : GGAuthGenericResponse
    {
        /// <summary>
        /// The same claim types the access token carries.
        /// </summary>
        public Dictionary<string, string> Claims { get; set; }
    }

    public class ChangeUserClaimsRequest
    {
        public string SamlToken { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
    }

    public class ChangeUserClaimsResponse : GGAuthGenericResponse
    {
    }
}
