/*
 * Builds the main console window: a tab control holding a network monitoring page and five other
 * pages, with a top-most toggle checkbox placed in the tab strip's right-hand area. The network
 * page is started when the window loads, and stopped and cleared when it closes. Debug logging is
 * switched on and off alongside those two steps.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Common;

namespace WelmeVan
{
    using Weldalio.Core.Protocols;
    using Weldalio.UI.Controls;
    using static Weldalio.UI.Theme;

    /// <summary>
    /// 主窗口
    /// </summary>
    internal class MonitorWindow : WeldalioWindow
    {
        /// <summary>
        /// The window's entire content; tabs appear in the order the constructor adds them.
        /// </summary>
        private WeldalioTabControl MainTab { get; }

        /// <summary>
        /// Unlike the other pages, this one is kept in a field because the Loaded and Closing
        /// handlers start, stop and clear it.
        /// </summary>
        private NetWorkPage WorkPage;

        private CheckBox btn_TopMost;

        private void MonitorWindow_Closing(object sender, CancelEventArgs e)
        {
            // Reverses the Loaded handler: debug logging is turned off, then the network page is
            // stopped and its data cleared.
            Logger.EnableDebugLog = false;
            WorkPage.Stop();
            WorkPage.Clear();
        }

        private void MonitorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Debug logging stays on for as long as the window is loaded and is turned off again
            // in the Closing handler.
            Logger.EnableDebugLog = true;
            WorkPage.Start();
            // The title content is set here after loading, in addition to the Title property
            // assigned in the constructor.
            this.SetTitleContent("Hevo控制台");
        }

        /// <summary>
        /// 主窗口
        /// </summary>
        public MonitorWindow():base(true,false)
        {
            //创建hevo选项卡
            MainTab = new WeldalioTabControl()
            {
                //左 上 右 下 [距离控件主窗口的边距]
                Margin = new Thickness(0, 0, 0, 0)
            };

            //创建网络监控
            WorkPage = new NetWorkPage()
            {
                FontSize = Fonts.Normal
            };

            btn_TopMost = new CheckBox()
            {
                Content = "置顶",
                IsChecked = false,
                Margin = new Thickness(4, 0, 4, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            // Looks up the style keyed by the base window type as a dynamic resource, so this
            // derived window still uses that style.
            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            //初始化WPF窗口类型

            //设置窗口标题
            Title = "Hevo控制台";


            //添加封装好的选项卡

            MainTab.AddItem(new System.Windows.Controls.TabItem()
            {
                Header = "监视",
                Content = WorkPage
            });

            MainTab.AddItem(new System.Windows.Controls.TabItem()
            {
                Header = "日志",
                Content = new LoggerPage()
            });

            MainTab.AddItem(new System.Windows.Controls.TabItem()
            {
                Header = "其它测试",
                Content =  new OtherTestPage()
            });

            MainTab.AddItem(new System.Windows.Controls.TabItem()
            {
                Header = "用例检测",
                Content = new PushJobPage()
            });

            MainTab.AddItem(new System.Windows.Controls.TabItem()
            {
                Header = "数据追踪",
                Content = new RequestTrackPage()
            });

            MainTab.AddItem(new System.Windows.Controls.TabItem()
            {
                Header = "加载日志",
                Content = new PerformancePage()
            });

            //重写右侧用户区域布局
            //添加右侧控件
            MainTab.RightSettingContent = btn_TopMost;
            // The checkbox drives Topmost directly; it starts unchecked, which matches the
            // window's default Topmost of false.
            btn_TopMost.Checked += (sender, e) => this.Topmost = true;

            btn_TopMost.Unchecked += (sender, e) => this.Topmost = false;

             //关闭按钮事件
            this.Closing += MonitorWindow_Closing;

            //加载时间事件
            this.Loaded += MonitorWindow_Loaded;

            //设置插件框架主布局 将主布局填入窗口框架中
            this.Content = MainTab;
        }

        private void btn_TopMost_Checked(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
        }

        private void btn_love_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Topmost = false;
        }
    }
}
