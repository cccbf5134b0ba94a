/*
 * Awaits the flush delegate and only then runs the completion action, which, because of
 * ConfigureAwait(false), may run off the caller's synchronization context.
 */
using System;
using System.Threading.Tasks;

namespace Weldalio.Sdk.BsHistory
{
    internal static class BsHistoryCompletionSequence
    {
        public static async Task RunAsync(Func<Task> flushAsync, Action complete)
        {
            if (flushAsync == null)
                throw new ArgumentNullException(nameof(flushAsync));
            if (complete == null)
                throw new ArgumentNullException(nameof(complete));

            await flushAsync().ConfigureAwait(false);
            complete();
        }
    }
}
