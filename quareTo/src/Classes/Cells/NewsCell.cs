/*
 * Builds a news row: a 16-unit arrow icon followed by the bound NewsTitle, which passes through a
 * TextShortener built with 100 and takes its colour from the ListItemTextColor resource. The class
 * has no access modifier, so it is visible only inside its assembly.
 */
using System;
using quareTo.Classes.Util;
using quareTo.Extensions;

using FFImageLoading.Cache;
using FFImageLoading.Forms;

using Xamarin.Forms;


namespace quareTo.Classes.Cells
{
    class NewsCell : ViewCell
    {
        static readonly int photoSize = 50;
        static readonly int viewCellPadding = 15;
        public NewsCell()
        {
            // The row height is 50 + 15 * 2 = 80, which leaves room for content 50 high between
            // the 15-unit padding above and below.
            Height = photoSize + (viewCellPadding * 2);

            // Like the institution row's arrow, this image is kept in the disk cache for one day.
            var img = new CachedImage
            {
                HeightRequest = 16,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFill,
                Scale = 1,
                CacheType = CacheType.Disk,
                CacheDuration = TimeSpan.FromDays(1),
                Source = "arrow"
            };

            var titleLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                FontSize = 16,
                FontFamily = Constants.DefaultLabelFontFamily
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("NewsTitle", BindingMode.OneWay, new TextShortener(100)));
            titleLabel.SetDynamicResource(Label.TextColorProperty, "ListItemTextColor");

            // The int padding converts to a Thickness of 15 on all four sides, the same padding
            // the height calculation above allows for.
            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Padding = viewCellPadding,
                Children = { img, titleLabel }
            };

        }
    }
}
