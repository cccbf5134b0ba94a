#region

using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using CodeListItem = Weldalio.Core.CodeListItem;
using Weldalio.UI.Controls;

#endregion

namespace Module.KeyboardElf
{
    /// <summary>
    /// The list item control showing the code, name and market of a security.
    /// </summary>
    internal class KeyboardElfItem : UserControl
    {
        /// <summary>
        /// The code of security instrument.
        /// </summary>
        CodeListItem _code_item = null;

        /// <summary>
        /// The text block for code.
        /// </summary>
        TextBlock CodeTextBlock = new TextBlock { Width = 64 };

        /// <summary>
        /// The text block for name.
        /// </summary>
        TextBlock NameTextBlock = new TextBlock { Width = 128 };

        /// <summary>
        /// The text block for market.
        /// </summary>
        TextBlock MarketTextBlock = new TextBlock();

        /// <summary>
        /// The dock panel that is the content of this control.
        /// </summary>
        DockPanel format_panel = new DockPanel() { LastChildFill = false };

        /// <constructor />
        internal KeyboardElfItem()
        {
            Padding = new Thickness(2, 2, 0, 2);
            // Left-docked children stack in the order they are added, so the code must be added
            // before the name; the fixed widths of 64 and 128 keep columns aligned across rows.
            DockPanel.SetDock(CodeTextBlock, Dock.Left);
            CodeTextBlock.SetForegroundKey("Brush.SecurityCode");
            format_panel.Children.Add(CodeTextBlock);
            DockPanel.SetDock(NameTextBlock, Dock.Left);
            NameTextBlock.SetForegroundKey("Brush.SecurityName");
            format_panel.Children.Add(NameTextBlock);
            // Because the panel's LastChildFill is false, the market block keeps its own width at
            // the right edge instead of stretching over the space left after code and name.
            DockPanel.SetDock(MarketTextBlock, Dock.Right);
            MarketTextBlock.SetForegroundKey("Brush.SecurityMarket");
            format_panel.Children.Add(MarketTextBlock);
            Content = format_panel;
        }

        /// <summary>
        /// Gets or sets the code of security.
        /// </summary>
        public CodeListItem code_item
        {
            get { return _code_item; }
            set
            {
                // The value must not be null, since its members are read at once to fill all three
                // text blocks.
                _code_item = value;
                CodeTextBlock.Text = value.code_display;
                NameTextBlock.Text = value.name;
                MarketTextBlock.Text = value.market_display;
            }
        }
    }
}
