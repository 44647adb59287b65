/*
 * Code-behind for a content view that only loads its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quareTo.Views.Slides
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideOneView : ContentView
    {
        public SlideOneView()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
