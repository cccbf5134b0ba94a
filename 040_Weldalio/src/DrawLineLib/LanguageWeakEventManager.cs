using System;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Hands the theme's language changes to handlers that it holds weakly, so a draw-line control
    /// that registers does not stay alive for the application's lifetime.
    /// </summary>
    public class LanguageWeakEventManager : WeakEventManager
    {
        public static void AddLanguageChangedHandler(EventHandler<ThemeLanguageEventArgs> handler)
        {
            CurrentManager.ProtectedAddHandler(Theme.Languages, handler);
        }

        private static LanguageWeakEventManager CurrentManager
        {
            get
            {
                var manager = GetCurrentManager(typeof(LanguageWeakEventManager)) as LanguageWeakEventManager;
                if (manager == null)
                {
                    manager = new LanguageWeakEventManager();
                    SetCurrentManager(typeof(LanguageWeakEventManager), manager);
                }
                return manager;
            }
        }

        protected override ListenerList NewListenerList() => new ListenerList<ThemeLanguageEventArgs>();

        protected override void StartListening(object source) => ((LanguageControler)source).LanguageChanged += OnLanguageChanged;

        protected override void StopListening(object source) => ((LanguageControler)source).LanguageChanged -= OnLanguageChanged;

        private void OnLanguageChanged(string lang_id)
        {
            DeliverEvent(Theme.Languages, new ThemeLanguageEventArgs { LanguageId = lang_id });
        }
    }
}
