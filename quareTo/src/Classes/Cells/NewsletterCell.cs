/*
 * Builds a newsletter row: a 16-unit bullet_list icon beside the bound NewsLetterName. The name
 * passes through a TextShortener built with 100 and takes its colour from the ListItemTextColor
 * resource.
 */
using quareTo.Extensions;
using FFImageLoading.Forms;
using Xamarin.Forms;
using static quareTo.Classes.Util.Constants;

namespace quareTo.Classes.Cells
{

    public class NewsletterCell : ViewCell
    {
        public NewsletterCell()
        {
            // AspectFit keeps the whole icon visible inside the 16-by-16 box. No cache settings
            // are given, so the image library's defaults apply.
            var img = new CachedImage
            {
                HeightRequest = 16,
                WidthRequest = 16,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                Source = "bullet_list"
            };

            var nameLabel = new Label
            {
                FontSize = 16,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = DefaultLabelFontFamily
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("NewsLetterName", BindingMode.OneWay,
                new TextShortener(100)));
            nameLabel.SetDynamicResource(Label.TextColorProperty, "ListItemTextColor");

            // Padding is 15 on the left, 5 on top, 10 on the right and 10 at the bottom, so the
            // row gets more space below its content than above it.
            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(15, 5, 10, 10),
                Children = { img, nameLabel }
            };
        }
    }
}
