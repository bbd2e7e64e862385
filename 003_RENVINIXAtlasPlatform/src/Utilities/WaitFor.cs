/*
 * Polls a predicate on the thread pool until it returns true or a timeout elapses, giving true on
 * success and false on timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.Utilities
{
    internal static class WaitFor
    {
        #region Public

        /// <summary>
        /// Times are in milliseconds, so the defaults check every 10 ms for up to 500 ms. The
        /// predicate is checked before the first delay, so a condition that is already true returns
        /// at once.
        /// </summary>
        public static async Task<bool> Condition(Func<bool> predicate, int timeOut = 500, int testInterval = 10)
        {
            using (var tokenSource = new CancellationTokenSource())
            {
                tokenSource.CancelAfter(timeOut);

                var token = tokenSource.Token;

                try
                {
                    return await Task.Run(async () =>
                    {
                        while (true)
                        {
                            if (predicate())
                            {
                                return true;
                            }

                            await Task.Delay(testInterval, token);
                        }
                    }, token);
                }
                catch (TaskCanceledException)
                {
                    // Once the timeout fires, the cancelled delay or Task.Run throws
                    // TaskCanceledException, which becomes the false result; exceptions from the
                    // predicate are not caught.
                    return false;
                }
            }
        }

        #endregion
    }
}
