/*
 * Declares a query returning the current orientation as a DeviceOrientations value.
 */
namespace quareTo.Extensions
{
    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();
    }
}
