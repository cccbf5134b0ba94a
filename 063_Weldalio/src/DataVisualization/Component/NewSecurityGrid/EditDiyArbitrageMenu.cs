/*
 * Adds a context-menu entry that opens the custom arbitrage edit window in Modify mode for a
 * single security. When the menu opens, the entry keeps the first selected security and is enabled
 * only for a non-empty selection. A click reports the action through
 * BratenorControl.SendActionInPage and then shows the edit window, owned by the window that hosts
 * this item.
 */
using Weldalio.BusinessModule;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk.DiyArbitrage;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    public class EditDiyArbitrageMenu : MenuItem, IPaintGridMenuItem
    {
        private Security _security;

        private string _headerTextKey = "DiyArbitrage.Modify";
        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set { _headerTextKey = value; this.SetHeaderText(value); }
        }

        public EditDiyArbitrageMenu()
        {
            HeaderTextKey = _headerTextKey;
            Click += EditDiyArbitrageMenu_Click;
        }

        private void EditDiyArbitrageMenu_Click(object sender, RoutedEventArgs e)
        {
            // The report is sent before the edit window is shown, so it goes out even if showing
            // the window fails.
            BratenorControl.SendActionInPage(
                25147,
                BratenorKeyInput.NoneKey,
                BratenorMouseInput.LeftButtonDown,
                "自定义套利",
                "编辑");
            DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(
                Window.GetWindow(this),
                DiyArbitrageOperation.Modify,
                _security);
        }

        public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
        {
            // An empty or null selection clears the stored security and disables the entry.
            if (selectedSecurities == null || !selectedSecurities.Any()) { _security = null; IsEnabled = false; return; }
            IsEnabled = true;
            // When several securities are selected, only the first is edited.
            _security = selectedSecurities.First();
        }
    }
}
