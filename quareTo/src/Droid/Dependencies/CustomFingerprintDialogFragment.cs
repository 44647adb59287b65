/*
 * Tints the fingerprint icon of the base fingerprint dialog light grey after the base class has
 * inflated its view. It expects that view to contain the fingerprint_icon image.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Biometric;

namespace quareTo.Droid.Dependencies
{
    public class CustomFingerprintDialogFragment : FingerprintDialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            var imageView = view.FindViewById<ImageView>(Resource.Id.fingerprint_icon);
            imageView.SetColorFilter(Color.ParseColor("#C0C0C0"));

            return view;
        }
    }
}
