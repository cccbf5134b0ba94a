using System;
using System.Collections.Generic;
using System.Threading;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Merges bursts of refresh requests (quote pushes, layout edits, paging) so that the work runs
    /// once per burst instead of once per request.
    /// </summary>
    public static class RefreshWithoutLagging
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<object, Timer> Pending = new Dictionary<object, Timer>();
        private static readonly Dictionary<object, Delegate> Actions = new Dictionary<object, Delegate>();

        /// <summary>
        /// Runs the action once, <paramref name="milliseconds"/> after the first request of a burst;
        /// the requests made while it waits are merged into that run. With
        /// <paramref name="immediate"/> the first request of a burst runs at once and the merged
        /// ones run once at the end of the wait.
        /// </summary>
        public static void ExecuteCurrent(Action action, int milliseconds, bool immediate)
        {
            if (action == null) return;
            bool runNow = false;
            lock (Gate)
            {
                if (Pending.ContainsKey(action))
                {
                    Actions[action] = action;
                    return;
                }
                if (immediate) runNow = true; else Actions[action] = action;
                Pending[action] = new Timer(_ => Fire(action), null, Math.Max(0, milliseconds), Timeout.Infinite);
            }
            if (runNow) action();
        }

        /// <summary>
        /// Runs the latest action handed in for <paramref name="owner"/> once no new request has come
        /// for <paramref name="milliseconds"/>; each request restarts the wait.
        /// </summary>
        public static void ExecuteLatest<T>(Action<T> action, T owner, int milliseconds)
        {
            if (action == null || owner == null) return;
            lock (Gate)
            {
                Actions[owner] = (Action)(() => action(owner));
                if (Pending.TryGetValue(owner, out var timer))
                    timer.Change(Math.Max(0, milliseconds), Timeout.Infinite);
                else
                    Pending[owner] = new Timer(_ => Fire(owner), null, Math.Max(0, milliseconds), Timeout.Infinite);
            }
        }

        private static void Fire(object key)
        {
            Delegate work;
            lock (Gate)
            {
                if (Pending.TryGetValue(key, out var timer))
                {
                    timer.Dispose();
                    Pending.Remove(key);
                }
                Actions.TryGetValue(key, out work);
                Actions.Remove(key);
            }
            try
            {
                (work as Action)?.Invoke();
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(e.ToString());
            }
        }
    }
}
