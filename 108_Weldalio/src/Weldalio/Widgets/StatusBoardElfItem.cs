/*
 * Shows one security as a row with its code and name on the left and its market name and an add
 * control on the right. Assigning codeItem fills the texts. Clicking the add icon sets isAdd,
 * which swaps the icon for an "added" caption, and then raises AddItemEvent with the item's name,
 * market and code. The icon and the caption are built once and traded in and out of the same
 * label.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using System;

namespace Weldalio.Widgets
{
    public class StatusBoardElfItem : UserControl
    {
        /// <summary>
        /// 定义事件委托
        /// </summary>
        /// <param name="name"></param>
        /// <param name="market"></param>
        /// <param name="code"></param>
        public delegate void AddItemEventHandler(String name, String market, String code);
        // 声明委托对象，该对象可以包含多个委托方法
        public event AddItemEventHandler AddItemEvent;

        private DockPanel rootPanel;
        private TextBlock codeText;
        private TextBlock nameText;
        private Label tipLabel;
        private WeldalioIcon addIcon;
        private TextBlock marketText;
        private TextBlock tipText;

        private CodeListItem _codeItem;
        /// <summary>
        /// The setter reads members of value, so assigning null throws; the click handler also
        /// reads the stored item, so it must be set before the icon is clicked.
        /// </summary>
        public CodeListItem codeItem
        {
            get => _codeItem;
            set
            {
                _codeItem = value;
                codeText.Text = value.code_display;
                nameText.Text = Theme.Languages.GetCurrentLanguageText(value.name);

                // The market caption comes from a Security built from the market string and code,
                // given the item's market_display.
                Security sec = new Security(value.market_str, value.code);
                marketText.Text = sec.GetMarketName(value.market_display);
            }
        }

        private bool _isAdd = false;
        /// <summary>
        /// Only the setter swaps the label content; setting false again puts the clickable icon
        /// back.
        /// </summary>
        public bool isAdd
        {
            set
            {
                if (value == true)
                {
                    tipLabel.Content = tipText;
                }
                else
                {
                    tipLabel.Content = addIcon;
                }
                _isAdd = value;
            }
            get => _isAdd;
        }

        public StatusBoardElfItem()
        {
            rootPanel = new DockPanel
            {
                LastChildFill = true
            };
            codeText = new TextBlock
            {
                Width = 64,
            };
            nameText = new TextBlock
            {
                Width = 120,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            marketText = new TextBlock
            {
                MinWidth = 55,
            };
            tipLabel = new Label
            {
                Width = 35,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            addIcon = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");
            tipText = new TextBlock { Text = Theme.Languages.GetCurrentLanguageText("已添加") };

            Padding = new Thickness(2, 2, 0, 2);

            // 添加控件
            codeText.SetForegroundKey(BrushKeys.SecurityName);
            rootPanel.AddChild(codeText, Dock.Left);
            nameText.SetForegroundKey(BrushKeys.SecurityName);
            rootPanel.AddChild(nameText, Dock.Left);
            // With LastChildFill, marketText, added last, takes the space left between the
            // left-docked code and name and the right-docked tip label.
            rootPanel.AddChild(tipLabel, Dock.Right);
            marketText.SetForegroundKey(BrushKeys.C4);
            rootPanel.AddChild(marketText, Dock.Right);
            tipText.SetFontSizeKey(FontKeys.Smaller);
            tipText.Padding = ThickNessHelper.zero;
            tipText.Height = 14;

            // This starts in the not-added state by placing the icon directly, without going
            // through isAdd.
            tipLabel.Content = addIcon;
            addIcon.MouseDown += AddIconMouseDown;

            Content = rootPanel;
        }

        /// <summary>
        /// 调用添加点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void AddIconMouseDown(object sender, MouseButtonEventArgs args)
        {
            // Marking the item as added first replaces the icon, so it cannot be clicked again
            // until isAdd is set back to false; the caption shows even when no handler is
            // attached.
            isAdd = true;
            AddItemEvent?.Invoke(_codeItem.name, _codeItem.market_str, _codeItem.code);
        }
    }
}
