using System.Collections.Generic;
using Weldalio.Sdk;

namespace Product.Voyager
{
    /// <summary>
    /// Stand-in: the link to the client's daemon program. The daemon (its window and the format of the
    /// instructions it sends through WM_COPYDATA) is not part of this code base, so no window is taken as
    /// the daemon's; what a daemon message would carry is kept as it came until the client closes, when
    /// <see cref="ClearCacheInstruction"/> drops it.
    /// </summary>
    public static class HxDaemonManager
    {
        private static readonly List<string> CachedInstructions = new List<string>();

        /// <summary>Whether a copy-data message came from the daemon's window: no daemon runs with this code base.</summary>
        public static bool IsHxdaemonWindow(int hWnd) => false;

        /// <summary>Keeps a daemon message's text until the client closes.</summary>
        public static void HandleHxdaemonMsg(CopyData.COPYDATASTRUCT_C_SHARP_EX data)
        {
            lock (CachedInstructions)
            {
                CachedInstructions.Add(data.lpData);
            }
        }

        /// <summary>Drops the kept daemon messages (at the client's exit).</summary>
        public static void ClearCacheInstruction()
        {
            lock (CachedInstructions)
            {
                CachedInstructions.Clear();
            }
        }
    }
}
