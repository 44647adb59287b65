/*
 * Presents a login slide with three choices: push a native login page, push a registration page
 * that receives the app's shared view model, or go straight to the app's main page without
 * identifying. Its binding context is a private layout object whose logo bounds depend on device
 * orientation and idiom.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using quareTo.ViewModels;
using quareTo.Extensions;



namespace quareTo.Views.Slides
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginSlideView : ContentView
    {
        /// <summary>
        /// The view model is read from the running App once, when the view is built.
        /// </summary>
        readonly AppViewModel _appViewModel = (Application.Current as App).AppViewModel;
        public LoginSlideView()
        {
            InitializeComponent();
            // XAML bindings resolve against this layout object.
            this.BindingContext = new LoginSlideLayout();
        }

        async void Handle_LoginClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NativeLoginPage());
        }
        async void Handle_RegisterClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegistrationPage(_appViewModel));
        }

        void Handle_ContinueUnidentifiedClicked(object sender, EventArgs e)
        {
            LoadMainPage();
        }

        void LoadMainPage()
        {
            (Application.Current as App).EnterAppMainPage();
        }

        private class LoginSlideLayout
        {
            public Rectangle LogoStackLayoutBounds
            {
                get
                {
                    // Orientation is queried on each read, not cached.
                    DeviceOrientations orientation = DependencyService.Get<IDeviceOrientation>().GetOrientation();
                    if (orientation == DeviceOrientations.Landscape && Device.Idiom == TargetIdiom.Phone)
                    {
                        // Phones in landscape get a narrower logo placed nearer the top.
                        return new Rectangle(.5, .05, .15, AbsoluteLayout.AutoSize);
                    }
                    else
                    {
                        return new Rectangle(.5, .15, .5, AbsoluteLayout.AutoSize);
                    }
                }
            }
        }
    }
}
