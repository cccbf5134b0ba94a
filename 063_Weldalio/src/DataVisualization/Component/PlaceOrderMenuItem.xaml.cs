/*
 * Adds an order entry to the context menu, shown only for China futures or pro-order option
 * markets other than ShangHaiGold. A click sends a shell trading command carrying the stored
 * market and code through future_helper_command, with the main window as target.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.DataModel.Business;

namespace Weldalio.DataVisualization.Component
{
    public class PlaceOrderMenuItem : MenuItem, IMenuItem
    {
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            // Example: a ShangHaiGold security stays collapsed even when it passes the market
            // test.
            if (security.Market.IsChinaFutures() || security.Market.IsProOrderOption())
            {
                if (security.Market != Markets.ShangHaiGold)
                {
                    Visibility = Visibility.Visible;
                    return;
                }
            }
            Visibility = Visibility.Collapsed;
        }

        public Security security { get; set; } = Security.BadSecurity;
        private string _HeaderTextKey = "LeftListWidget.Order";

        public PlaceOrderMenuItem()
        {
            HeaderTextKey = _HeaderTextKey;
            Click += PlaceOrderMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        /// <summary>
        /// The click does not re-check the security; it sends whatever security was stored at the
        /// last menu opening.
        /// </summary>
        private void PlaceOrderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FutureHelperCommandArg arg = new FutureHelperCommandArg();
            arg.CommandType = FutureCommandType.shell;
            arg.MessageType = CommandMessageType.trading_command;

            // The command argument is two strings, market first and then code.
            arg.MessageArg = new string[] { security.Market.ToString(), security.Code.ToString() };
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);
        }
    }
}
