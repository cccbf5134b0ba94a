/*
 * A list row that shows one CodeListItem as its display code, localized name and market name in
 * fixed-width columns. It has a slot on the right that shows either an add icon or "added" text,
 * chosen by isIn.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The DockPanel packs the code and name from the left, and the tip label and market from the
    /// right, with nothing stretched between them.
    /// </summary>
    internal class BlockStockKeyboardElfItem : UserControl
    {
        CodeListItem _code_item;

        TextBlock CodeTextBlock;

        Weldalio.Sdk.Controls.ShowTipTextBlock NameTextBlock;

        TextBlock MarketTextBlock;

        DockPanel format_panel;
        Label TipLabel;

        Weldalio.UI.Controls.WeldalioIcon tipImage;
        TextBlock tipText;
        private bool _isIn;
        /// <summary>
        /// The tip icon and text are both created once here and swapped into TipLabel later. Until
        /// isIn is first assigned, the label is empty.
        /// </summary>
        internal BlockStockKeyboardElfItem()
        {
            CodeTextBlock = new TextBlock() { Width = 72 };
            NameTextBlock = new Weldalio.Sdk.Controls.ShowTipTextBlock() { Width = 113 };
            MarketTextBlock = new TextBlock() { Width = 55 };
            TipLabel = new Label() { Width = 52, HorizontalContentAlignment = HorizontalAlignment.Center };
            format_panel = new DockPanel() { LastChildFill = false };
            tipImage = new UI.Controls.WeldalioIcon("DrawingGroup.WhiteCircleAdd");
            tipText = new TextBlock()
            {
                Text = "已添加",

            };
            Padding = new Thickness(2, 2, 0, 2);
            DockPanel.SetDock(CodeTextBlock, Dock.Left);
            CodeTextBlock.SetForegroundKey(BrushKeys.SecurityName);
            format_panel.Children.Add(CodeTextBlock);
            DockPanel.SetDock(NameTextBlock, Dock.Left);
            NameTextBlock.SetForegroundKey(BrushKeys.SecurityName);
            format_panel.Children.Add(NameTextBlock);
            // TipLabel is docked right first, so MarketTextBlock, docked right after it, sits just
            // before the label.
            DockPanel.SetDock(TipLabel, Dock.Right);
            format_panel.Children.Add(TipLabel);
            DockPanel.SetDock(MarketTextBlock, Dock.Right);
            MarketTextBlock.SetForegroundKey(BrushKeys.C4);
            format_panel.Children.Add(MarketTextBlock);
            tipText.SetFontSizeKey(FontKeys.Smaller);
            tipText.Padding = ThickNessHelper.zero;
            tipText.MinHeight = 14.0d;

            Content = format_panel;

        }
        /// <summary>
        /// The setter needs a non-null item, because it reads its fields at once. It fills all
        /// three columns each time it is assigned.
        /// </summary>
        public CodeListItem code_item
        {
            get
            {
                return _code_item;
            }
            set
            {

                _code_item = value;

                CodeTextBlock.Text = value.code_display;

                NameTextBlock.Text = UI.Theme.Languages.GetCurrentLanguageText(value.name);

                // A Security is built from the item's market and code only to turn market_display
                // into a market name.
                Security _security = new Security(value.market_str, value.code);

                MarketTextBlock.Text = _security.GetMarketName(value.market_display);
            }
        }

        /// <summary>
        /// 是否已添加
        /// </summary>
        public bool isIn
        {
            get
            {
                return _isIn;

            }
            // true shows the "added" text and false shows the add icon. Assigning false before any
            // assignment to true still fills the empty label with the icon.
            set
            {
                if (value)
                {
                    TipLabel.Content = tipText;
                }
                else
                {
                    TipLabel.Content = tipImage;
                }
                _isIn = value;
            }
        }
    }


}
