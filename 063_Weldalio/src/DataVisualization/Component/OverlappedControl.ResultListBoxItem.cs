using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    public partial class OverlappedControl
    {
        public partial class ResultListBoxItem
        {
            /// <summary>
            /// A row of the overlay list (its constructor, for the two lists
            /// that make rows): the code and name (DisplayName, shown in the current language once loaded),
            /// whether the overlay holds for the current stock only or for the securities of its market
            /// (a same-market row starts on the second), and the delete icon at the right.
            /// </summary>
            public ResultListBoxItem(string code, Security se, string name, int ind, bool isSameMarketSecurity)
            {
                security = se;
                _name = name;
                index = ind;
                DisplayName = code + "  " + name;
                _isCurrentStock = !isSameMarketSecurity;

                _nameTextBlock = new TextBlock { MaxWidth = 120, TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
                _nameTextBlock.SetForegroundKey(BrushKeys.C2);
                string group = "overlap_scope_" + se + "_" + ind;
                currentStockRadioButton = new RadioButton { Content = "当前股票", GroupName = group, IsChecked = _isCurrentStock, VerticalAlignment = VerticalAlignment.Center };
                sameMarketSecuritiesRadioButton = new RadioButton { Content = "同市场", GroupName = group, IsChecked = !_isCurrentStock, VerticalAlignment = VerticalAlignment.Center };
                currentStockRadioButton.Checked += RadioButton_Checked;
                sameMarketSecuritiesRadioButton.Checked += RadioButton_Checked;
                btn_delete = new Label { Content = new WeldalioIcon("DrawingGroup.WhiteCircleMinus"), Width = 16, Height = 16 };

                var row = new DockPanel { Height = 22, LastChildFill = true };
                DockPanel.SetDock(btn_delete, Dock.Right);
                DockPanel.SetDock(sameMarketSecuritiesRadioButton, Dock.Right);
                DockPanel.SetDock(currentStockRadioButton, Dock.Right);
                row.Children.Add(btn_delete);
                row.Children.Add(sameMarketSecuritiesRadioButton);
                row.Children.Add(currentStockRadioButton);
                row.Children.Add(_nameTextBlock);
                Content = row;
                Loaded += ResultListBoxItem_Loaded;
            }
        }
    }
}
