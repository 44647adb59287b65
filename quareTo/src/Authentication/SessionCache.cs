/*
 * Holds one process-wide static flag, false until some code sets it.
 */
namespace quareTo.Authentication
{
    public static class SessionCache
    {
        public static bool PopupShown = false;
    }
}
