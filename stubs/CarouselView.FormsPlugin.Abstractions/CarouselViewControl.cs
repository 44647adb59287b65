// Stand-in for CarouselView.FormsPlugin: a carousel of views (ItemsSource) showing one at a time, the
// one at Position; each item shown (the first one and each swipe) raises PositionSelected.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation { Horizontal, Vertical }

    public enum IndicatorsShape { Circle, Square }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public static class EnumerableExtensions
    {
        public static int GetCount(this IEnumerable source) => source.Cast<object>().Count();
    }

    /// <summary>The current item is the carousel's content, so it is laid out and shown like any child view.</summary>
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CarouselViewControl)b).Show());
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).Show());
        public static readonly BindableProperty IndicatorsTintColorProperty = BindableProperty.Create(nameof(IndicatorsTintColor), typeof(Color), typeof(CarouselViewControl), Color.Silver);
        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty = BindableProperty.Create(nameof(CurrentPageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), Color.Gray);

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Color IndicatorsTintColor { get => (Color)GetValue(IndicatorsTintColorProperty); set => SetValue(IndicatorsTintColorProperty, value); }
        public Color CurrentPageIndicatorTintColor { get => (Color)GetValue(CurrentPageIndicatorTintColorProperty); set => SetValue(CurrentPageIndicatorTintColorProperty, value); }
        public bool ShowIndicators { get; set; }
        public CarouselViewOrientation Orientation { get; set; }
        public int InterPageSpacing { get; set; }
        public bool IsSwipeEnabled { get; set; } = true;
        public IndicatorsShape IndicatorsShape { get; set; }

        /// <summary>The user swipes to the next item (or back to the previous one).</summary>
        public bool Swipe(bool forward = true)
        {
            var next = Position + (forward ? 1 : -1);
            if (!IsSwipeEnabled || ItemsSource == null || next < 0 || next >= ItemsSource.GetCount())
                return false;
            Position = next;
            return true;
        }

        /// <summary>Each item that comes into view, the first one included, is reported as selected.</summary>
        void Show()
        {
            Content = ItemsSource?.Cast<object>().ElementAtOrDefault(Position) as View;
            if (Content != null)
                PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = Position });
        }
    }
}

namespace CarouselView.FormsPlugin.Droid
{
    public static class CarouselViewRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}
