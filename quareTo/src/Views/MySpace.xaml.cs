/*
 * Builds the list of account services shown on this page and opens the one the user taps. The
 * constructor fills a fixed array of eleven entries whose text and target come from Constants,
 * keeps those whose visibility flag holds, and binds them to the list. A tap routes on the entry's
 * Id: 11 opens local settings, 1 opens the profile editor, and any other Id opens a web view for
 * the entry's Page, titled with its Name. Every page opened here receives the same AppViewModel
 * the constructor was given.
 */
using System;
using quareTo.ViewModels;
using quareTo.Classes.Util;
using quareTo.Classes.Cells;
using System.Linq;
using Xamarin.Forms;

namespace quareTo.Views
{
public partial class MySpace : ContentPage
{
	/// <summary>
	/// Kept only to hand on to each page pushed from the tap handler.
	/// </summary>
	AppViewModel _appViewModel;
	public MySpace (AppViewModel appViewModel)
	{
		_appViewModel = appViewModel;
		// Must run before the assignments at the end of the constructor, since myServicesList is
		// created when the XAML loads.
		this.InitializeComponent ();
		Title = "Hapësira ime";

		// Each Visible flag is "Y".Equals on a constant, an ordinal, case-sensitive check: "Y"
		// shows the entry, while "y", "N" or null hide it. The settings entry is set to true, so
		// it always appears.
		var items = new[] {
			new MyServices { 
				Id = 1,
				Source = "user",
				Name = Constants.MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR1,
				Description = Constants.MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR2,
				Page = Constants.CHANGE_USER_PROFILE_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR5)
			},
			new MyServices {
				Id = 2,
				Source = "dockument",
				Name = Constants.MY_SPACE_MYDOCUMENTS_PAGE_ATTR1,
				Description = Constants.MY_SPACE_MYDOCUMENTS_PAGE_ATTR2,
				Page = Constants.MY_SPACE_MYDOCUMENTS_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_MYDOCUMENTS_PAGE_ATTR5)
			},
			new MyServices { 
				Id = 3,
				Source = "mbrojtja_konsumatorit",
				Name = Constants.MY_APPLICATION_LIST_PAGE_ATTR1,
				Description = Constants.MY_APPLICATION_LIST_PAGE_ATTR2,
				Page = Constants.MY_APPLICATION_LIST_PAGE,
				Visible = "Y".Equals (Constants.MY_APPLICATION_LIST_PAGE_ATTR5)
			},
			new MyServices {
				Id = 4,
				Source = "mail_v",
				Name = Constants.MY_SPACE_MY_MESSAGES_PAGE_ATTR1,
				Description = Constants.MY_SPACE_MY_MESSAGES_PAGE_ATTR2,
				Page = Constants.MY_SPACE_MY_MESSAGES_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_MY_MESSAGES_PAGE_ATTR5)
			},
			new MyServices {
				Id = 5,
				Source = "other",
				Name = Constants.MY_SPACE_HELP_PAGE_ATTR1,
				Description = Constants.MY_SPACE_HELP_PAGE_ATTR2,
				Page = Constants.MY_SPACE_HELP_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_HELP_PAGE_ATTR5)
			},
			// OSHEE payments 
			new MyServices {
				Id = 6,
				Source = "gjurmim_ceshtje",
				Name = Constants.MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR1,
				Description = Constants.MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR2,
				Page = Constants.MY_SPACE_OSHEE_PAYMENTS_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR5)
			},
			new MyServices {
				Id = 7,
				Source = "pay",
				Name = Constants.MY_SPACE_PAYMENTS_PAGE_ATTR1,
				Description = Constants.MY_SPACE_PAYMENTS_PAGE_ATTR2,
				Page = Constants.MY_SPACE_PAYMENTS_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_PAYMENTS_PAGE_ATTR5)
			},
			// next spare services
			new MyServices {
				Id = 8,
				Source = "pay",
				Name = Constants.MY_SPACE_SPARE_1_ATTR1,
				Description = Constants.MY_SPACE_SPARE_1_ATTR2,
				Page = Constants.MY_SPACE_SPARE_1_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_SPARE_1_ATTR5)
			},
			new MyServices {
				Id = 9,
				Source = "pay",
				Name = Constants.MY_SPACE_SPARE_2_ATTR1,
				Description = Constants.MY_SPACE_SPARE_2_ATTR2,
				Page = Constants.MY_SPACE_SPARE_2_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_SPARE_2_ATTR5)
			},
			new MyServices {
				Id = 10,
				Source = "pay",
				Name = Constants.MY_SPACE_SPARE_3_ATTR1,
				Description = Constants.MY_SPACE_SPARE_3_ATTR2,
				Page = Constants.MY_SPACE_SPARE_3_PAGE,
				Visible = "Y".Equals (Constants.MY_SPACE_SPARE_3_ATTR5)
			},
			// Local settings for application
			new MyServices {
				Id = 11,
				Source = "settings",
				Name = "KONFIGURIME",
				Description = "Konfigurimet e aplikimit",
				Page = "Settings",
				Visible = true
			},

		};
		myServicesList.ItemTemplate = new DataTemplate (typeof(MyServicesCell));
		// Hidden entries never reach the list, so a tap can only deliver a visible entry.
		myServicesList.ItemsSource = items.Where (o => o.Visible);
	}

	async void Handle_ItemTapped (object sender, Xamarin.Forms.ItemTappedEventArgs e)
	{
		var selectedItem = e.Item as MyServices;
		// Routing is by Id, not by Page or Source, so renumbering entries in the array changes
		// which page each tap opens.
		if (selectedItem.Id == 11) {
			var settingsPage = new SettingsPage (_appViewModel);
			await this.Navigation.PushAsync (settingsPage);

		} else if (selectedItem.Id == 1) {
			// The profile page gets the entry's Page value, unlike the settings page, which takes
			// only the view model.
			var userDetailsPage = new UpdateUserProfile(_appViewModel, selectedItem.Page);
			await this.Navigation.PushAsync(userDetailsPage);


        } else {
			// For Ids 2 to 10 the Page constant is handed to the web view, and Name becomes its
			// title.
			var mySpaceWebView = new MySpaceWebView (_appViewModel, selectedItem.Page, selectedItem.Name);
			await this.Navigation.PushAsync (mySpaceWebView);
		}
	}


	/// <summary>
	/// Defaults leave unset text empty rather than null and make an entry visible unless set
	/// otherwise.
	/// </summary>
	public class MyServices
	{
		public int Id { get; set; }
		public string Name { get; set; } = "";
		public string Description { get; set; } = "";
		public string Source { get; set; } = "";
		public string Page { get; set; } = "";
		public bool Visible { get; set; } = true;
	}

}
}
