/*
 * Full-screen loading overlay: a half-transparent grey backdrop plus a centred rounded card
 * holding a text label above an activity indicator. The view, backdrop, card and indicator bind
 * their visibility one-way to IsLoading on one private SpinnerStatus object, and the indicator's
 * running state is bound to the same flag. On and Off flip that flag. SpinnerStatus raises
 * PropertyChanged only when the value really changes, so every bound element updates together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
namespace quareTo.Views
{
    public class SpinnerView : AbsoluteLayout
    {
        /// <summary>
        /// The single binding source shared by this view and its children; it starts with IsLoading
        /// false, so the overlay begins hidden.
        /// </summary>
        SpinnerStatus _status { get; set; }
        public SpinnerView() 
        {
            _status= new SpinnerStatus();
            var greyColor = Color.FromHex("#A0A0A0");
            BackgroundColor = Color.Transparent;
            Opacity = 1;
            Padding = new Thickness(0, 0, 0, 0);
            Margin = new Thickness(0, 0, 0, 0);
            // All flags make the rectangle proportional, so (0, 0, 1, 1) covers the whole parent
            // when the parent is an AbsoluteLayout.
            SetLayoutFlags(this, AbsoluteLayoutFlags.All);
            SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));
            // nameof yields the path "IsLoading", which resolves against the BindingContext set on
            // the next line.
            SetBinding(IsVisibleProperty, new Binding(nameof(_status.IsLoading), BindingMode.OneWay));
            BindingContext = _status;

            var backdrop = new ContentView()
            {
                BackgroundColor = greyColor,
                Opacity = 0.5,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
            };
            SetLayoutFlags(backdrop, AbsoluteLayoutFlags.All);
            SetLayoutBounds(backdrop, new Rectangle(0, 0, 1, 1));
            backdrop.SetBinding(IsVisibleProperty, new Binding(nameof(_status.IsLoading), BindingMode.OneWay));
            backdrop.BindingContext = _status;
            var descriptionLabel = new Label()
            {
                Text = "Ju lutemi prisni...",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 20,
                Opacity = 1,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.Black
            };
            var loadingIndicator = new ActivityIndicator
            {
                BackgroundColor = Color.Transparent,
                Color = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Opacity = 1,
                MinimumWidthRequest = 50,
                MinimumHeightRequest = 50
            };
            // Binding IsRunning as well as visibility means the indicator stops animating whenever
            // loading is off.
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(_status.IsLoading), BindingMode.OneWay));
            loadingIndicator.SetBinding(IsVisibleProperty, new Binding(nameof(_status.IsLoading), BindingMode.OneWay));
            loadingIndicator.BindingContext = _status;


            var container = new StackLayout()
            {
                Children = { descriptionLabel, loadingIndicator },
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Opacity = 1,
                BackgroundColor = Color.Transparent,
                Spacing = 5,
            };



            var card = new Frame
            {
                CornerRadius = 12,
                HasShadow = true,
                BorderColor = greyColor,
                Opacity = 1,
                Content = container,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 260,
            };
            SetLayoutFlags(card, AbsoluteLayoutFlags.All);
            // Proportional bounds centre the card at (0.5, 0.5) and size it to 80% of the layout's
            // width and 50% of its height.
            SetLayoutBounds(card, new Rectangle(0.5, 0.5, 0.8, 0.5));
            card.SetBinding(IsVisibleProperty, new Binding(nameof(_status.IsLoading), BindingMode.OneWay));
            card.BindingContext = _status;

            // The backdrop is added first, so the card is drawn over it.
            Children.Add(backdrop);
            Children.Add(card);
        }
        public void On() => _status.On();
        public void Off() => _status.Off();
        /// <summary>
        /// Reads the flag directly, reflecting the last On or Off call.
        /// </summary>
        public bool IsRunning() => _status.IsLoading;

        class SpinnerStatus : INotifyPropertyChanged
        {
            bool _isLoading;
            public bool IsLoading
            {
                get => _isLoading;
                set
                {
                    SetProperty(ref _isLoading, value);
                }
            }

            public SpinnerStatus()
            {
                // Loading starts off, matching the hidden initial state of the overlay.
                _isLoading = false;
            }
            public void On()
            {
                IsLoading = true;
            }
            public void Off()
            {
                IsLoading = false;
            }

            protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
            {
                // Setting an equal value returns false without raising PropertyChanged, so
                // repeated On calls cause no binding updates.
                if (EqualityComparer<T>.Default.Equals(backingStore, value))
                    return false;
                backingStore = value;
                // The optional callback runs after the new value is stored and before listeners
                // are notified.
                onChanged?.Invoke();
                OnPropertyChanged(propertyName);
                return true;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// CallerMemberName supplies the calling property's name, so IsLoading's setter raises
            /// the event for "IsLoading".
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "") =>
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
