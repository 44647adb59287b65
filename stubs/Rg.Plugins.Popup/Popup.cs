// Stand-in for Rg.Plugins.Popup: popup pages shown over the app's pages. The stack lives on the
// device's screen (Xamarin.Forms.Platform.Android.Platform.Popups), which shows them and sends
// their Appearing/Disappearing; animations are described but not played.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Screen = Xamarin.Forms.Platform.Android.Platform;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context context, Bundle bundle) => IsInitialized = true;
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation { }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }

        /// <summary>Not handled: the back button closes the popup.</summary>
        protected override bool OnBackButtonPressed() => false;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => Screen.Popups.OfType<PopupPage>().ToList();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            Screen.Popups.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (Screen.Popups.Count > 0)
                Screen.Popups.RemoveAt(Screen.Popups.Count - 1);
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
    }
}
