/*
 * Logs each uncaught Java-thread exception at assert and error level, then passes it on to the
 * default handler that was in place when this instance was built.
 */
using Android.OS;
using Android.Util;
using Java.Lang;

namespace quareTo.Droid
    {
    public class CustomExceptionHandler : Object, Thread.IUncaughtExceptionHandler
    {
        Thread.IUncaughtExceptionHandler _defaultUEH;

        public CustomExceptionHandler()
        {
            // Read in the constructor, so it holds the handler that was installed before this
            // instance replaces it.
            _defaultUEH = Thread.DefaultUncaughtExceptionHandler;
        }

        public void UncaughtException(Thread t, Throwable e)
        {
            Log.Wtf("al.solvavik.quareTo", e,  e.Message);
            Log.Error("al.solvavik.quareTo", e, e.Message);
            // When no earlier default existed, the exception is only logged.
            _defaultUEH?.UncaughtException(t, e);
        }
    }
}
