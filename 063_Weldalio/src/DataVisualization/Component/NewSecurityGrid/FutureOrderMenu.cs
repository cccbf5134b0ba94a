/*
 * Adds a context-menu entry that asks the future helper to show its order view for a security. The
 * security is captured as the first of the selection when the menu opens. On click, its market and
 * code are sent as strings in a FutureHelperCommandArg through ConsoleEvents.InvokeFutureHelper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Jalsavan.Sdk;
using Weldalio.Bratenor;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    internal class FutureOrderMenu : MenuItem, IPaintGridMenuItem
    {
        /// <summary>
        /// Holds BadSecurity until the first menu opening, so a click before then sends no command.
        /// </summary>
        private Security _selectedSecurity = Security.BadSecurity;
        private string _headerTextKey = "LeftListWidget.Order";
        public string HeaderTextKey
        {
            get
            {
                return _headerTextKey;
            }
            set
            {
                _headerTextKey = value;
                this.SetHeaderText(value);
            }
        }

        public FutureOrderMenu()
        {
            HeaderTextKey = _headerTextKey;
            Click += FutureOrderMenu_Click;
        }

        private void FutureOrderMenu_Click(object sender, RoutedEventArgs e)
        {
            if (!Security.IsNullOrBad(_selectedSecurity))
            {
                FutureHelperCommandArg arg = new FutureHelperCommandArg();
                arg.CommandType = FutureCommandType.SetJalsavanHelperText;
                arg.MessageType = CommandMessageType.ShowOrder;
                arg.MessageArg = new string[] { _selectedSecurity.Market.ToString(), _selectedSecurity.Code.ToString() };
                ConsoleEvents.InvokeFutureHelper(arg);
            }
            // This runs whether or not a command was sent, so a click without a valid security is
            // still reported.
            BratenorControl.SendActionInPage(24916, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "右键", "下单");
        }

        public void OnNotifyContextMenuOpening(List<Security> SelectedSecurities, Block block)
        {
            // This takes the first security, while the inquiry entries take the last. An empty
            // list gives null, which the click checks with IsNullOrBad.
            _selectedSecurity = SelectedSecurities.FirstOrDefault();
        }
    }
}
