using System;
using System.Threading;

namespace UnityThreading {
    /// <summary>
    /// Adds extension methods of the <see cref="ManualResetEvent"/> and time span handling.
    /// </summary>
    public static class WaitOneExtension {

        /// <summary>
        /// Waits for a signal from another thread for at most the specified number of milliseconds.
        /// </summary>
        /// <param name="that">The reset event instance to wait on.</param>
        /// <param name="ms">The milliseconds to wait for a signal.</param>
        /// <returns><see langword="true"/>, if the reset event received a signal within the timeout;<br/><see langword="false"/>, otherwise.</returns>
        public static bool InterWaitOne(this ManualResetEvent that, Int32 ms)
        {
            // The second argument is exitContext; false means no synchronization domain is exited
            // before the wait. The two-argument overload is used because .NET Framework 3.5 has no
            // WaitOne(int) overload, so this also builds on older Mono profiles.
            return that.WaitOne(
                ms,
                false
            );
        }

        /// <summary>
        /// Waits for a signal from another thread for at most the specified duration.
        /// </summary>
        /// <param name="that">The reset event instance to wait on.</param>
        /// <param name="duration">The duration to wait for a signal.</param>
        /// <returns><see langword="true"/>, if the reset event received a signal within the timeout;<br/><see langword="false"/>, otherwise.</returns>
        public static bool InterWaitOne(this ManualResetEvent that, TimeSpan duration)
        {
            // A duration that is negative and not -1 ms, or one above Int32.MaxValue milliseconds,
            // throws ArgumentOutOfRangeException.
            return that.WaitOne(
                duration,
                false
            );
        }

    } // WaitOneExtension
}
