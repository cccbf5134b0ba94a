/*
 * Shows one row of a code list: the code, name and market of a CodeListItem side by side, each
 * text block coloured from its own theme brush key. The constructor builds the layout once, and
 * the code_item setter only swaps the three texts, so one row control can be filled with different
 * items.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.Controls;

namespace Module.KeyboardElf
{
    class KeyboardElfItem : UserControl
    {
        private CodeListItem _code_item;

        private TextBlock CodeTextBlock = new TextBlock() { Width = 64 };
        private TextBlock NameTextBlock = new TextBlock() { Width = 128 };
        private TextBlock MarketTextBlock = new TextBlock();
        /// <summary>
        /// LastChildFill is off so the market block, docked right and added last, stays at the
        /// right edge instead of stretching over the space left by the fixed-width code (64) and
        /// name (128) blocks.
        /// </summary>
        private DockPanel format_panel = new DockPanel() { LastChildFill = false };

        internal KeyboardElfItem()
        {
            Padding = new Thickness(2, 2, 0, 2);
            
            DockPanel.SetDock(CodeTextBlock, Dock.Left);
            //code
            TextBlockExtension.SetForegroundKey(CodeTextBlock, BrushKeys.SecurityCode);
            format_panel.Children.Add(CodeTextBlock);
            DockPanel.SetDock(NameTextBlock, Dock.Left);
            //name
            TextBlockExtension.SetForegroundKey(NameTextBlock, BrushKeys.SecurityName);
            format_panel.Children.Add(NameTextBlock);
            DockPanel.SetDock(MarketTextBlock, Dock.Right);
            //Market
            TextBlockExtension.SetForegroundKey(MarketTextBlock, BrushKeys.SecurityMarket);
            format_panel.Children.Add(MarketTextBlock);
            Content = format_panel;
        }

        public CodeListItem code_item
        {
            get { return _code_item; }
            // Stores the item and copies its three display strings into the blocks; because value
            // is dereferenced directly, assigning null throws a NullReferenceException after
            // _code_item is already set.
            set
            {
                _code_item = value;
                CodeTextBlock.Text = value.code_display;
                NameTextBlock.Text = value.name;
                MarketTextBlock.Text = value.market_display;
            }
        }
    }
}
