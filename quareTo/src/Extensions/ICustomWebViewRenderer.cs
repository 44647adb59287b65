/*
 * Declares a cookie-clearing operation for web view renderers to implement.
 */
namespace quareTo.Extensions
{
    public interface ICustomWebViewRenderer
    {
        void ClearCookies();
    }
}
