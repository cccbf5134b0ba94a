/*
 * Displays one security as a row of code, name and market text, with a right-hand slot that holds
 * either an add icon or a small "added" label. Setting codeItem fills the three text blocks. A
 * click on the icon sets IsAdded, which swaps the slot to the label, and then raises AddItemEvent
 * with the item's name, market string and code. codeItem must be set before any click, because the
 * handler reads its fields.
 */
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.Controls
{
    public class StatusBoardElfItem : UserControl
    {
        #region VisualTree
        private DockPanel _rootPanel = new DockPanel()
        {
            LastChildFill = true,
        };
        private TextBlock       _codeText = new TextBlock()
        {
            Width = 64
        };
        private TextBlock       _nameText = new TextBlock()
        {
            Width = 120,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        private TextBlock       _marketText = new TextBlock()
        {
            MinWidth = 55
        };
        private Label           _tipLabel = new Label()
        {
            Width = 35,
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        private WeldalioIcon        _addIcon = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");
        /// <summary>
        /// Not attached to the tree until IsAdded becomes true.
        /// </summary>
        private TextBlock       _tipText = new TextBlock()
        {
            Text = Languages.GetCurrentLanguageText("已添加", false, false),
            Height = 14
        };
        #endregion

        #region Private Fields
        private CodeListItem _codeItem;
        private bool _isAdded;
        #endregion

        #region Event Handlers
        public event AddItemEventHandler AddItemEvent = null;
        #endregion
        public StatusBoardElfItem()
        {
            this.Padding = new Thickness(2,2,0,2);
            _codeText.SetForegroundKey(BrushKeys.SecurityName);
            _rootPanel.AddChild(_codeText, Dock.Left);

            _nameText.SetForegroundKey(BrushKeys.SecurityName);
            _rootPanel.AddChild(_nameText, Dock.Left);

            // The tip label is docked before the market text so that it sits at the far right;
            // with LastChildFill, the market text, added last, takes the remaining width.
            _rootPanel.AddChild(_tipLabel, Dock.Right);

            _marketText.SetForegroundKey(BrushKeys.C4);
            _rootPanel.AddChild(_marketText, Dock.Right);

            _tipText.SetFontSizeKey(FontKeys.Smaller);
            _tipText.Padding = ThickNessHelper.zero;
            
            // The row starts in the not-added state, matching _isAdded's default of false.
            _tipLabel.Content = _addIcon;
            _addIcon.MouseDown += AddIconMouseDown;

            this.Content = _rootPanel;
        }

        /// <summary>
        /// 代码项
        /// </summary>
        public CodeListItem codeItem
        {
            get { return _codeItem; }
            set
            {
                _codeItem = value;
                // A null value throws here, since its members are read directly.
                _codeText.Text = value.code_display;
                _nameText.Text = value.name;
                Security security = new Security(value.market_str, value.code);
                _marketText.Text = security.GetMarketName(value.market_display);
            }
        }

        /// <summary>
        /// 是否已添加
        /// </summary>
        public bool IsAdded
        {
            get { return _isAdded; }
            set
            {
                _isAdded = value;
                // 添加字样或添加按钮
                _tipLabel.Content = _isAdded ? _tipText : (object)_addIcon;
            }
        }

        /// <summary>
        /// 添加图标鼠标按下事件
        /// </summary>
        private void AddIconMouseDown(object sender, MouseButtonEventArgs args)
        {
            // Setting IsAdded first removes the icon, so handlers already see the added state and
            // a second click on this row cannot fire unless IsAdded is reset to false.
            IsAdded = true;
            AddItemEvent?.Invoke(_codeItem.name, _codeItem.market_str, _codeItem.code);
        }

        public delegate void AddItemEventHandler(string name, string market, string code);
    }
}
