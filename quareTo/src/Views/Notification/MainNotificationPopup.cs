/*
 * Shows a web page from the given URL in a popup, and while the popup is visible it turns
 * "RedirectToService" messages from its own web view into a ServiceClicked event carrying the
 * service code. The message subscription is added in OnAppearing and removed in OnDisappearing, so
 * the event fires only while the popup is on screen. Each size allocation checks the device
 * orientation and resizes the layout only when the orientation has changed.
 */
using System;
using quareTo.Extensions;
using quareTo.Views.Notification;
using quareTo.Views.Popup;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static quareTo.Classes.Util.Constants;


namespace quareTo.Views.Notification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainNotificationPopup
	{
        /// <summary>
        /// Last orientation applied to the layout; it starts at the enum default, so the first size
        /// pass resizes only if the reported orientation differs from that default.
        /// </summary>
        DeviceOrientations oldOrientation;
		public event EventHandler<ServiceClickedEventArgs> ServiceClicked;

		public MainNotificationPopup(string url)
        {
            InitializeComponent();
            webView.Source = url;
        }

        void ClosePopup(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
			base.OnAppearing();
			// Passing webView as the sender filter means only this popup's own web view can
			// trigger the handler.
			MessagingCenter.Subscribe<WebView, string>(webView, "RedirectToService", RedirectToServiceHandler);
        }

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<WebView, string>(webView, "RedirectToService");
		}

		private void RedirectToServiceHandler(WebView w, string serviceCode)
		{
			ServiceClicked?.Invoke(this, new ServiceClickedEventArgs(serviceCode));
		}

		protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var newOrientation = DependencyService.Get<IDeviceOrientation>().GetOrientation();

            // OnSizeAllocated fires on every size change, so this early return keeps the bounds
            // from being reset when only the size changed.
            if (newOrientation == oldOrientation)
            {
                return;
            }

            oldOrientation = newOrientation;

            // On a tablet in landscape the two scale constants are swapped, so the width takes
            // POPUP_HEIGHT_SCALE and the height takes POPUP_WIDTH_SCALE.
            var rectangle = (newOrientation == DeviceOrientations.Landscape && Device.Idiom == TargetIdiom.Tablet) ?
                new Rectangle(0.5, 0.5, POPUP_HEIGHT_SCALE, POPUP_WIDTH_SCALE) :
                new Rectangle(0.5, 0.5, POPUP_WIDTH_SCALE, POPUP_HEIGHT_SCALE);

            AbsoluteLayout.SetLayoutBounds(layout, rectangle);
        }
    }
}
