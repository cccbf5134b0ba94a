/*
 * Fixes the BS history wait windows at 30, 30 and 60 seconds and decides expiry against the
 * 60-second window.
 */
using System;

namespace Weldalio.Sdk.BsHistory
{
    public static class BsHistoryWaitWindow
    {
        public static readonly TimeSpan ForegroundWait =
            TimeSpan.FromSeconds(30);
        public static readonly TimeSpan PartialExtendWait =
            TimeSpan.FromSeconds(30);
        public static readonly TimeSpan LateReplyWindow =
            TimeSpan.FromSeconds(60);

        /// <summary>
        /// Exactly 60 seconds already expires; a wait that is still processing never expires,
        /// however long it has run.
        /// </summary>
        public static bool ShouldExpire(TimeSpan elapsed, bool processing)
        {
            return !processing && elapsed >= LateReplyWindow;
        }
    }
}
