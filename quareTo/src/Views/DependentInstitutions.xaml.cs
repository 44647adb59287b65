using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using quareTo.Classes.Cells;
using quareTo.Classes.Rest;
using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.Extensions;

namespace quareTo.Views 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DependentInstitutions : ContentPage
    {
        private readonly IEnumerable<Institution> _allInstitutions;
        private readonly IEnumerable<Institution> _dependentInstitutions;
        /// <summary>
        /// Passed on to each detail page.
        /// </summary>
        public DependentInstitutions(IEnumerable<Institution> dependentInstitutions, IEnumerable<Institution> allInstitutions)
        {
            InitializeComponent();
            
            _allInstitutions = allInstitutions;
            
            //Data
            listView.ItemTemplate = new DataTemplate(typeof(InstitutionCell));
            // The unfiltered list is kept so every search filters the full set, not the previous
            // result.
            listView.ItemsSource = _dependentInstitutions = dependentInstitutions;
        }
        private async void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering runs off the UI thread; ItemsSource is then set back on it after the
            // await. Overlapping keystrokes each start their own task, and only the task for the
            // text still in the search bar sets the list.
            var filteredResult = await Task.Run(() =>  InstitutionsService.SortByOrderSeq(InstitutionsService.Filter(_dependentInstitutions, e.NewTextValue.FormatSearch())));
            if (e.NewTextValue == ((SearchBar)sender).Text)
                listView.ItemsSource = filteredResult;
        }
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The spinner covers the page until the push finishes, and is turned off even when
            // opening the detail page throws.
            spinner.On();
            try
            {
                var item = (Institution) e.Item;
                var institutionPage = new SingleInstitution(item, _allInstitutions);
                await Navigation.PushAsync(institutionPage);
            }
            catch (Exception ex)
            {
            }
            
            spinner.Off();
        }
    }
}
