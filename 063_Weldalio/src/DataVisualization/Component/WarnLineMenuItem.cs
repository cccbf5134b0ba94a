/*
 * A context-menu item that shows and toggles the shared HideWarningLine flag on
 * DrawLineTools_instance.instance. When the menu opens, the item is checked if warning lines are
 * not hidden; each click inverts the flag.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows;
using Weldalio.Common;

namespace Weldalio.DataVisualization.Component
{
    public class WarnLineMenuItem : System.Windows.Controls.MenuItem, IMenuItem
    {
        /// <summary>
        /// Every assignment also updates the displayed header through set_header_text.
        /// </summary>
        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }
        public Security security
        {
            get { return _security; }
            set { _security = value; }
        }

        private string _HeaderTextKey = "Charting.WarnLine";
        private Security _security = Security.BadSecurity;
        public WarnLineMenuItem()
        {
            // Assigning the field back through the property runs the setter, so the header is
            // filled in when the item is constructed.
            HeaderTextKey = _HeaderTextKey;
            this.Click += new RoutedEventHandler(WarnLineMenuItem_Click);
            // Uses the style resource keyed by the MenuItem type.
            this.SetResourceReference(System.Windows.Controls.MenuItem.StyleProperty, typeof(System.Windows.Controls.MenuItem));
        }


        /// <summary>
        /// This stores the security and ignores period. The check mark is the inverse of
        /// HideWarningLine.
        /// </summary>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            this.IsChecked = !DrawLineTools_instance.instance.HideWarningLine;          
        }
        private void WarnLineMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DrawLineTools_instance.instance.HideWarningLine = !DrawLineTools_instance.instance.HideWarningLine;
        }
    }
}
