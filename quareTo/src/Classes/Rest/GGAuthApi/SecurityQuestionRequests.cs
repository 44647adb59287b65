namespace quareTo.Classes.Rest.GGAuthApi
{
    public class SecurityQuestion
    {
        public int Id { get; set; }
        public string Question { get; set; }
    }

    public class GetSecurityQuestionResponses : GGAuthGenericResponse
    {
        public SecurityQuestion[] SecurityQuestions { get; set; }
    }

    public class VerifySecurityQuestionRequest
    {
        public string Username { get; set; }
    }

    public class VerifySecurityQuestionResponse : GGAuthGenericResponse
    {
        public int SecurityQuestionId { get; set; }
        public string SecurityQuestion { get; set; }
    }

    public class ChangeSecurityQuestionRequest
    {
        public string SamlTokenForUserClaims { get; set; }
        public int SecurityQuestionId { get; set; }
        public string SecurityQuestionResponse { get; set; }
    }

    public class ChangeSecurityQuestionResponse : GGAuthGenericResponse
    {
    }
}
