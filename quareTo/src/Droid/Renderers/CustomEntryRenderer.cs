/*
 * Replaces the Android renderer for Entry controls so the native field's background tint is white
 * while focused and dark gray otherwise.
 */
using Android.Runtime;
using AndroidX.Core.Content.Resources;
using quareTo.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(CustomEntryRenderer))]
namespace quareTo.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Tint lists need Lollipop or later, so older versions keep the default background.
            if (Control != null && e.NewElement != null && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                SetBackgroundTint();
            }
        }

        private void SetBackgroundTint()
        {
            // State sets are matched in order, pairing by index with the colors: focused first,
            // then the negated focused state, which means not focused.
            Control.BackgroundTintList = new Android.Content.Res.ColorStateList(new int[][] { new int[] { Android.Resource.Attribute.StateFocused }, new int[] { -Android.Resource.Attribute.StateFocused } }, new int[] { Color.White.ToAndroid(), Color.DarkGray.ToAndroid() });
        }
    }
}
