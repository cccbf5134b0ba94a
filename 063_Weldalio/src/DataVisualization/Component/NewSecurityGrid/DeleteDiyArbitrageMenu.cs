/*
 * Adds a context-menu entry that deletes the selected custom arbitrage contracts.
 * OnNotifyContextMenuOpening stores the selection and collapses the entry when the selection is
 * empty. A click passes the whole stored list to
 * DiyArbitrageContractManager.DeleteDiyArbitrageRange and then reports the action through
 * BratenorControl.SendActionInPage.
 */
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    public class DeleteDiyArbitrageMenu : MenuItem, IPaintGridMenuItem
    {
        private string _headerTextKey = "DiyArbitrage.Delete";
        private List<Security> _selectedSecurities;

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set { _headerTextKey = value; this.SetHeaderText(value); }
        }

        public DeleteDiyArbitrageMenu()
        {
            HeaderTextKey = _headerTextKey;
            Click += DeleteDiyArbitrageMenu_Click;
        }

        private void DeleteDiyArbitrageMenu_Click(object sender, RoutedEventArgs e)
        {
            // With an empty stored list, nothing is deleted and nothing is reported.
            if (_selectedSecurities.Any())
            {
                DiyArbitrageContractManager.DeleteDiyArbitrageRange(_selectedSecurities);
                BratenorControl.SendActionInPage(
                    25147,
                    BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "自定义套利",
                    "删除");
            }
        }

        public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
        {
            _selectedSecurities = selectedSecurities;
            // The entry shows for any selection of one or more securities. For example, three
            // selected rows are all deleted by one click.
            Visibility = selectedSecurities.Any() ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
