namespace quareTo.Classes.Rest.GGAuthApi
{
    public class AuthenticationRequest
    {
        public string Username { get; set; }
        /// <summary>
        /// The password AES-encrypted, base64; the AES key and IV travel RSA-encrypted beside it.
        /// </summary>
        public string Password { get; set; }
        public string EncryptedAesKey { get; set; }
        public string EncryptedAesInitVector { get; set; }
        public bool IsOTPVerification { get; set; }
    }

    public class AuthenticationResponse : GGAuthGenericResponse
    {
        public string AccessToken { get; set; }
        public string SamlToken { get; set; }
    }

    public class GetPublicKeyResponse : GGAuthGenericResponse
    {
        /// <summary>
        /// RSA public parameters as GgEncryption.GetRsaParameters writes them.
        /// </summary>
        public string PublicKey { get; set; }
    }

    public class ResetPasswordRequest
    {
        public string UserIdentifier { get; set; }
        public string SecurityQuestionAnswer { get; set; }
        public string EncryptedAesKey { get; set; }
        public string EncryptedAesInitVector { get; set; }
    }

    public class ResetPasswordResponse : GGAuthGenericResponse
    {
    }

    public class ChangePasswordRequest
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string SamlToken { get; set; }
        public string EncryptedAesKey { get; set; }
        public string EncryptedAesInitVector { get; set; }
    }

    public class ChangePasswordResponse : GGAuthGenericResponse
    {
    }
}
