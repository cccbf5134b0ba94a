/*
 * Builds a one-row dock with a caption on the left followed by a caller-supplied ComboBox, filling
 * that ComboBox with one item per string and preselecting an entry.
 */
using System.Collections.Generic;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;
using System.Windows.Controls;
using System.Windows;

namespace Weldalio.Sdk.StockWarn.UI
{
    /// <summary>
    /// 通用指标类型下拉组合控件
    /// </summary>
    class StockWarnComboBoxPanel :DockPanel
    {
        internal StockWarnComboBoxPanel(List<string> comboBoxItems,ComboBox comboBox,string textName = "",int defaultSelectedIndex = 0)
        {
            TextBlock TextBlockBegin = new TextBlock()
            {
                Text = textName,
                Height = 25,
                Margin = new Thickness(10,0,0,0)
            };
            TextBlockBegin.SetForegroundKey("Brush.C2");

            // Items are appended, so a ComboBox that already has items keeps them ahead of the new
            // ones.
            foreach (var item in comboBoxItems)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.set_ui_text(item);
                comboBox.Items.Add(comboBoxItem);
            }

            // Set after the items are added so the index refers to them; the default 0 selects the
            // first string.
            comboBox.SelectedIndex = defaultSelectedIndex;

            DockPanel.SetDock(TextBlockBegin, Dock.Left);
            DockPanel.SetDock(comboBox, Dock.Left);
            this.Children.Add(TextBlockBegin);
            this.Children.Add(comboBox);
            this.Margin = new Thickness(0);


        }
    }

}
