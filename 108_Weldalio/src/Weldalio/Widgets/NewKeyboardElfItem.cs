/*
 * Shows one security as a list row: the code on the left, and on the right the name with an
 * optional hot icon, a special tag and a coloured market badge. The constructor builds the
 * controls and a two-column grid once. Each code_item assignment refills the texts and resets
 * badge visibility and colours, so one instance can be reused for different items.
 * isShowSpecialtag changes the column split at once, but it only affects the tag's visibility on
 * the next code_item assignment, so it needs to be set before code_item.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    class NewKeyboardElfItem : UserControl
    {
        readonly TextBlock CodeTextBlock;
        readonly TextBlock NameTextBlock;
        readonly Grid mainGrid;
        readonly DockPanel dockPanel;
        readonly Hevoborder marketborder;
        readonly Hevoborder specialtag;
        readonly Label FireLabel;
        /// <summary>
        /// Stores the flag and changes the column ratio. When true the split is 3:7, so the code
        /// column gets 30% of the width. When false it is 7:13, or 35%. Widths change only when the
        /// grid has exactly two columns, as the constructor creates.
        /// </summary>
        public bool isShowSpecialtag
        {
            get => _isShowSpecialtag;
            set
            {
                _isShowSpecialtag = value;
                if (mainGrid.ColumnDefinitions == null || mainGrid.ColumnDefinitions.Count != 2) return;
                if (_isShowSpecialtag)
                {
                    mainGrid.ColumnDefinitions[0].Width = new GridLength(3, GridUnitType.Star);
                    mainGrid.ColumnDefinitions[1].Width = new GridLength(7, GridUnitType.Star);
                }
                else
                {
                    mainGrid.ColumnDefinitions[0].Width = new GridLength(7, GridUnitType.Star);
                    mainGrid.ColumnDefinitions[1].Width = new GridLength(13, GridUnitType.Star);
                }
            }
        }
        private bool _isShowSpecialtag;
        public NewKeyboardElfItem()
        {
            CodeTextBlock = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(8, 0, 0, 0),
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            NameTextBlock = new TextBlock()
            {
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(8, 0, 0, 0),
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            FireLabel = new Label()
            {
                Visibility = Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            mainGrid = new Grid() { VerticalAlignment = VerticalAlignment.Center };
            // This 7:13 default equals the false branch of isShowSpecialtag, so a new item is laid
            // out as if the tag were hidden.
            mainGrid.AddColumn(new GridLength(7, GridUnitType.Star));
            mainGrid.AddColumn(new GridLength(13, GridUnitType.Star));
            dockPanel = new DockPanel() { VerticalAlignment = VerticalAlignment.Center };
            CodeTextBlock.SetForegroundKey(BrushKeys.SecurityName);
            FireLabel.Content = new WeldalioIconConst("DrawingGroup.Hot") { SizePattern = IconSizePattern.Size24 };
            NameTextBlock.SetForegroundKey(BrushKeys.SecurityName);
            marketborder = new Hevoborder(VerticalAlignment.Center)
            {
                Padding = new Thickness(4, 0, 4, 0),
                Margin = new Thickness(8, 0, 8, 0),
                Height = 17,
                CornerRadius = new CornerRadius(2),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            marketborder.SetBorderBrushKey(BrushKeys.L4);
            specialtag = new Hevoborder(VerticalAlignment.Center)
            {
                Padding = new Thickness(4, 0, 4, 0),
                Height = 17,
                CornerRadius = new CornerRadius(2),
                Visibility = Visibility.Collapsed,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            specialtag.SetBorderBrushKey(BrushKeys.Gray6);
            specialtag.SetForegroundKey(BrushKeys.Gray6);
            // Right-docked children stack inward in the order they are added: the market badge
            // sits at the outer edge, then the special tag, then the hot icon. The name, added
            // last, takes the remaining space.
            dockPanel.AddChild(marketborder, Dock.Right);
            dockPanel.AddChild(specialtag, Dock.Right);
            dockPanel.AddChild(FireLabel, Dock.Right);
            dockPanel.AddChild(NameTextBlock, Dock.Left);
            mainGrid.AddChild(CodeTextBlock, 0, 0);
            mainGrid.AddChild(dockPanel, 1, 0);
            this.Content = mainGrid;
            this.VerticalContentAlignment = VerticalAlignment.Center;
            this.SetBackgroundKey(BrushKeys.Transparent);
        }

        private CodeListItem _code_item;
        public CodeListItem code_item
        {
            get => _code_item;
            set
            {
                // Reading value.market_str throws on a null value before _code_item or any control
                // changes.
                Security security = new(value.market_str, value.code);
                _code_item = value;
                CodeTextBlock.Text = value.code_display;
                NameTextBlock.Text = Languages.GetCurrentLanguageText(value.name, true, false);
                marketborder.Text = security.GetMarketName(value.market_display);
                marketborder.Visibility = Visibility.Visible;
                // This is reset before the check because an earlier item may have made the icon
                // visible. Only the exact tag "hotblock" shows it.
                FireLabel.Visibility = Visibility.Collapsed;
                if (value.SpecialTag == "hotblock")
                {
                    FireLabel.Visibility = Visibility.Visible;
                }
                // An empty market_display hides the badge. The colour chain below never sets
                // Visible again, so a recognised market only recolours a hidden badge.
                if (value.market_display == "")
                    marketborder.Visibility = Visibility.Collapsed;
                // The first matching market wins: Shanghai/Shenzhen A-shares use gold, Hong Kong
                // blue, USA pink, UK purple and any other non-empty market gray. An unrecognised
                // market with an empty display leaves the brushes as the previous item set them.
                if (security.Market.IsOneOfShanghaiShenzhenStockA())
                {
                    marketborder.SetBorderBrushKey(BrushKeys.Gold7);
                    marketborder.SetForegroundKey(BrushKeys.Gold7);
                }
                else if (security.Market.IsOneOfHongkong())
                {
                    marketborder.SetBorderBrushKey(BrushKeys.Blue7);
                    marketborder.SetForegroundKey(BrushKeys.Blue7);
                }
                else if (security.Market.IsOneOfUsa())
                {
                    marketborder.SetBorderBrushKey(BrushKeys.Pink7);
                    marketborder.SetForegroundKey(BrushKeys.Pink7);
                }
                else if (security.Market.IsOneOfUK())
                {
                    marketborder.SetBorderBrushKey(BrushKeys.Purple7);
                    marketborder.SetForegroundKey(BrushKeys.Purple7);
                }
                else if (value.market_display == "")
                    marketborder.Visibility = Visibility.Collapsed;
                else
                {
                    marketborder.SetBorderBrushKey(BrushKeys.Gray8);
                    marketborder.SetForegroundKey(BrushKeys.Gray8);
                }
                // Both a non-empty SpecialTag and the flag are required. For example, "hotblock"
                // with the flag true shows the hot icon and also its translated text in the tag.
                // With the flag false, only the icon shows.
                if (!string.IsNullOrEmpty(value.SpecialTag) && isShowSpecialtag)
                {
                    specialtag.Visibility = Visibility.Visible;
                    specialtag.Text = Languages.GetCurrentLanguageText(value.SpecialTag, true, false);
                }
                else
                    specialtag.Visibility = Visibility.Collapsed;
            }
        }
    }
}
