/*
 * Adds a context-menu entry that asks the future helper to show the price query for a security.
 * OnNotifyContextMenuOpening keeps the last selected security. On click, a null or bad security
 * ends the handler early. Otherwise the market and code go out as a ShowPriceQuery command through
 * ConsoleEvents.InvokeFutureHelper.
 */
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    public class InquiryMenu : MenuItem, IPaintGridMenuItem
    {
        private Security _selectedSecurity = Security.BadSecurity;
        private string _headerTextKey = "SecurityGrid.QueryPrice";

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set { _headerTextKey = value; this.SetHeaderText(value); }
        }

        public InquiryMenu()
        {
            HeaderTextKey = _headerTextKey;
            this.Click += InquiryMenu_Click;
        }

        public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
        {
            // With several rows selected, the last one in the list is queried. An empty list gives
            // null, which the click then checks with IsNullOrBad.
            _selectedSecurity = selectedSecurities.LastOrDefault();
        }

        private void InquiryMenu_Click(object sender, RoutedEventArgs e)
        {
            if (Security.IsNullOrBad(_selectedSecurity)) { return; }
            FutureHelperCommandArg arg = new FutureHelperCommandArg();
            arg.CommandType = FutureCommandType.SetJalsavanHelperText;
            arg.MessageType = CommandMessageType.ShowPriceQuery;
            // The message argument holds the market first, then the code, both as strings.
            arg.MessageArg = new string[] { _selectedSecurity.Market.ToString(), _selectedSecurity.Code.ToString() };
            ConsoleEvents.InvokeFutureHelper(arg);
        }
    }
}
