/*
 * Recolors Android search bars to follow the system light or dark mode, both when the renderer
 * attaches and whenever the device configuration changes. On Android 10 and later, it reads the
 * night bits of the UI mode. It then applies the text and placeholder colors from the application
 * resource dictionary. Finally, it tints the platform's search and close icons light gray in dark
 * mode and dark gray otherwise.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using quareTo.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SearchBar), typeof(CustomSearchBarRenderer))]
namespace quareTo.Droid.Renderers
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        public CustomSearchBarRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            ChangeUiMode(Resources.Configuration.UiMode);
        }

        protected override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            ChangeUiMode(newConfig.UiMode);
        }

        private void ChangeUiMode(Android.Content.Res.UiMode uiMode)
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
            {
                // Masking drops the other UI mode bits, so an undefined night value counts as
                // light.
                var isDark = (uiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightYes;


                if (Element != null)
                {
                    // Both keys must exist in the application resources and hold Color values,
                    // otherwise the lookup or the cast throws.
                    Element.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["ListItemTextColor"];
                    Element.PlaceholderColor = (Color)Xamarin.Forms.Application.Current.Resources["PlaceholderTextColor"];
                }


                var search = Control;
                if (search != null)
                {

                    // The framework's icon view IDs are looked up by name at run time.
                    int searchGlassId = Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
                    int searchCloseIconId = Context.Resources.GetIdentifier("android:id/search_close_btn", null, null);
                    var imgSearch = search.FindViewById(searchGlassId) as Android.Widget.ImageView;
                    var imgClose = search.FindViewById(searchCloseIconId) as Android.Widget.ImageView;

                    imgSearch.Drawable.SetTint(isDark ? Android.Graphics.Color.LightGray : Android.Graphics.Color.DarkGray);
                    imgClose.Drawable.SetTint(isDark ? Android.Graphics.Color.LightGray : Android.Graphics.Color.DarkGray);

                }
            }
        }
    }
}
