/*
 * Adds a context-menu entry that asks the future helper to show the price query record for a
 * security. OnNotifyContextMenuOpening keeps the last selected security. A click with a null or
 * bad security does nothing. Otherwise the market and code are sent as a ShowPriceQueryRecord
 * command through ConsoleEvents.InvokeFutureHelper.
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
    public class InquiryRecordMenu : MenuItem, IPaintGridMenuItem
    {
        private Security _selectedSecurity = Security.BadSecurity;
        private string _headerTextKey = "SecurityGrid.QueryPriceRecord";

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set { _headerTextKey = value; this.SetHeaderText(value); }
        }

        public InquiryRecordMenu()
        {
            HeaderTextKey = _headerTextKey;
            this.Click += InquiryRecordMenu_Click;
        }

        public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
        {
            // An empty selection gives null here, and the click handler then returns early.
            _selectedSecurity = selectedSecurities.LastOrDefault();
        }

        private void InquiryRecordMenu_Click(object sender, RoutedEventArgs e)
        {
            if (Security.IsNullOrBad(_selectedSecurity)) { return; }
            FutureHelperCommandArg arg = new FutureHelperCommandArg();
            arg.CommandType = FutureCommandType.SetJalsavanHelperText;
            // This message type is the only difference from InquiryMenu's handler; the arguments
            // are built the same way.
            arg.MessageType = CommandMessageType.ShowPriceQueryRecord;
            arg.MessageArg = new string[] { _selectedSecurity.Market.ToString(), _selectedSecurity.Code.ToString() };
            ConsoleEvents.InvokeFutureHelper(arg);
        }
    }
}
