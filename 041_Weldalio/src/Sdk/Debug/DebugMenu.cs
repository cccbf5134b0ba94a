using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Debug
{
    /// <summary>
    /// The title bar's debug menu: it lists, for each quote
    /// page, the security the page last moved to, which the quote pages push with <see cref="PushTestEvent"/>.
    /// </summary>
    public class DebugMenu : ContextMenu
    {
        static readonly Dictionary<string, QuutationPageChangedEvent> LastEvents = new Dictionary<string, QuutationPageChangedEvent>();

        /// <summary>The button the menu opens from.</summary>
        public UIElement TargetButton
        {
            get { return PlacementTarget; }
            set { PlacementTarget = value; }
        }

        public DebugMenu()
        {
            SetResourceReference(FrameworkElement.StyleProperty, typeof(ContextMenu));
            Opened += (sender, e) => Refresh();
        }

        /// <summary>A quote page tells which security it now shows; the latest one of each page is kept.</summary>
        public static void PushTestEvent(string pageName, Core.Security security)
        {
            lock (LastEvents)
            {
                LastEvents[pageName ?? string.Empty] = new QuutationPageChangedEvent { PageName = pageName, TargetSecurity = security };
            }
        }

        void Refresh()
        {
            Items.Clear();
            List<QuutationPageChangedEvent> events;
            lock (LastEvents)
            {
                events = LastEvents.Values.OrderBy(x => x.PageName).ToList();
            }
            foreach (var item in events)
            {
                Items.Add(new MenuItem { Header = item.PageName + ": " + item.TargetSecurity, IsEnabled = false });
            }
        }
    }
}
