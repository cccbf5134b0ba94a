/*
 * Builds, in code, a panel promoting the Level-2 upgrade. It holds a wrapped multi-line tip, a
 * centred button that opens the purchase page in the browser, and a short second tip.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.CompositeControl
{
    public class Level2BigTradeHelpers : UserControl
    {
        /// <summary>
        /// The fixed 330 width and the 22-pixel bottom margin set the button apart from tip2 below
        /// it.
        /// </summary>
        public Button button = new Button() { Content = "我要开通超级资金权限—升级为level-2", Width = 330, Margin = new Thickness(9, 0, 9, 22) };
        public Label tip1 = new Label()
        {
            Content = @"1.筛选的所有成交均是基于原始单笔委托的成交，即时
买入或卖出是被拆分为很多散单，但是这里都将其进行
还原并纳入统计。
2.可以定义需要筛选的大资金额度，传统的资金工具都
是固定死的判断主力资金限额，无论你的流通市值和成
交量是怎样，全部依据这一资金限额做判定。
3.只统计基于主动买入和主动卖出的原始单笔成交，在
交投活跃的个股中，被动的买入和卖出占比很少，且在
揭示大资金动向时无明显参考意义。
4.盘中实时快速刷新，如果你的计算资金限额恰到好处
的话，不出意外这就是盘中的实时龙虎榜。
5.真伪交割单，只要主动买入和卖出，全部瞬间辨别
真伪。", Margin = new Thickness(9), Padding = new Thickness(11, 11, 9, 10), HorizontalContentAlignment = HorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center
        };
        public Label tip2 = new Label()
        {
            Content = @"超级资金是基于Level-2的逐笔还原数据进行计算，
              账号需要开通Level-2权限才能使用", HorizontalContentAlignment = HorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center
        };
        public Level2BigTradeHelpers()
        {
            DockPanel dockPanel = new DockPanel();
            dockPanel.Children.Add(tip1);
            button.SetBackgroundKey(BrushKeys.T3);
            button.HorizontalAlignment = HorizontalAlignment.Center;
            dockPanel.Children.Add(button);
            dockPanel.Children.Add(tip2);
            // Each click opens the fixed purchase page through ExplorerHelper.OpenHttp, and
            // nothing else in the control changes.
            button.Click += (sender, e) =>
            {
                string url = "https://mall.quotes.example/center/pay/product/info/221,12,0/";
                ExplorerHelper.OpenHttp(url);
            };
            tip1.SetBackgroundKey(BrushKeys.L2);
            // TextWrapping is not inherited, so the multi-line tip text is shown in a TextBlock
            // that wraps it itself.
            tip1.Content = new TextBlock() { Text = (string)tip1.Content, TextWrapping = TextWrapping.Wrap };
            tip1.SetFontSizeKey(FontKeys.Smaller);
            // All three children dock to the top, so they stack in the order they were added:
            // tip1, button, tip2. tip2 also takes any remaining height, because a DockPanel fills
            // with its last child by default.
            DockPanel.SetDock(button, Dock.Top);
            DockPanel.SetDock(tip1, Dock.Top);
            DockPanel.SetDock(tip2, Dock.Top);

            this.Content = dockPanel;
        }
    }
}
