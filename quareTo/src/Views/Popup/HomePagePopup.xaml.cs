/*
 * Shows a popup page that hosts a web view and passes service choices made in that web view on to
 * listeners. While the page is on screen, it listens for "RedirectToService" messages from the web
 * view and raises ServiceClicked with the received code. It stops listening when the page
 * disappears. Whenever its size changes, it resizes the layout, but only if the device orientation
 * has changed since the last time.
 */
using System;
using Xamarin.Forms;
using quareTo.Classes.Util;
using Rg.Plugins.Popup.Pages;
using quareTo.Extensions;

namespace quareTo.Views.Popup
{
    public partial class HomePagePopup : PopupPage
    {
        /// <summary>
        /// Last orientation applied; it starts at the enum's default value, so the first size
        /// change resizes only when the reading differs from that default.
        /// </summary>
        DeviceOrientations oldOrientation;

        public event EventHandler<ServiceClickedEventArgs> ServiceClicked;

        public HomePagePopup()
        {
            InitializeComponent();

            webView.Source = Constants.POPUP_SOURCE_URL;
        }

        void ClosePopup(object sender, EventArgs e)
        {
            Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(Navigation, true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<WebView, string>(webView, "RedirectToService", RedirectToServiceHandler);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<WebView, string>(webView, "RedirectToService");
        }

        private void RedirectToServiceHandler(WebView w, string serviceCode)
        {
            // With no subscribers the code is dropped silently.
            ServiceClicked?.Invoke(this, new ServiceClickedEventArgs(serviceCode));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            DeviceOrientations orientation = DependencyService.Get<Extensions.IDeviceOrientation>().GetOrientation();

            if (orientation == oldOrientation)
                return;
            oldOrientation = orientation;

            // Landscape tablets swap the two scale constants, so width takes the height scale and
            // height the width scale.
            Rectangle rectangle = orientation == DeviceOrientations.Landscape && Device.Idiom == TargetIdiom.Tablet
                ? new Rectangle(0.5, 0.5, Constants.POPUP_HEIGHT_SCALE, Constants.POPUP_WIDTH_SCALE)
                : new Rectangle(0.5, 0.5, Constants.POPUP_WIDTH_SCALE, Constants.POPUP_HEIGHT_SCALE);

            AbsoluteLayout.SetLayoutBounds(layout, rectangle);
        }
    }

    public class ServiceClickedEventArgs : EventArgs
    {
        public string ServiceCode { get; private set; }

        public ServiceClickedEventArgs(string serviceCode)
        {
            this.ServiceCode = serviceCode;
        }
    }
}
