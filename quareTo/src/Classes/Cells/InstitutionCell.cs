/*
 * Builds a list row for an institution: a 16-unit arrow icon followed by the bound
 * InstitutionName, laid out horizontally with 15 units of left padding only. The name comes
 * one-way from the cell's binding context through a TextShortener built with 100. Its colour
 * follows the ListItemTextColor resource.
 */
using quareTo.Extensions;
using FFImageLoading.Cache;
using FFImageLoading.Forms;

using System;

using Xamarin.Forms;

using static quareTo.Classes.Util.Constants;

namespace quareTo.Classes.Cells
{

    public class InstitutionCell: ViewCell
    {
        public InstitutionCell()
        {
            // The fixed arrow image is kept in the disk cache for one day.
            var img = new CachedImage
            {
                HeightRequest = 16,
                WidthRequest = 16,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Transparent,
                CacheType = CacheType.Disk,
                CacheDuration = TimeSpan.FromDays(1),
                Source = "arrow"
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
            nameLabel.SetBinding(Label.TextProperty, new Binding("InstitutionName", BindingMode.OneWay,
                new TextShortener(100)));
            // A dynamic resource, unlike a plain value, updates the colour whenever the
            // ListItemTextColor resource is replaced, for example when the theme changes.
            nameLabel.SetDynamicResource(Label.TextColorProperty, "ListItemTextColor");

            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(15, 0, 0, 0),
                Children = { img, nameLabel }
            };

        }

    }
}
