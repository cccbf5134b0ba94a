/*
 * Forwards the static OldTheme.ThemeColorChanged event to weakly held listeners using WPF's
 * weak-event pattern. AddListener and RemoveListener go through one manager that is created and
 * registered on first access. The base class calls StartListening and StopListening to hook and
 * unhook the static event, and theme_changed redelivers each change.
 */
using System;
using System.Windows;

namespace Weldalio.UI
{
    public class ThemeColorEventMananger : WeakEventManager
    {
        public static void AddListener(object source, IWeakEventListener e)
        {
            CurrentManager.ProtectedAddListener(source, e);
        }
        public static void RemoveListener(object source, IWeakEventListener e)
        {
            CurrentManager.ProtectedRemoveListener(source, e);
        }
        internal static ThemeColorEventMananger CurrentManager
        {
            get
            {
                ThemeColorEventMananger manager = GetCurrentManager(typeof(ThemeColorEventMananger)) as ThemeColorEventMananger;

                if (manager == null)
                {
                    manager = new ThemeColorEventMananger();
                    SetCurrentManager(typeof(ThemeColorEventMananger), manager);
                }


                return manager;
            }
        }

        protected override void StartListening(object source)
        {
            OldTheme.ThemeColorChanged += theme_changed;
        }

        protected override void StopListening(object source)
        {
            OldTheme.ThemeColorChanged -= theme_changed;
        }

        internal void theme_changed(object o, EventArgs e)
        {
            // DeliverEvent only reaches listeners registered with this sender as their source, so
            // listeners must be added against OldTheme.current.
            this.DeliverEvent(OldTheme.current, e);
        }
    }
}
