/*
 * Keyboard-helper result row laid out in a DockPanel: the code on the left, then a name panel
 * holding the name and a small main-contract badge, then the market text on the right. Assigning
 * code_item fills the texts and chooses the layout from the parsed market. Hovering the name adds
 * a tooltip only when the name cannot fit in the width left over.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System.Windows.Input;
using Jalsavan.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Weldalio.CompositeControl
{
    public class DiyKeyboardElfItem : UserControl
    {     
        TextBlock CodeTextBlock = new TextBlock { Width = 64 };
        /// <summary>
        /// Fixed at 128 wide; widened to 192 when the code column is hidden, so the name takes over
        /// the code's 64 pixels.
        /// </summary>
        DockPanel NameDockPanel = new DockPanel
        {            
            Width = 128, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, LastChildFill = false,
        };
        
        TextBlock NameTextBlock = new TextBlock();
        /// <summary>
        /// Badge shown only for a main contract; collapsed by default so ordinary rows reserve no
        /// space for it.
        /// </summary>
        Border mainContBorder = new Border
        {      
            CornerRadius = new CornerRadius(1),
            BorderThickness = new Thickness(1),
            Margin = new Thickness(4, 1, 0, 0),
            Height = 13,
            Visibility = Visibility.Collapsed,
        };
        TextBlock text = new TextBlock
        {
            Text = "主力",  
            FontSize = 9,
            Margin = new Thickness(1, 0, 1, 1),
            TextAlignment = TextAlignment.Center,  
            VerticalAlignment = VerticalAlignment.Center,
        };

        CodeListItem _code_item;
        TextBlock MarketTextBlock = new TextBlock();

        /// <summary>
        /// LastChildFill is off so the market text stays docked right instead of stretching over
        /// the remaining width.
        /// </summary>
        DockPanel format_panel = new DockPanel { LastChildFill = false };
        internal DiyKeyboardElfItem()
        {
            this.Padding = new Thickness(2, 2, 0, 2);

            DockPanel.SetDock(CodeTextBlock, Dock.Left);
            CodeTextBlock.SetForegroundKey(Weldalio.UI.BrushKeys.SecurityName);
            format_panel.Children.Add(CodeTextBlock);

            DockPanel.SetDock(NameDockPanel, Dock.Left);
            NameTextBlock.MouseEnter += OnNameMouseEnetr;
            NameTextBlock.SetForegroundKey(Weldalio.UI.BrushKeys.SecurityName);

            NameDockPanel.Children.Add(NameTextBlock);

            DockPanel.SetDock(mainContBorder, Dock.Left);            
            text.SetForegroundKey(Weldalio.UI.BrushKeys.DataFieldValue);
            mainContBorder.SetBorderBrushKey(Weldalio.UI.BrushKeys.DataFieldValue);
            mainContBorder.Child = text;
            NameDockPanel.Children.Add(mainContBorder);

            format_panel.Children.Add(NameDockPanel);

            DockPanel.SetDock(MarketTextBlock, Dock.Right);
            MarketTextBlock.SetForegroundKey(Weldalio.UI.BrushKeys.C4);
            format_panel.Children.Add(MarketTextBlock);

            this.Content = format_panel;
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
                // The market comes from market_str, not market_display; the same parsed market
                // drives both the layout choice and the badge check.
                Market market = Market.Parse(value.market_str);
                if (market.IsArbitrageMarket() || market.IsOption())
                {
                    // Arbitrage and option rows hide the code and skip setting its text, so
                    // CodeTextBlock keeps whatever an earlier item wrote.
                    CodeTextBlock.Visibility = Visibility.Collapsed;
                    NameDockPanel.Width = 192;
                }
                else
                {
                    CodeTextBlock.Visibility = Visibility.Visible;
                    NameDockPanel.Width = 128;
                    CodeTextBlock.Text = value.code_display;
                }

                NameTextBlock.Text = value.name;
                Security sec = new Security(market, value.code);
                // The main-contract lookup runs only for future or spot markets, so a stock row
                // never shows the badge.
                if(market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(sec))
                    mainContBorder.Visibility = Visibility.Visible;
                else
                    mainContBorder.Visibility = Visibility.Collapsed;

                MarketTextBlock.Text = value.market_display;
            }
        }

        void OnNameMouseEnetr(object sender, MouseEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock == null)
                return;

            var formatTest = Weldalio.Sdk.Helpers.MakeFormattedText(textBlock.Text, textBlock.Foreground, textBlock.FontSize);
            // Collapsed elements report ActualWidth 0, so hidden parts subtract nothing. Example:
            // a 300 row with a 64 code, a 40 market and no badge leaves 196, so a name measuring
            // 210 gets the tooltip.
            double canUsedWidth = this.ActualWidth - CodeTextBlock.ActualWidth - MarketTextBlock.ActualWidth - mainContBorder.ActualWidth;
            if (formatTest.Width > canUsedWidth)
                textBlock.ToolTip = textBlock.Text;
            else
                textBlock.ToolTip = null;
        }

    }
}
