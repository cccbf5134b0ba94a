/*
 * Relays Theme's language and font-size changes to weak event listeners, so that subscribers can
 * be collected without unsubscribing. AddListener and RemoveListener go through one manager, which
 * is registered with WPF on first use. WPF calls StartListening and StopListening as listeners
 * appear and disappear, and they attach to and detach from Theme's static events. Each change is
 * delivered with Theme.ColorSchemes as the source, so only listeners added with that same list
 * object as source receive it.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI
{
    public class ThemeEventManager : WeakEventManager
    {
        public static void AddListener(object source, IWeakEventListener e)
        {
            CurrentManager.ProtectedAddListener(source, e);
        }

        public static void RemoveListener(object source, IWeakEventListener e)
        {
            CurrentManager.ProtectedRemoveListener(source, e);
        }

        internal static ThemeEventManager CurrentManager
        {
            get
            {
                // Returns the manager WPF already holds for this type, or creates and registers
                // one, so all calls share one instance.
                var manager = GetCurrentManager(typeof(ThemeEventManager)) as ThemeEventManager;
                if (manager != null)
                {
                    return manager;
                }

                manager = new ThemeEventManager();
                SetCurrentManager(typeof(ThemeEventManager), manager);
                return manager;
            }
        }

        protected override void StartListening(object source)
        {
            // Subscribes to the static Theme events whatever the source passed in.
            Theme.Languages.LanguageChanged += language_changed;
            Theme.Fonts.FontSizeChanged += fontsize_changed;
        }

        protected override void StopListening(object source)
        {
            Theme.Languages.LanguageChanged -= language_changed;
            Theme.Fonts.FontSizeChanged -= fontsize_changed;
        }

        internal void language_changed(string languageId)
        {
            ThemeLanguageEventArgs e = new ThemeLanguageEventArgs()
            {
                LanguageId = languageId
            };
            // Delivered with the current ColorSchemes list as the source. Init replaces that list,
            // so listeners registered against an earlier list object no longer match.
            this.DeliverEvent(Theme.ColorSchemes, e);
        }

        internal void fontsize_changed(double size)
        {
            // The family and weight are read when the size changes, so listeners get all three
            // font values in one event.
            ThemeFontEventArgs e = new ThemeFontEventArgs()
            {
                FontSize = size,
                FontFamily = Theme.Fonts.DefaultFontFamily,
                FontWeight = Theme.Fonts.FontWeight
            };
            this.DeliverEvent(Theme.ColorSchemes, e);
        }
    }
}
