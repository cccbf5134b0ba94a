/*
 * A context-menu item whose click runs the warn-line routed command, passing a null parameter and
 * targeting the main window; opening the menu only records the security.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class DrawLineWarnMenuItem : MenuItem, IMenuItem
    {
        #region fields

        private string _HeaderTextKey = "Charting.DrawLineWarn";

        #endregion

        public Security security { get; set; } = Security.BadSecurity;

        public DrawLineWarnMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += DrawLineWarnMenuItem_Click;
            this.SetResourceReference(MenuItem.StyleProperty, typeof(MenuItem));
        }

        /// <summary>
        /// The command object is cast to RoutedCommand so it can be executed against an explicit
        /// target; the cast throws at run time if it holds another command type.
        /// </summary>
        private void DrawLineWarnMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ((RoutedCommand)ConsoleCommands.notify_warnline_command.command).Execute(null, Application.Current.MainWindow);
        }

        #region IMenuItem 实现

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
        }

        #endregion
    }
}
