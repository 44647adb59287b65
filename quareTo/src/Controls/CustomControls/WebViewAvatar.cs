using Xamarin.Forms;

namespace quareTo.Controls.CustomControls
{
    /// <summary>
    /// The virtual assistant's web view; its Android renderer allows the microphone and media the
    /// avatar page uses.
    /// </summary>
    public class WebViewAvatar : WebView
    {
    }
}
