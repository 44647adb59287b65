/*
 * Builds a user-information row: a 40-by-40 image bound to Source, followed by the bound Name and
 * Description stacked vertically. Name passes through a TextShortener built with 40 and follows
 * the ListItemTextColor resource. Description passes through one built with 100 and uses a fixed
 * grey.
 */
using quareTo.Classes.Util;
using quareTo.Extensions;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace quareTo.Classes.Cells
{
    public class UserInfoCell : ViewCell
    {
        public UserInfoCell()
        {

            var name = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = 16,
                FontFamily = Constants.DefaultLabelFontFamily
            };
            name.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneWay, new TextShortener(40)));
            name.SetDynamicResource(Label.TextColorProperty, "ListItemTextColor");

            var desc = new Label
            {
                TextColor = Color.FromRgb(109, 109, 114),
                FontSize = 14,
                FontFamily = Constants.DefaultLabelFontFamily
            };
            desc.SetBinding(Label.TextProperty, new Binding("Description", BindingMode.OneWay, new TextShortener(100)));

            // AspectFill fills the whole 40-by-40 box and crops the image when its proportions
            // differ.
            var photo = new CachedImage
            {
                WidthRequest = 40,
                HeightRequest = 40,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            photo.SetBinding(CachedImage.SourceProperty, "Source");

            // No Orientation is set, so this stack uses the StackLayout default, vertical, which
            // puts the description under the name.
            var strLayout = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { name, desc }
            };

            // Padding of 10 on the left, top and bottom, with none on the right. The inner stack
            // adds its own 10 on each side.
            var imgPlusText = new StackLayout
            {
                Padding = new Thickness(10, 10, 0, 10),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { photo, strLayout }
            };

            View = imgPlusText;
        }
    }
}
