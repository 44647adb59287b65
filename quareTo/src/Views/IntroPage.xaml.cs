/*
 * Builds the intro carousel's slides, records which positions the user has viewed, and stores an
 * "allSlidesShown" flag in LocalCache once the number of distinct visited positions matches the
 * slide count. The slide list is built in the constructor and again whenever OnSizeAllocated sees
 * the device orientation change. Each rebuild first calls Cleanup on old slides that implement
 * ICleanup, and the orientation path restores the carousel position afterwards.
 */
using CarouselView.FormsPlugin.Abstractions;
using quareTo.Extensions;
using quareTo.Services;
using FFImageLoading.Forms;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace quareTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : ContentPage, ICleanup
    {
        /// <summary>
        /// Holds every selected position in order, repeats included; only the distinct values are
        /// counted when deciding whether all slides were seen.
        /// </summary>
        readonly List<int> visitedPositions = new List<int>();
        readonly bool showAllSlides;

        DeviceOrientations orientation;

        public IntroPage()
        {
            InitializeComponent();
            CreateAndShowSlides();
        }

        async private void Carousel_PositionSelected(object sender, PositionSelectedEventArgs e)
        {
            visitedPositions.Add(e.NewValue);
            // With three slides, selecting 0, 1, 0 and then 2 gives three distinct positions,
            // which matches the count and stores the flag.
            if (visitedPositions.Distinct().Count() == carousel.ItemsSource.GetCount())
            {
                await LocalCache.AddAsync("allSlidesShown", true);
                // Detaching the handler after the flag is stored stops further list growth and
                // repeated cache writes.
                carousel.PositionSelected -= Carousel_PositionSelected;
            }
        }

        private void CreateAndShowSlides()
        {
            // ItemsSource can be null before any slide list is assigned, so the cleanup pass is
            // skipped in that case.
            if (carousel.ItemsSource != null)
            {
                foreach (var item in carousel.ItemsSource)
                {
                    if (item is ICleanup)
                    {
                        (item as ICleanup).Cleanup();
                    }
                }
            }
            // Capacity 1 fits the login slide alone; the list grows when the two image slides are
            // added.
            var slides = new List<View>(1);
            if (showAllSlides)
            {
                // The negative right margin stretches this image 2 units past its right edge, and
                // the next image does the same on its left.
                slides.Add(new CachedImage() {
                    Source = "IntroTwo",
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0,0,-2,0)
                }
                );
                slides.Add(new CachedImage()
                {
                    Source = "IntroThree",
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(-2, 0, 0, 0)
                }
                );
            }
            // The login slide is added last, so it is always the final carousel position.
            slides.Add(new Slides.LoginSlideView()
            {
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand                
            }
            );
            carousel.ItemsSource = slides;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            var newOrientation = DependencyService.Get<IDeviceOrientation>().GetOrientation();
            // The first allocation only records the orientation, so the slides built in the
            // constructor are not rebuilt on first layout.
            if (orientation == DeviceOrientations.Undefined)
            {
                orientation = newOrientation; //do not redraw
                return;
            }
            if (!newOrientation.Equals(orientation))
            {
                orientation = newOrientation;
                // The position is read before rebuilding and written back afterwards, so the user
                // stays on the same slide index after rotation.
                var lastPosition = carousel.Position;
                CreateAndShowSlides();
                carousel.Position = lastPosition;
            }
        }

        void ICleanup.Cleanup()
        {
            foreach (var item in carousel.ItemsSource)
            {
                if (item is ICleanup)
                {
                    (item as ICleanup).Cleanup();
                }
            }
        }
    }
}
