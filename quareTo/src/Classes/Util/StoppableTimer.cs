/*
 * Wraps Device.StartTimer so a timer can be stopped. Each tick first checks the cancellation
 * source captured at Start, then runs the callback, and a false return from the callback also ends
 * the timer.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace quareTo.Classes.Util
{
    public class StoppableTimer
    {
        readonly TimeSpan timespan;
        readonly Func<bool> callback;
        CancellationTokenSource cancellation;

        public StoppableTimer(TimeSpan timespan, Func<bool> callback)
        {
            this.timespan = timespan;
            this.callback = callback;
            this.cancellation = new CancellationTokenSource();
        }

        public void Start()
        {
            var cts = this.cancellation; // safe copy
            Device.StartTimer(this.timespan, () =>
            {
                return !cts.IsCancellationRequested && callback.Invoke();
            });
        }

        public void Stop()
        {
            // Cancels the source captured by every Start since the previous Stop; later Starts
            // capture the fresh one.
            Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource()).Cancel();
        }
        public void Dispose()
        {
        }
    }

  
}
