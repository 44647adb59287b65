namespace quareTo.Classes.Rest.GGAuthApi
{
    /// <summary>
    /// Every sign-in call answers with these three; ErrorCode "000" means success.
    /// </summary>
    public class GGAuthGenericResponse
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
    }
}
