/*
 * A connection-loss page keeps the view model passed to its constructor and forwards its retry
 * event handler to that view model's retry method.
 */
using quareTo.ViewModels;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace quareTo.Views
{
    public partial class NoInternetPage : ContentPage
    {
        AppViewModel _appViewModel;
        public NoInternetPage(AppViewModel appViewModel)
        {
            _appViewModel = appViewModel;
            InitializeComponent();
        }

        void Handle_RetryClicked(object sender, System.EventArgs e)
        {
            // A null view model makes this handler do nothing instead of throwing.
            _appViewModel?.RetryInternetConnection();
        }
    }
}
