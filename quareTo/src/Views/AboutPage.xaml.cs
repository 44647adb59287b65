/*
 * Builds an about screen whose list shows the app's name, ID, version, OS version and a fixed
 * developer entry as label/value rows. The device-specific values come from whatever IAppInfo
 * implementation the DependencyService supplies.
 */
using quareTo.Extensions;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // Must run first, because it creates the list control that the next lines fill.
            InitializeComponent();

            var appInfo = DependencyService.Get<IAppInfo>();

            list.ItemsSource = new List<AboutDetailLine>
            {
                new AboutDetailLine{ Label = "Emri i aplikacionit", Value = appInfo.AppName },
                new AboutDetailLine{ Label = "ID e aplikacionit", Value = appInfo.AppID },
                new AboutDetailLine{ Label = "Versioni i aplikacionit", Value = appInfo.VersionNumber },
                new AboutDetailLine{ Label = "Versioni i Sistemit Operativ", Value = appInfo.OSVersion },
                new AboutDetailLine{ Label = "Zhvilluesi", Value = "TALNONOR" }
            };
        }
    }

    /// <summary>
    /// Holds one label/value row of the about list.
    /// </summary>
    public class AboutDetailLine
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
