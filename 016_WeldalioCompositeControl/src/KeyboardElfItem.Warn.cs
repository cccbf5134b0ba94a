/*
 * Result row for the stock-alert search: the code, a name that can show a tooltip, and the market
 * text docked right, each at a fixed width. A left click is handed back to the owning StockWarn
 * control. KeyboardElfListBoxItem is an empty ListBoxItem subclass.
 */
using Weldalio.Sdk.Controls;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Jalsavan.Sdk;
using Weldalio.UI;
using Weldalio.Core;
using UserControl = System.Windows.Controls.UserControl;
using TextBlockExtension = Weldalio.UI.Controls.TextBlockExtension;

namespace Weldalio.CompositeControl
{
    public class WarnKeyboardElfItem : UserControl
    {
        TextBlock code_text = new TextBlock { Width = 64 };
        /// <summary>
        /// Frozen and static, so every row's market text shares one brush.
        /// </summary>
        internal static Brush market_brush = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255));

        ShowTipTextBlock name_text = new ShowTipTextBlock { Width = 90 };
        public TextBlock market_text = new TextBlock { Foreground = market_brush, Width = 45 };

        CodeListItem _code_item;

        DockPanel format_panel = new DockPanel{LastChildFill=false};
        public static double RowHight = 20;
        public WarnKeyboardElfItem(StockWarn parent_control)
        {
            this.Padding = new Thickness(2, 2, 0, 0);

            DockPanel.SetDock(code_text, Dock.Left);
            format_panel.Children.Add(code_text);

            DockPanel.SetDock(name_text, Dock.Left);
            format_panel.Children.Add(name_text);

            DockPanel.SetDock(market_text, Dock.Right);
            format_panel.Children.Add(market_text);

            this.Content = format_panel;
            // The row passes itself so the parent can read its code_item.
            this.MouseLeftButtonDown += (sender,e)=> parent_control.on_result_item_click(this);
        }
        public CodeListItem code_item
        {
            get
            {
                return _code_item;
            }
            set
            {
                _code_item = value;

                // Only display strings are copied; the item itself is kept for the parent's click
                // handler.
                code_text.Text = value.code_display;
                name_text.Text = value.name;
                market_text.Text = value.market_display;

            }
        }
    }

    public class KeyboardElfListBoxItem : ListBoxItem
    {
        public KeyboardElfListBoxItem()
        {
        }
    }
}
