/*
 * A list row that shows a security's display code, name and market name side by side in fixed
 * widths. Setting CodeItem stores the item and refreshes all three texts. FixedStrategy reads
 * CodeItem back to learn which security a row stands for.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core;
using System.Windows.Controls;
using System.Windows;
using Weldalio.Sdk.Controls;

using Weldalio.Sdk;
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins
{
    public class MiniChartKeyboardElfItem : UserControl
    {
        private CodeListItem _codeItem;
        private readonly TextBlock _codeText = new TextBlock()
        {
            Width = 64
        };
        private readonly ShowTipTextBlock _nameText = new ShowTipTextBlock()
        {
            Width = 90
        };
        private readonly TextBlock _marketText = new TextBlock()
        {
            Width = 45
        };
        private readonly DockPanel _formatPanel = new DockPanel()
        {
            LastChildFill = false
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        public MiniChartKeyboardElfItem()
        {
            Padding = new Thickness(2, 2, 0, 0);
            _formatPanel.AddChild(_codeText, Dock.Left);
            _formatPanel.AddChild(_nameText, Dock.Left);
            // Only the market text gets the C4 foreground key; the code and name texts keep the
            // default.
            _marketText.SetForegroundKey(BrushKeys.C4);
            _formatPanel.AddChild(_marketText, Dock.Left);
            Content = _formatPanel;
        }

        /// <summary>
        /// 获取或设置代码项
        /// </summary>
        public CodeListItem CodeItem {
            get { return _codeItem; }
            set {
                // The value's members are read before it is stored, so it must not be null. The
                // Security is built only to look up the market name.
                Security security = new Security(value.market_str, value.code);
                _codeItem = value;
                _codeText.Text = value.code_display;
                // The name goes through GetCurrentLanguageText, while the code is shown as
                // code_display unchanged.
                _nameText.Text = Languages.GetCurrentLanguageText(value.name, true, false);
                _marketText.Text = security.GetMarketName(value.market_display);
            }
        }
    }
}
