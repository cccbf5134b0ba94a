using System;
using System.Collections.Concurrent;

namespace Weldalio.Sdk.QuoteReplay
{
    /// <summary>
    /// Which windows show replayed quotes, and who in a window listens for it entering replay (the
    /// grids stop their live requests while their window replays). Nothing enters a window into
    /// replay, so every window reads as live and no listener is called.
    /// </summary>
    public static class QuoteReplayManager
    {
        private static readonly ConcurrentDictionary<string, int> ReplayingWindows = new ConcurrentDictionary<string, int>();

        private static readonly ConcurrentDictionary<string, Action<int>> EnterReplayHandlers = new ConcurrentDictionary<string, Action<int>>();

        /// <summary>Whether the window of that id shows replayed quotes.</summary>
        public static bool GetCurrentWindowReplayStatus(string windowId)
        {
            return !string.IsNullOrEmpty(windowId) && ReplayingWindows.ContainsKey(windowId);
        }

        /// <summary>Adds a listener for the window entering replay (the handler takes the replay behaviour).</summary>
        public static void SubscribeEnterReplayEvent(string windowId, Action<int> handler)
        {
            if (string.IsNullOrEmpty(windowId) || handler == null)
            {
                return;
            }
            EnterReplayHandlers.AddOrUpdate(windowId, handler, (id, handlers) => handlers + handler);
        }

        public static void UnsubscribeEnterReplayEvent(string windowId, Action<int> handler)
        {
            if (string.IsNullOrEmpty(windowId) || handler == null)
            {
                return;
            }
            EnterReplayHandlers.AddOrUpdate(windowId, id => null, (id, handlers) => handlers - handler);
        }
    }
}
