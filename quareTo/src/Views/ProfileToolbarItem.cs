/*
 * Keeps a toolbar item's enabled state and icon in step with two bindable flags, Authenticated and
 * Verified. The constructor and each flag's change callback call UpdateState, which recomputes
 * both outputs from the current pair of values, so the order in which the flags change does not
 * matter.
 */
using Xamarin.Forms;

namespace quareTo.Views
{
    public class ProfileToolbarItem : ToolbarItem
    {
        /// <summary>
        /// Defaults to false and binds two-way; every change runs UpdateState through the static
        /// callback.
        /// </summary>
        public static readonly BindableProperty AuthenticatedProperty =
           BindableProperty.Create(
               propertyName: "Authenticated",
               returnType: typeof(bool),
               declaringType: typeof(ProfileToolbarItem),
               defaultValue: false,
               defaultBindingMode: BindingMode.TwoWay,
               validateValue: null,
               propertyChanged: AuthenticatedPropertyChanged);

        public bool Authenticated
        {
            get => (bool)GetValue(AuthenticatedProperty);
            set => SetValue(AuthenticatedProperty, value);
        }

        public static readonly BindableProperty VerifiedProperty =
           BindableProperty.Create(
               propertyName: "Verified",
               returnType: typeof(bool),
               declaringType: typeof(ProfileToolbarItem),
               defaultValue: false,
               defaultBindingMode: BindingMode.TwoWay,
               validateValue: null,
               propertyChanged: VerifiedPropertyChanged);

        public bool Verified
        {
            get => (bool)GetValue(VerifiedProperty);
            set => SetValue(VerifiedProperty, value);
        }

        public ProfileToolbarItem()
        {
            // Applies the state for the default values, so a new item starts disabled with no icon
            // before any flag is set.
            UpdateState();
        }

        private static void AuthenticatedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ProfileToolbarItem)bindable).UpdateState();
        }

        private static void VerifiedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ProfileToolbarItem)bindable).UpdateState();
        }

        /// <summary>
        /// Authenticated alone decides enablement, and Verified only picks the icon. For example,
        /// Authenticated true with Verified false gives an enabled item showing ProfileUnverified.
        /// </summary>
        private void UpdateState()
        {
            if (Authenticated)
            {
                IsEnabled = true;
                // The string converts implicitly to a file image source.
                IconImageSource = Verified ? "ProfileVerified" : ("ProfileUnverified");
            }
            else
            {
                IsEnabled = false;
                IconImageSource = null;
            }
        }
    }
}
