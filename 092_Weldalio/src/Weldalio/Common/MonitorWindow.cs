/*
 * Builds a debug console window whose tabs host market, trade, message, log, test, data-check,
 * load-log, icon, account and HTTP-replacement pages. The message and test tabs are added only
 * when NewProtocol.CurrentToken is set at construction. Loading the window turns quote debug
 * logging on, starts the market page and installs a title bar with a stay-on-top checkbox. Closing
 * turns logging off and stops and clears that page.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.ComponentModel;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using Weldalio.UI;
using Jalsavan.Sdk;
using Weldalio.Util;

namespace Weldalio.Common
{
    internal class MonitorWindow : WeldalioWindow
    {
        WeldalioTabControl MainTab { get; } = new WeldalioTabControl() { Margin = new Thickness(0, 0, 0, 0) };


        /// <summary>
        /// Kept as a field because the Loaded and Closing handlers start, stop and clear the same
        /// instance shown in the first tab.
        /// </summary>
        NetWorkPage WorkPage = new NetWorkPage();

        public MonitorWindow()
            : base(true, false)
        {
            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            Title = "Hevo控制台";

            MainTab.Items.Add(new TabItem() { Header = "行情", Content = WorkPage });
            MainTab.Items.Add(new TabItem() { Header = "交易", Content = ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeCapturePackage) });
            
            // The token is checked once, here; a token set later adds no tabs until a new window
            // is built.
            if (NewProtocol.CurrentToken != null)
            {
                MainTab.Items.Add(new TabItem() { Header = "消息中心", Content = new NotificationCapturePage() });
            }
            MainTab.Items.Add(new TabItem() { Header = "日志", Content = new LoggerPage() });
            if (NewProtocol.CurrentToken != null)
            {
                MainTab.Items.Add(new TabItem() { Header = "其他测试", Content = new OtherTestPage() });
            }

            MainTab.Items.Add(new TabItem() { Header = "数据检测", Content = new PushJobPage() });
            MainTab.Items.Add(new TabItem() { Header = "加载日志", Content = new PerformancePage() });

            MainTab.Items.Add(new TabItem() { Header = "远航版图标", Content = new WeldalioIconPage() });
            MainTab.Items.Add(new TabItem() { Header = "账户分析", Content = ModuleHost.CreatTradeWidget(TradeWidgetKeys.AccountAnalyze) });

            MainTab.Items.Add(new TabItem() { Header = "Http替换" , Content = new HttpUrlReplacePage()});
                        
            this.Closing += MonitorWindow_Closing;
            this.Loaded += MonitorWindow_Loaded;


            Content = MainTab;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
             
        }

        /// <summary>
        /// Undoes the Loaded handler, so quote debug logging is on only while the console is open.
        /// </summary>
        private void MonitorWindow_Closing(object sender, CancelEventArgs e)
        {
            LogHelper.Quote.EnableDebugLog = false;
            WorkPage.Stop();
            WorkPage.Clear();

        }

        private void MonitorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LogHelper.Quote.EnableDebugLog = true;
            WorkPage.Start();

            var ckbTopMost = new CheckBox()
            {
                Content = "置顶",
                IsChecked = false,
                Margin = new Thickness(10, 5, 10, 5),
                VerticalAlignment = VerticalAlignment.Center,
            };
            // Checking and unchecking map straight onto Topmost, and the box starts unchecked.
            ckbTopMost.Checked += (sender1, e1) => { this.Topmost = true; };
            ckbTopMost.Unchecked += (sender1, e1) => { this.Topmost = false; };


            // With LastChildFill off, the title text and checkbox both pack to the left and the
            // rest of the title space stays empty.
            var panel = new DockPanel() { LastChildFill = false };

            var tbTitle = new TextBlock() { Text = "Hevo控制台", VerticalAlignment = VerticalAlignment.Center };
            panel.AddChild(tbTitle, Dock.Left);

            panel.AddChild(ckbTopMost, Dock.Left);


            this.SetTitleContent(panel);
            WeldalioWindow.SetCanHitInTitle(panel);
        }




    }
}
