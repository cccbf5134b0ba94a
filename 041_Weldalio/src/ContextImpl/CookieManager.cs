/*
 * Throttles and combines cookie refreshes for the official site. Each registered callback is
 * handled in one of three ways: it is refused because the last refresh is still recent, it joins a
 * refresh already running, or it starts a new refresh on the UI dispatcher. _isExecuting and
 * _callbacks are guarded by _lock, so any number of registrations share one refresh. Every waiting
 * callback then gets the same success flag when the refresh ends.
 */
using Weldalio.Sdk;
using Weldalio.Context;
using System.Collections.Generic;
using Weldalio.Util;
using System;

namespace Weldalio.ContextImpl
{
    internal class CookieManager : Singleton<CookieManager>, ICookieManager
    {
        private bool _isExecuting;
        private HashSet<Action<bool>> _callbacks = new HashSet<Action<bool>>();
        private readonly object _lock = new object();

        public string OfficialSiteCookies => Weldalio.Sdk.CookieManager.GetOfficialSiteCookie();

        public IReadOnlyCollection<string> OfficialSiteUrls => new List<string> { "portal.example", "hub.example", "search.example", "lookup.example", "query.example" };

        public void UnRegisterCookieUpdateExecution(Action<bool> callback)
        {
            lock (_lock)
            {
                _callbacks.Remove(callback);
            }
        }

        public bool RegisterCookieUpdateExecution(Action<bool> callback)
        {
            lock (_lock)
            {
                // How long a result stays fresh depends on whether it succeeded. A success 30
                // minutes ago is within one hour, so the call returns false and the callback is
                // not kept. A failure 15 minutes ago is past ten minutes, so a new refresh may
                // proceed.
                var elapsed = DateTime.Now - Weldalio.Sdk.CookieManager.UpdateTime;
                if ((Weldalio.Sdk.CookieManager.LastUpdateCookieSuccessed && elapsed < TimeSpan.FromHours(1)) || 
                    (!Weldalio.Sdk.CookieManager.LastUpdateCookieSuccessed && elapsed < TimeSpan.FromMinutes(10)))
                {
                    return false;
                }

                // Because _callbacks is a HashSet, the same delegate registered twice is called
                // only once.
                _callbacks.Add(callback);
                if (_isExecuting)
                    return true;
                _isExecuting = true;
            }

            // Invoke returns once the async lambda reaches its first await, so this method does
            // not wait for the refresh. The callbacks run afterwards on the dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(async () => {
                bool getCookieSuccess = await Weldalio.Sdk.CookieManager.DoCookieAndSet();

                List<Action<bool>> callbacksSnapshot;
                lock (_lock)
                {
                    // The callbacks are copied and cleared under the lock, then called outside it.
                    // A callback that registers again is therefore kept for a later round instead
                    // of being removed by this Clear.
                    callbacksSnapshot = new List<Action<bool>>(_callbacks);
                    _callbacks.Clear();
                    _isExecuting = false;
                }

                foreach (var cb in callbacksSnapshot)
                {
                    ExecuteCallback(cb, getCookieSuccess);
                }
            });
            return true;
        }

        private void ExecuteCallback(Action<bool> callback, bool getCookieSuccess)
        {
            callback.Invoke(getCookieSuccess);
        }
    }
}
