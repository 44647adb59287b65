/*
 * Shows a list of news items that is fetched once, sorted and cached, and narrowed by search text
 * as the user types. Tapping an item opens a SingleNews page for it. The constructor switches the
 * spinner on and sets the cell template. OnAppearing fills the list and switches the spinner off,
 * and the tap handler shows the spinner again while it navigates.
 */
namespace quareTo.Views {
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::System.Reflection;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    using global::quareTo.Extensions;
    
    
    public partial class NewsMainPage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// The full sorted list. It stays null until a load succeeds. Every search filters this
        /// cache, not the list on screen.
        /// </summary>
        private global::System.Collections.Generic.IEnumerable<global::quareTo.Classes.Rest.DataTransferObjects.News> _news;
        
        public NewsMainPage() {
            this.InitializeComponent();
            spinner.On();
            listView.ItemTemplate = new global::Xamarin.Forms.DataTemplate(typeof(quareTo.Classes.Cells.NewsCell));
        }
        
        protected async override void OnAppearing() {
            base.OnAppearing();
            // Loading happens only while the cache is empty, so a failed fetch is retried the next
            // time the page appears. Errors are swallowed so the spinner still goes off.
            if (_news == null) {
                try {
                    var news = await quareTo.Classes.Rest.NewsService.GetNews();
                    // Sorting runs on a worker thread to keep the UI responsive.
                    var sortedNews = await Task.Run(() => quareTo.Classes.Rest.NewsService.SortByOrderSeq(news));
                    listView.ItemsSource = _news = sortedNews;
                } catch (Exception) {
                }
            }
            spinner.Off();
        }
        
        private async void Handle_TextChanged(object sender, global::Xamarin.Forms.TextChangedEventArgs e) {
            // Each keystroke filters and re-sorts the whole cache again off the UI thread.
            IEnumerable<quareTo.Classes.Rest.DataTransferObjects.News> filteredNews = await Task.Run(() => quareTo.Classes.Rest.NewsService.SortByOrderSeq(quareTo.Classes.Rest.NewsService.Filter(_news, e.NewTextValue.FormatSearch())));
            // A filter for text the user has since changed leaves the list to the later one.
            if (e.NewTextValue == ((SearchBar)sender).Text)
                listView.ItemsSource = filteredNews;
        }
        
        private async void Handle_ItemTapped(object sender, global::Xamarin.Forms.ItemTappedEventArgs e) {
            spinner.On();
            // Any error while building or pushing the page is swallowed, so the spinner is always
            // switched off afterwards.
            try {
                var news = (quareTo.Classes.Rest.DataTransferObjects.News)e.Item;
                var singleNews = new quareTo.Views.SingleNews(news);
                await Navigation.PushAsync(singleNews);
            } catch (Exception) {
            }
            spinner.Off();
        }
    }
}
