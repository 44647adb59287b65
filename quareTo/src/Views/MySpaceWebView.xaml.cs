using System;
using System.Net;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quareTo.Extensions;
using quareTo.Services;
using quareTo.ViewModels;

namespace quareTo.Views

{
	public partial class MySpaceWebView : ContentPage, ICleanup
	{
		AppViewModel _appViewModel;
		string _mySpacePage;

		/// <summary>
		/// Gets the service url.
		/// </summary>
		/// <value>The service url.</value>
		string ServiceUrl {
			get {
				// Worked out again on every read, so a login change reloads whatever URL the view
				// model returns at that moment.
				return _appViewModel.GetMySpacePageUrl (_mySpacePage);	
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:quareTo.Views.MySpaceWebView"/> is authenticated.
		/// </summary>
		/// <value><c>true</c> if is authenticated; otherwise, <c>false</c>.</value>
		bool IsAuthenticated {
			get {
				return _appViewModel.AuthenticationService.IsAuthenticated;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:quareTo.Views.MySpaceWebView"/> class.
		/// </summary>
		/// <param name="appViewModel">App view model.</param>
		/// <param name="mySpacePage">My space page.</param>
		/// <param name="pageTitle">Page title.</param>
		public MySpaceWebView (AppViewModel appViewModel, string mySpacePage, String pageTitle)
		{
			InitializeComponent ();
			spinner.On ();
			Title = pageTitle;

			_appViewModel = appViewModel;
			// Both events share one handler, which reloads the service page or blanks it. Cleanup
			// must detach them, or the service keeps this page alive and goes on reloading it.
			_appViewModel.AuthenticationService.LoggedIn += AuthenticationService_LoginStatusChange;
			_appViewModel.AuthenticationService.LoggedOut += AuthenticationService_LoginStatusChange;
			this._mySpacePage = mySpacePage;

			// Attached before Source is set so the first load shows and hides the spinner and is
			// checked for downloads.
			webView.Navigating += WebView_Navigating;
			webView.Navigated += WebView_Navigated;

			// Signed-out users get a blank page, never the service URL.
			webView.Source = _appViewModel.AuthenticationService.IsAuthenticated ? ServiceUrl : "about:blank";
		}

		public void Cleanup ()
		{
			webView.Navigated -= WebView_Navigated;
			webView.Navigating -= WebView_Navigating;
			_appViewModel.AuthenticationService.LoggedIn -= AuthenticationService_LoginStatusChange;
			_appViewModel.AuthenticationService.LoggedOut -= AuthenticationService_LoginStatusChange;
		}

		/// <summary>
		/// On Appearing we need to subscribe to message center to observe all required messages.
		/// </summary>
		protected override void OnAppearing ()
		{
			base.OnAppearing();
			// Subscribed only while the page is visible, so a page further back in the stack never
			// reacts to another page's login or error messages.
			MessagingCenter.Subscribe<WebView>(this, "LoginRequired", LoginRequiredHandler);
			MessagingCenter.Subscribe<WebView,string>(this, "BackendError", BackendErrorHandler);
		}

		/// <summary>
		/// On Disappearing we unsubscribe to all messages before page navigates to new location.
		/// </summary>
		protected override void OnDisappearing ()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<WebView>(this, "LoginRequired");
			MessagingCenter.Unsubscribe<WebView,string>(this, "BackendError");
		}

		/// <summary>
		/// Handler for Login/Logout Events, we need to update page.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void AuthenticationService_LoginStatusChange (object sender, EventArgs e)
		{
			webView.Source = IsAuthenticated ? ServiceUrl : "about:blank";
		}

		/// <summary>
		/// After page is fully loaded we hide spinner and show page to the user.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void WebView_Navigated (object sender, WebNavigatedEventArgs e)
		{
			var webNavigationResult = e.Result;

			// Any failed load, including a redirect the web view cannot finish, closes the page
			// and shows a generic apology.
			if (webNavigationResult != WebNavigationResult.Success) {
				// hide web view since we we do not need to show it
				webView.IsVisible = false;
				Navigation.PopAsync();
				DisplayAlert ("Ju kërkojmë ndjesë!", "Shërbimi nuk mund të ofrohet për momentin! Ju lutem provoni më vonë!", "OK");
			}

			//hide spinner
			this.spinner.Off ();
		}

		/// <summary>
		/// OnBackButtonPressed, pop page if there is more than 1 page in the stack,
		/// Otherwise move application to background.
		/// </summary>
		/// <returns><c>true</c>, if back button pressed was oned, <c>false</c> otherwise.</returns>
		protected override bool OnBackButtonPressed ()
		{
			// Back first walks the web view's own history and leaves the page only when that
			// history is empty.
			if (webView.CanGoBack) {
				webView.GoBack ();
				return true;
			}

			// At the root of the stack the platform default runs instead of a pop.
			if (this.Navigation.NavigationStack.Count > 1) {
				this.Navigation.PopAsync ();
				return true;
			}
			return base.OnBackButtonPressed ();
		}


		/// <summary>
		/// Handler for login required event
		/// </summary>
		/// <param name="w">Web View</param>
		void LoginRequiredHandler(WebView w){
			// The login page is pushed over this one; after login, the LoggedIn event reloads the
			// service URL here.
			Navigation.PushAsync (new NativeLoginPage ());
		}

		/// <summary>
		/// Error on backend
		/// </summary>
		/// <param name="w">Web View</param>
		/// <param name="errorMessage">Error message</param>
		void BackendErrorHandler(WebView w, string errorMessage){
			// The web view is hidden before the pop so the failed content is not seen while the
			// page closes.
			webView.IsVisible = false;
			this.spinner.Off ();
			Navigation.PopAsync ();
			DisplayAlert ("Info!", errorMessage, "OK");
		}

		/// <summary>
		/// Checks native feature urls and Suppres url loading if it matches one of our download
		/// urls.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void WebView_Navigating(object sender, WebNavigatingEventArgs e) {

			// show spinner
			spinner.On ();

			string url = e.Url;
			// Download links are cancelled and given to the platform download handler, so the web
			// view never navigates to them.
			if (SpecialUrlHandler.IsDownloadUrl (url)) {
				
				// Block webview from navigationg
				e.Cancel = true;

				// Get URL query params
				NameValueCollection queryStrings = new Uri (url).DecodeQueryString ();

				// Decode file name
				string fileName = WebUtility.UrlDecode (queryStrings?.Get ("filename"))?.Trim () ?? "dokument.pdf";

				// Get file mime type
				string mimeType = queryStrings?.Get ("mimetype") ?? "application/pdf";

				// Start downloading file.
				DependencyService.Get<IDownloadHandler> ().Download (url, fileName, mimeType);

				// Hide spinner
				spinner.Off ();

				// The spinner was turned on above and no Navigated event follows a cancelled
				// navigation, so it has to be turned off here.
				return;
			}

		}
	}
}
