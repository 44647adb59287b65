/*
 * Builds a service row: a 50-by-50 image bound to Source on the left, with the bound Name and
 * Description stacked vertically to its right. Each binding is one-way from the item set as the
 * cell's binding context. Name passes through a TextShortener built with 40 and Description
 * through one built with 100.
 */
using quareTo.Classes.Util;
using quareTo.Extensions;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace quareTo.Classes.Cells
{

    public class MyServicesCell : ViewCell
    {
        public MyServicesCell()
        {
            // WordWrap lets a long name run onto several lines instead of being cut at the edge of
            // the row.
            var name = new Label
            {
                FontAttributes = FontAttributes.None,
                FontFamily = Constants.DefaultLabelFontFamily,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.WordWrap
            };
            name.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneWay, new TextShortener(40)));
            // Only the name colour follows the ListItemTextColor resource. The description below
            // keeps its fixed grey whatever the theme.
            name.SetDynamicResource(Label.TextColorProperty, "ListItemTextColor");

            var desc = new Label
            {
                TextColor = Color.FromRgb(109, 109, 114),
                FontAttributes = FontAttributes.None,
                FontFamily = Constants.DefaultLabelFontFamily,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.WordWrap
            };
            desc.SetBinding(Label.TextProperty, new Binding("Description", BindingMode.OneWay, new TextShortener(100)));

            var photo = new CachedImage
            {
                WidthRequest = 50,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            photo.SetBinding(CachedImage.SourceProperty, "Source");

            // Inner padding of 10 on the left and right separates the text from the image and from
            // the row's right edge, where the outer stack adds no padding.
            var strLayout = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 0),
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                Children = { name, desc },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Padding of 10 on the left, top and bottom, with 0 on the right.
            var imgPlusText = new StackLayout
            {
                Padding = new Thickness(10, 10, 0, 10),
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { photo, strLayout },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            View = imgPlusText;

        }

    }
}
