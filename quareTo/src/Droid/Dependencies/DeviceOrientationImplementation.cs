/*
 * Reports portrait or landscape from the default display's rotation. 90 and 270 degrees map to
 * landscape, and 0 and 180 map to portrait. Rotation is counted from the display's natural
 * orientation.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using quareTo.Extensions;

[assembly: Xamarin.Forms.Dependency(typeof(quareTo.Droid.Dependencies.DeviceOrientationImplementation))]

namespace quareTo.Droid.Dependencies
{
    public class DeviceOrientationImplementation : IDeviceOrientation
    {
        public DeviceOrientations GetOrientation()
        {
            var windowManager = Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var rotation = windowManager.DefaultDisplay.Rotation;
            bool isLandscape = rotation == SurfaceOrientation.Rotation90 || rotation == SurfaceOrientation.Rotation270;

            if (!isLandscape)
                return DeviceOrientations.Portrait;
            else
                return DeviceOrientations.Landscape;
        }
    }
}
