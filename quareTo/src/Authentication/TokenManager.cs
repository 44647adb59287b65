using quareTo.Services;

namespace quareTo.Authentication
{
    /// <summary>
    /// What the login remembers across runs: the last NID (citizen) and NIPT (business) when asked
    /// to, and whether to sign in again at start.
    /// </summary>
    public static class TokenManager
    {
        public static bool RememberNID
        {
            get => LocalCache.Get("rememberNID") is bool remember && remember;
            set => LocalCache.Add("rememberNID", value);
        }

        public static bool RememberNIPT
        {
            get => LocalCache.Get("rememberNIPT") is bool remember && remember;
            set => LocalCache.Add("rememberNIPT", value);
        }

        public static string LastLoggedNID
        {
            get => LocalCache.Get("lastLoggedNID") as string;
            set => LocalCache.Add("lastLoggedNID", value);
        }

        public static string LastLoggedNIPT
        {
            get => LocalCache.Get("lastLoggedNIPT") as string;
            set => LocalCache.Add("lastLoggedNIPT", value);
        }

        public static bool RememberLogin
        {
            get => LocalCache.Get("rememberLogin") is bool remember && remember;
            set => LocalCache.Add("rememberLogin", value);
        }
    }
}
