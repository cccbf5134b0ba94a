/*
 * Displays one search-result row with code, name and market text in a dock panel, and reports left
 * clicks back to the owning filter widget. The constructor builds the row empty, and assigning
 * code_item fills in its three texts. Children are added in dock order, so code and name pack from
 * the left.
 */
#region 

using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Weldalio.Widgets
{
    public class BigTransactionFilterKeyboardElfItem : UserControl
    {
        #region    Public Methods
        public BigTransactionFilterKeyboardElfItem(FuturesFilterWidget parent_control)
        {
            Padding = new Thickness(2, 2, 0, 0);

            DockPanel.SetDock(code_text, Dock.Left);
            format_panel.Children.Add(code_text);

            DockPanel.SetDock(name_text, Dock.Left);
            format_panel.Children.Add(name_text);

            // The market text is docked right and LastChildFill is off, so it sits at the far edge
            // instead of stretching into the space left by code and name.
            DockPanel.SetDock(market_text, Dock.Right);
            market_text.SetForegroundKey(BrushKeys.C4);
            format_panel.Children.Add(market_text);

            Content = format_panel;
            // The handler passes the row itself to the parent.
            MouseLeftButtonDown += (sender, e) => { parent_control.on_result_item_click(this); };
        }
        #endregion

        #region    Variables / Constants
        public CodeListItem code_item
        {
            get
            {
                return _code_item;
            }
            set
            {
                // The backing field is stored first, then each text block is refreshed from the
                // item, with the name passed through the current-language lookup.
                _code_item = value;
                code_text.Text = value.code_display;
                name_text.Text = Theme.Languages.GetCurrentLanguageText(value.name, true);
                market_text.Text = value.market_display;
            }
        }

        public static double RowHight = 20;

        private CodeListItem _code_item;
        private TextBlock code_text = new TextBlock() { Width = 64 };
        private ShowTipTextBlock name_text = new ShowTipTextBlock() { Width = 90 };
        public TextBlock market_text = new TextBlock() { Width = 45 };
        private DockPanel format_panel = new DockPanel() { LastChildFill = false }; 
        #endregion
    }
}
