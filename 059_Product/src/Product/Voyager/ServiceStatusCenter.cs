/*
 * Keeps the login flag and raises the login and market-change events. Each event is queued with
 * BeginInvoke on the WPF application dispatcher, so handlers run later on the UI thread and not on
 * the caller's thread.
 */
using Weldalio.Context;
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace Product.Voyager
{
    public class ServiceStatusCenter : IServiceStatusCenter
    {
        bool _isLoggedIn = false;
        public bool IsLoginSuccessed => _isLoggedIn;

        ConcurrentDictionary<string, bool> _marketInitialized = new ConcurrentDictionary<string, bool>();

        public event Action<IUserInfo> OnLoginSuccessed;

        public event Action<IUserInfo> OnLoggedOut;

        public event Action<string> OnMarketChanged;

        /// <summary>
        /// If Application.Current or its Dispatcher is null, the null-conditional call skips the
        /// event entirely and nothing is queued.
        /// </summary>
        public void RaiseMarketChangedEvent(string market)
        {
            Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
            {
                this.OnMarketChanged?.Invoke(market);
            }));
        }

        public void RaiseLoginSuccessedEvent()
        {
            // The flag is set before the event is queued, so IsLoginSuccessed already reads true
            // while handlers are still pending.
            _isLoggedIn = true;
            // The user info is read inside the queued delegate, so handlers get whatever context
            // is current when they run; this may be null.
            Application.Current?.Dispatcher?.BeginInvoke((Action)(()
                => this.OnLoginSuccessed?.Invoke(VoyagerApplication.WeldalioContext?.CurrentUserContext?.UserInfo)));
        }
    }
}
