/*
 * Configures the Android web view behind the avatar control to run scripts, keep DOM storage and
 * autoplay media, while blocking file access and mixed content. Once the native control exists,
 * the renderer installs a chrome client that grants the page only audio-capture requests. If the
 * hosting activity does not yet hold the record-audio runtime permission, it asks for it. Both
 * steps matter, because a page-level grant does not give the app microphone access on its own.
 */
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using System.Linq;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using quareTo.Controls.CustomControls;
using quareTo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebViewAvatar), typeof(AvatarAndroidWebViewRenderer))]

namespace quareTo.Droid.Renderers
{
    public class AvatarAndroidWebViewRenderer : CustomWebViewRenderer
    {
        public AvatarAndroidWebViewRenderer(Context context):base(context)
        {
            
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Settings.JavaScriptEnabled = true;
                // Lets page audio start without a tap, for example a sound played on load.
                Control.Settings.MediaPlaybackRequiresUserGesture = false;
                Control.Settings.DomStorageEnabled = true;
                Control.Settings.AllowFileAccess = false;
                Control.Settings.AllowUniversalAccessFromFileURLs = false;
                Control.Settings.MixedContentMode = MixedContentHandling.NeverAllow;


                Control.SetWebChromeClient(new CustomWebChromeClient());

                // When the context is not an activity, no permission request is made.
                var activity = Context as Android.App.Activity;
                if (activity != null && ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.RecordAudio) != Permission.Granted)
                {
                    // The request runs asynchronously, so the page may load before the user
                    // answers; code 1 tags this request in the activity's result callback.
                    ActivityCompat.RequestPermissions(activity, new[] { Android.Manifest.Permission.RecordAudio }, 1);
                }
            }
        }
    }

    public class CustomWebChromeClient : WebChromeClient
    {
        public override void OnPermissionRequest(PermissionRequest request)
        {
            // A request for both camera and microphone is granted only the microphone, and a
            // request without audio capture is denied.
            var resources = request.GetResources()
                .Where(r => r == PermissionRequest.ResourceAudioCapture)
                .ToArray();
            if (resources.Length > 0)
            {
                request.Grant(resources);
            }
            else
            {
                request.Deny();
            }
        }
    }
}
