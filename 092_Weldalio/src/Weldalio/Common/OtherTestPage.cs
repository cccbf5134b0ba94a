/*
 * Test page whose button shows five sample notifications of different NotificationTypes, each in
 * its own NotificationPopu, beside a text box shared by every instance of the page. The controls
 * come from field initialisers, which run before the constructor body, and the constructor lays
 * them into nested DockPanels.
 */
using Weldalio.Sdk;
using Weldalio.Context.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls;
namespace Weldalio.Common
{
    using Weldalio.UI.Controls;
    public class OtherTestPage : UserControl
    {
        public OtherTestPage()
        {
            this.btn_Test.Click += new RoutedEventHandler(this.Btn_Test_Click);
            this.panel_button.AddChild(this.btn_Test, Dock.Left);
            // Pathbox is static, so one TextBox serves all instances; a WPF element can have only
            // one parent, so it is taken out of the previous page's DockPanel before being added
            // here.
            if (OtherTestPage.Pathbox.Parent != null)
            {
                (OtherTestPage.Pathbox.Parent as DockPanel).Children.Remove(OtherTestPage.Pathbox);
            }
            this.panel_button.AddChild(OtherTestPage.Pathbox, Dock.Left);
            this.panel_button.SetBackgroundKey(BrushKeys.F3);
            this.SetBackgroundKey(BrushKeys.F3);
            // The button strip docks at the top of MainPanel, which then becomes the page content.
            this.MainPanel.AddChild(this.panel_button, Dock.Top);
            this.Loaded += new RoutedEventHandler(this.OtherTestPage_Loaded);
            this.Content = this.MainPanel;
        }

        private void OtherTestPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds five NotifyData samples, one each for TradeChance, RealtimeAnalysis,
        /// SelfStockInfo, WeldalioPush and MustRead. Each is shown in a separate popup, all with
        /// false as the second StartPopu argument.
        /// </summary>
        private void Btn_Test_Click(object sender, RoutedEventArgs e)
        {
            NotifyData tradeChance = new NotifyData(NotificationTypes.TradeChance, "申购提醒", "今日新股：【彩讯股份300634】年后三剑齐发，快来一键搞定！", "", "", "1002", "", "", "", "", false);
            NotifyData item = new NotifyData(NotificationTypes.RealtimeAnalysis, "独家资金：今日主力买进前10股", "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,证监会昨日晚间表示次新股积聚市场风险和泡沫,证监会昨日晚间表示次新股积聚市场风险和泡沫", "https://news.10jqka.com.cn/field/20180315/603428775.shtml#code=1A0001", "", "none", "", "", "", "", false);
            NotifyData data = new NotifyData(NotificationTypes.SelfStockInfo, "【午间自选股公告】", "您的自选股龙津药业(002750)有新公告发布，快来看！", "https://news.10jqka.com.cn/field/20180315/603428775.shtml#code=1A0001", "", "none", "", "", "", "", false);
            NotifyData pushData = new NotifyData(NotificationTypes.WeldalioPush, "独家资金：今日主力买进前10股", "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低", "https://news.10jqka.com.cn/field/20180315/603428775.shtml#code=1A0001", "", "none", "", "", "", "", false);
            NotifyData mustReadData = new NotifyData(NotificationTypes.MustRead, "独家资金：今日主力买进前10股", "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低", "https://news.10jqka.com.cn/field/20180315/603428775.shtml#code=1A0001", "", "none", "", "", "", "", false);
            NotificationPopu notificationPopu = new NotificationPopu();
            notificationPopu.StartPopu(tradeChance, false);
            NotificationPopu notificationPopu2 = new NotificationPopu();
            notificationPopu2.StartPopu(item, false);
            NotificationPopu notificationPopu3 = new NotificationPopu();
            notificationPopu3.StartPopu(data, false);
            NotificationPopu notificationPopu4 = new NotificationPopu();
            notificationPopu4.StartPopu(pushData, false);
            NotificationPopu notificationPopu5 = new NotificationPopu();
            notificationPopu5.StartPopu(mustReadData, false);
        }

        private Button btn_Test = new Button
        {
            Content = "弹窗测试",
            Margin = new Thickness(10.0, 5.0, 10.0, 5.0),
            VerticalAlignment = VerticalAlignment.Center
        };

        private static TextBox Pathbox = new TextBox
        {
            Width = 300.0,
            Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
            Height = 27.0
        };

        /// <summary>
        /// LastChildFill false keeps the docked button and text box at their own widths instead of
        /// stretching the last one to fill the strip.
        /// </summary>
        private DockPanel panel_button = new DockPanel
        {
            LastChildFill = false
        };

        /// <summary>
        /// MainPanel stretches its last child but is itself top-aligned inside its parent.
        /// </summary>
        private DockPanel MainPanel = new DockPanel
        {
            LastChildFill = true,
            VerticalAlignment = VerticalAlignment.Top
        };
    }
}
