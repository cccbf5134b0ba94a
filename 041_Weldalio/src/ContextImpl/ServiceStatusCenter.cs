/*
 * Holds the login flag and raises login and market-change events on the WPF dispatcher via
 * BeginInvoke, so handlers run later on the UI thread, not inside the raising call. With no
 * current Application the events are not raised.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using Weldalio.Context;
using Weldalio.Sdk.Internals;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    public class ServiceStatusCenter : Singleton<ServiceStatusCenter>, IServiceStatusCenter
    {
        public bool IsLoginSuccessed => _isLoggedIn;

        public event Action<IUserInfo> OnLoginSuccessed;
        public event Action<IUserInfo> OnLoggedOut;

        private bool _isLoggedIn = false;
        private ConcurrentDictionary<string, bool> _marketInitialized = new ConcurrentDictionary<string, bool>();
        public event Action<string> OnMarketChanged;
        public void RaiseMarketChangedEvent(string market)
        {
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() => OnMarketChanged?.Invoke(market)));
        }

        public void RaiseLoginSuccessedEvent()
        {
            var user = Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IUserInfo>();
            // Set before queuing, so handlers already read IsLoginSuccessed as true.
            this._isLoggedIn = true;
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() => OnLoginSuccessed?.Invoke(user)));
        }
    }
}
