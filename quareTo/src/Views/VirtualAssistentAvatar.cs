/*
 * Hosts the support assistant as a web page inside a WebViewAvatar that is built in code and added
 * to stackLayout, loading a URL that carries the current access token. Navigation events send
 * unauthenticated users to the native login page, hand download links to a platform download
 * handler, and switch the spinner on and off. Login-required and backend-error messages from the
 * web page are handled only while the page is visible. Cleanup detaches the handlers attached in
 * the constructor and in initWebView.
 */
using System;
using quareTo.Classes.Util;
using quareTo.Controls.CustomControls;
using quareTo.Extensions;
using quareTo.Services;
using quareTo.ViewModels;
using quareTo.Views;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Collections.Specialized.NameValueCollection;
using static System.Net.WebUtility;
using static quareTo.Extensions.Extensions;
using static Xamarin.Forms.Device;

namespace quareTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VirtualAssistentAvatar : ContentPage, ICleanup
	{
		/// <summary>
		/// Supplies the authentication service checked on each navigation and the access token
		/// placed in the page URL.
		/// </summary>
		AppViewModel _appViewModel;
  
		WebViewAvatar webView;

		public VirtualAssistentAvatar(AppViewModel appViewModel)
		{
			InitializeComponent();
			this.Title = Constants.SUPPORT_ASSISTANT_TITLE;
			spinner.On();


			_appViewModel = appViewModel;

			// The service keeps a reference to this page through these handlers until Cleanup
			// removes them.
			_appViewModel.AuthenticationService.LoggedIn += AuthenticationService_LoginStatusChange;
			_appViewModel.AuthenticationService.LoggedOut += AuthenticationService_LoginStatusChange;

			initWebView();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// These subscriptions accept any WebView as sender, and removing them in
			// OnDisappearing stops pops and alerts while another page is on top.
			MessagingCenter.Subscribe<WebView>(this, "LoginRequired", LoginRequiredHandler);
			MessagingCenter.Subscribe<WebView, string>(this, "BackendError", BackendErrorHandler);
			await CheckAndRequestMicrophonePremission();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<WebView>(this, "LoginRequired");
			MessagingCenter.Unsubscribe<WebView, string>(this, "BackendError");
		}

		private void AuthenticationService_LoginStatusChange(object sender, EventArgs e)
		{

		}

		void WebView_Navigated(object sender, WebNavigatedEventArgs e)
		{
			var result = e.Result;

			if (!_appViewModel.AuthenticationService.IsAuthenticated)
			{
				spinner.Off();
				var loginPage = new NativeLoginPage();

				// Android hands the login page off through the "Navigation" message, iOS pushes it
				// directly, and other platforms get no login page.
				if (Device.RuntimePlatform == Device.Android)
				{
					this.SendMessage<Page>("Navigation", loginPage);
				}
				else if (Device.RuntimePlatform == Device.iOS)
				{
					Navigation.PushAsync(loginPage);
				}
			}

			// Any result other than success hides the web view, pops this page and shows a fixed
			// alert, and the spinner is turned off below in every case.
			if (result != WebNavigationResult.Success)
			{
				webView.IsVisible = false;

				Navigation.PopAsync();
				DisplayAlert("Ju kërkojmë ndjesë!", "Shërbimi nuk mund të ofrohet për momentin! Ju lutem provoni më vonë!", "OK"); ;
			}

			spinner.Off();
		}

		public void Cleanup()
		{
			// Removes exactly what initWebView and the constructor attached.
			webView.Navigated -= WebView_Navigated;
			webView.Navigating -= WebView_Navigating;

			webView.Unsubscribe<string>("OnPageStarted");

			_appViewModel.AuthenticationService.LoggedIn -= AuthenticationService_LoginStatusChange;
			_appViewModel.AuthenticationService.LoggedOut -= AuthenticationService_LoginStatusChange;
		}

		/// <summary>
		/// Prompts the user only when permission is not already granted, and returns true only for
		/// Granted, so any other final status gives false.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> CheckAndRequestMicrophonePremission()
		{
			var status = await CrossPermissions.Current.CheckPermissionStatusAsync<MicrophonePermission>();
			if (status != PermissionStatus.Granted)
			{
				status = await CrossPermissions.Current.RequestPermissionAsync<MicrophonePermission>();
			}

			return (status == PermissionStatus.Granted);
		}

		void initWebView()
		{
			// This guard keeps the web view and its handlers from being created or added twice.
			if (webView != null) { return; };

			webView = new WebViewAvatar();

			webView.Navigating += WebView_Navigating;
			webView.Navigated += WebView_Navigated;


			webView.Subscribe<string>("OnPageStarted", delegate (WebView wv, string url)
			{
			});

			webView.Source = GetAvatarUrl();

			stackLayout.Children.Add(webView);
		}

		protected override bool OnBackButtonPressed()
		{
			// Back first walks the web history, then pops this page if another page lies beneath
			// it, and only then falls back to the default behaviour.
			if (webView.CanGoBack)
			{
				webView.GoBack();
				return true;
			}
			else if (Navigation.NavigationStack.Count > 1)
			{
				Navigation.PopAsync();
				return true;
			}

			return base.OnBackButtonPressed();
		}


		#region Avatar WEB View Methods
		private void LoginRequiredHandler(WebView w)
		{
			spinner.Off();
			Navigation.PushAsync(new NativeLoginPage());
		}


		public string GetAvatarUrl()
		{

			var url = Constants.SUPPORT_AVATAR_PAGE_URL;
			var devicetoken = this._appViewModel.GetAccessToken();

			// For example, a token abc gives SUPPORT_AVATAR_PAGE_URL followed by
			// ?devicetoken=abc&plarform=mobile, so the base URL must not already contain a query
			// string.
			return url + "?devicetoken=" + devicetoken + "&plarform=mobile";
		}

		private void BackendErrorHandler(WebView w, string errorMessage)
		{
			spinner.Off();
			Navigation.PopAsync();
			DisplayAlert("Info!", errorMessage, "OK");

		}

		void WebView_Navigating(object sender, WebNavigatingEventArgs e)
		{
			var url = e.Url;

			if (!_appViewModel.AuthenticationService.IsAuthenticated)
			{
				spinner.Off();
				// Cancelling stops the page from loading without a session, and the download check
				// below still runs.
				e.Cancel = true;

				var loginPage = new NativeLoginPage();

				if (Device.RuntimePlatform == Device.Android)
				{
					this.SendMessage<Page>("Navigation", loginPage);
				}
				else if (Device.RuntimePlatform == Device.iOS)
				{
					Navigation.PushAsync(loginPage);
				}
			}

			if (SpecialUrlHandler.IsDownloadUrl(url))
			{
				// Download links never load in the web view. A query of filename=a%20b.pdf gives
				// "a b.pdf", a missing filename falls back to "dokument.pdf" and a missing
				// mimetype to application/pdf. A filename that is blank after Trim stays empty
				// rather than falling back.
				e.Cancel = true;

				var queryParams = new Uri(url).DecodeQueryString();
				var filename = UrlDecode(queryParams?.Get("filename"))?.Trim() ?? "dokument.pdf";
				var mimeType = queryParams?.Get("mimetype") ?? "application/pdf";

				DependencyService.Get<IDownloadHandler>().Download(url, filename, mimeType);

				// Returning here skips the spinner, because no page load follows a download.
				return;
			}

			// Turned off again in WebView_Navigated once the load finishes; a cancelled load stays off.
			if (!e.Cancel)
				spinner.On();
		}

		#endregion
	}
}
