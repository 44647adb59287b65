/*
 * Code-behind for a resource dictionary whose entries are declared in its paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            // Fills this dictionary from the build-compiled XAML.
            InitializeComponent();
        }
    }
}
