/*
 * Shows one clickable row with a security's code, name and market in a docked panel. The code and
 * name are fixed-width and docked left, and the market sits at the right. Assigning code_item
 * copies that item's display fields into the three text blocks. A left click raises ClickHandler
 * with a Security built from the item's market_str and code.
 */
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;


namespace Weldalio.CompositeControl
{
    public class KeyboardElfItem : UserControl
    {
        private CodeListItem _code_item;

        public event Update ClickHandler;
        public delegate void Update(Security value);

        TextBlock code_text = new TextBlock() { Width = 64 };
        ShowTipTextBlock name_text = new ShowTipTextBlock() { Width = 90 };
        public TextBlock market_text = new TextBlock() { Foreground = market_brush, Width = 45 };
        /// <summary>
        /// LastChildFill is off so market_text, the last child, keeps its 45 width at the right
        /// edge instead of stretching over the gap.
        /// </summary>
        DockPanel format_panel = new DockPanel() { LastChildFill = false };
        public static double RowHight = 20;
        public KeyboardElfItem()
        {
            Padding = new Thickness(2, 2, 0, 0);
            DockPanel.SetDock(code_text, Dock.Left);
            format_panel.Children.Add(code_text);
            DockPanel.SetDock(name_text, Dock.Left);
            format_panel.Children.Add(name_text);
            DockPanel.SetDock(market_text, Dock.Right);
            format_panel.Children.Add(market_text);
            this.Content = format_panel;
            this.MouseLeftButtonDown += (sender, e) =>
            {
                if (ClickHandler != null)
                {
                    // Reads code_item, so code_item must be assigned before the first click can
                    // reach a subscriber.
                    ClickHandler(new Security(code_item.market_str, code_item.code));
                }
            };
        }

        public CodeListItem code_item {
            get {

                return _code_item;
            }
            set
            {
                // The texts are copied once here and nothing binds them, so later changes to the
                // item's fields are not shown until code_item is assigned again; value must not be
                // null.
                _code_item = value;
                code_text.Text = value.code_display;
                name_text.Text = value.name;
                market_text.Text = value.market_display;
            }
        }
        internal static System.Windows.Media.Brush market_brush = Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromRgb(0, 150, 255));
    }
}
