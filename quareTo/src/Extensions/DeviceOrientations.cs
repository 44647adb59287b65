/*
 * Lists device orientations, with Undefined as the default zero value.
 */
namespace quareTo.Extensions
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }
}
