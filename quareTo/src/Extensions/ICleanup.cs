/*
 * Declares a single parameterless cleanup hook for implementing types.
 */
namespace quareTo.Extensions
{
    public interface ICleanup
    {
        void Cleanup();
    }
}
