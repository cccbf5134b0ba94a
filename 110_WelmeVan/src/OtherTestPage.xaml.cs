/*
 * Builds a test page entirely in code: a top row of buttons that raise sample notifications and,
 * once the page first loads, a grid widget with a text box for switching its block ID. The
 * constructor creates the button row and wires the handlers, and the Loaded handler appends the
 * grid panel from MakeBlockWideget beneath the row once, guarded by Isfirstloaded. Three buttons
 * each send one notification through RaiseIncomeFirstEvent with IsPopu set, while the fourth hands
 * five prepared notifications straight to ShowNotificationPopu. Every notification call goes
 * through a manager looked up from the shared context on each access, so these calls do nothing
 * when it is unavailable.
 */
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk;
using NotifyIncomeArgs = Weldalio.Context.Misc.NotifyIncomeArgs;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using BrushKeys = Weldalio.UI.BrushKeys;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Weldalio.UI;

namespace WelmeVan
{
    /// <summary>
    /// 带有弹窗测试
    /// </summary>
    class OtherTestPage : UserControl
    {
        #region ====测试有关====
        /// <summary>
        /// Placed last in the button row; its Click goes to Btn_Test_Click.
        /// </summary>
        Button btn_Test;
        /// <summary>
        /// panel_button holds the row of test buttons; MainPanel stacks that row above the grid
        /// panel and becomes the page's Content.
        /// </summary>
        DockPanel panel_button, MainPanel;
        /// <summary>
        /// True until the grid panel has been added once; it is set back to true if building the
        /// grid throws, so the next Loaded tries again.
        /// </summary>
        bool Isfirstloaded;
        /// <summary>
        /// Looked up through the context on every access rather than cached; when the context or
        /// the interface is missing this is null, and each ?. call below then does nothing and
        /// shows no error.
        /// </summary>
        INotificationManager NotificationManager => WeldalioContexHelper.WeldalioConext?.GetInterface<INotificationManager>();
        #endregion ====测试有关====

        /// <summary>
        /// 托盘菜单
        /// </summary>
        ContextMenu TradeMenu;

        public OtherTestPage()
        {
            #region ====测试有关====
            TradeMenu = null;

            btn_Test = new Button()
            {
                Content = "弹窗测试",
                Margin = new Thickness(10, 5, 10, 5),
                VerticalAlignment = VerticalAlignment.Center
            };

            // LastChildFill false keeps every button at its own width, packed to the left in the
            // order the buttons are added.
            panel_button = new DockPanel() { LastChildFill = false };
            // LastChildFill true makes the grid panel, which is added last on first load, take all
            // the space left under the button row.
            MainPanel = new DockPanel() { LastChildFill = true, VerticalAlignment = VerticalAlignment.Top };

            Isfirstloaded = true;
            #region  用于设置
            Button b = new Button() { Content = "策略消息测试", Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            // Each of the three lambdas builds one NotifyData with a JSON fun_data payload and
            // raises it with IsPopu true, resolving the manager again on each click.
            b.Click += (sender, e) =>
            {
                //  消息类型：策略选股的消息。 如果该这里type是： “11”，在客户端上则会弹策略选股的窗口。如果是其他的策略种类，客户端上则弹出一个空白窗口
                //ニ※ fun_data ：　■策略(旧)：{“fun_name”：“clgc”，”fun_act“：“open”}, ■AI策略：{“fun_name”：“clgc”，”fun_act“：“open”,”fun_data“：带有ln的字符串}
                string fun_data = " {\"fun_name\":\"clgc\",\"fun_act\":\"open\",\"fun_data\":\"\"}";
                NotifyData res = new NotifyData(NotificationTypes.CeLueGC, "策略选股", "祝您炒股愉快,今日头条，你若安好，便是晴天，天若有情天亦老，人若有情死的早", "wwww.baidu.com", "", "", "", fun_data);
                NotificationManager?.RaiseIncomeFirstEvent(this, new NotifyIncomeArgs() { data = res, IsPopu = true });
            };
            Button b2 = new Button() { Content = "软件更新测试", Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            b2.Click += (sender, e) =>
            {
                //  消息类型：启动升级提醒的消息。 如果该这里type是： “2”，在客户端上弹出一个跳转，并且弹出升级窗口
                string fun_data = " {\"fun_name\":\"rjgx\",\"fun_act\":\"open\",\"fun_data\":\"\"}";
                NotifyData res = new NotifyData(NotificationTypes.WeldalioPush, "软件更新测试", "升级至6.0.0.0版本", "", "", "", "2", fun_data);
                NotificationManager?.RaiseIncomeFirstEvent(this, new NotifyIncomeArgs() { data = res, IsPopu = true }); ;
            };
            Button b3 = new Button() { Content = "智能客服测试", Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            b3.Click += (sender, e) =>
            {
                //  消息类型：HEVO视觉消息。 如果该这里type是： “2”，在客户端上弹出窗口。title显示为HEVO视觉，body显示为“打开意见反馈”的超链接， fun_data显示为：{ "fun_name": "znkf","fun_data": "意见反馈”,  "fun_act":"open"},用这来判断哪个界面需要打开
                string fun_data = "{\"fun_name\":\"znkf\",\"fun_act\":\"open\",\"fun_data\":\"意见反馈\"}";
                NotifyData res = new NotifyData(NotificationTypes.WeldalioPush, "智能客服测试", "打开意见反馈", "", "", "", "2", fun_data);
                NotificationManager?.RaiseIncomeFirstEvent(this, new NotifyIncomeArgs() { data = res, IsPopu = true }); ;
            };
            // Docking to the left in add order gives the row b, b2, b3, followed by btn_Test.
            panel_button.AddChild(b, Dock.Left);
            panel_button.AddChild(b2, Dock.Left);
            panel_button.AddChild(b3, Dock.Left);
            #endregion
            btn_Test.Click += Btn_Test_Click;

            panel_button.AddChild(btn_Test, Dock.Left);
            panel_button.SetBackgroundKey(BrushKeys.F3);
            this.MainPanel.AddChild(panel_button, Dock.Top);
            // The grid panel is added in the Loaded handler, not here.
            this.Loaded += OtherTestPage_Loaded;
            #endregion

            this.SetBackgroundKey(BrushKeys.F3);
            // MainPanel becomes the whole visible content, and every other control is nested
            // inside it.
            Content = MainPanel;
        }
        /// <summary>
        /// Loaded can fire again whenever the control re-enters the visual tree, so the flag stops
        /// the grid from being appended a second time.
        /// </summary>
        private void OtherTestPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Isfirstloaded)
                {
                    this.MainPanel.AddChild(MakeBlockWideget(), Dock.Top);
                }
                Isfirstloaded = false;
            }
            catch
            {
                // Any exception from building or adding the grid is swallowed here; restoring the
                // flag lets the next Loaded try again.
                Isfirstloaded = true;
            }
        }

        /// <summary>
        /// Shows five sample notifications of different NotificationTypes one after another by
        /// calling ShowNotificationPopu directly rather than RaiseIncomeFirstEvent; the
        /// three-argument ones carry a title, a body and a link.
        /// </summary>
        private void Btn_Test_Click(object sender, RoutedEventArgs e)
        {
            NotifyData res = new NotifyData(NotificationTypes.TradeChance, "申购提醒",
                "今日新股：【彩讯股份300634】年后三剑齐发，快来一键搞定！", "", "", "1002");
            NotifyData res2 = new NotifyData(NotificationTypes.RealtimeAnalysis, "独家资金：今日主力买进前10股",
                "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,证监会昨日晚间表示次新股积聚市场风险和泡沫,证监会昨日晚间表示次新股积聚市场风险和泡沫",
                "http://news.10jqka.com.cn/field/20180315/603428775.shtml#code=1A0001");
            NotifyData res3 = new NotifyData(NotificationTypes.SelfStockInfo, "【午间自选股公告】",
                "您的自选股龙津药业(002750)有新公告发布，快来看！",
                "http://news.10jqka.com.cn/field/20180315/603428775.shtml#code=1A0001");
            NotifyData res4 = new NotifyData(NotificationTypes.WeldalioPush, "独家资金：今日主力买进前10股",
                "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低",
                "http://news.10jqka.com.cn/field/20180315/603428775.shtml#code=1A0001");
            NotifyData res5 = new NotifyData(NotificationTypes.MustRead, "独家资金：今日主力买进前10股",
                "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低",
                "http://news.10jqka.com.cn/field/20180315/603428775.shtml#code=1A0001");
            NotificationManager?.ShowNotificationPopu(res);
            NotificationManager?.ShowNotificationPopu(res2);
            NotificationManager?.ShowNotificationPopu(res3);
            NotificationManager?.ShowNotificationPopu(res4);
            NotificationManager?.ShowNotificationPopu(res5);
        }

        /// <summary>
        /// Builds a panel with an ID input row above a grid widget from IGridWidgetFactory. The
        /// grid starts on Blocks.sh_sz_a, and the button replaces its Block with one made from the
        /// typed ID. An exception thrown while building reaches the catch in OtherTestPage_Loaded.
        /// </summary>
        private DockPanel MakeBlockWideget()
        {
            DockPanel panel = new DockPanel();
            DockPanel panelinput = new DockPanel() { LastChildFill = false };
            TextBlock katext = new TextBlock() { Text = "当前板块ID：", VerticalAlignment = VerticalAlignment.Center };
            TextBox Blockbox = new TextBox() { Text="0x000E",Width=150,Margin=new Thickness(10, 0, 0, 0),Height=27, VerticalAlignment = VerticalAlignment.Center };
            Button btn_idbutton = new Button()
            {
                Content = "ID应用",
                Margin = new Thickness(10, 5, 10, 5),
                VerticalAlignment = VerticalAlignment.Center
            };
            IGridWidgetFactory sesff = WeldalioContexHelper.WeldalioConext.GetInterface<IGridWidgetFactory>();
            var wid =  sesff.CreateHsAgGrid();
            wid.Height = 500;
            (wid as IBlockSettable).Block = Blocks.sh_sz_a;

            panelinput.AddChild( katext, Dock.Left);
            panelinput.AddChild( Blockbox, Dock.Left);
            panelinput.AddChild(btn_idbutton, Dock.Left);
            btn_idbutton.Click += (sender, e) => {
                try
                {
                    // Contains is case-sensitive and matches anywhere in the text. The default
                    // "0x000E" goes to base 16 and gives 14, and "20" gives 20. "0X1F" or "1F"
                    // take the decimal branch and fail.
                    if (Blockbox.Text.Contains("0x"))
                    {
                        // Convert.ToInt32 with base 16 accepts a leading 0x, so the prefix does
                        // not need to be stripped first.
                        int Blockid =  Convert.ToInt32(Blockbox.Text,16);
                        (wid as IBlockSettable).Block = new Block(Blockid,"");
                    }
                    else
                    {
                        int Blockid = Convert.ToInt32(Blockbox.Text);
                        (wid as IBlockSettable).Block = new Block(Blockid, "");
                    }
                }
                catch
                {
                    // Empty, malformed or out-of-range text makes Convert throw before the
                    // assignment, so the grid keeps its previous Block.
                    MessageBox.Show("请输入正确的id");
                }
            };
            panel.AddChild(panelinput, Dock.Top);
            // Added last, so it fills the rest of this panel under DockPanel's default
            // LastChildFill.
            panel.AddChild(wid, Dock.Top);
            return panel;
        }
        /// <summary>
        /// Builds the same strategy payload as the first button's lambda and raises it the same
        /// way.
        /// </summary>
        private void StrategyMessageTest_Click(object sender, RoutedEventArgs e) {
            //  消息类型：策略选股的消息。 如果该这里type是： “11”，在客户端上则会弹策略选股的窗口。如果是其他的策略种类，客户端上则弹出一个空白窗口
            //ニ※ fun_data ：　■策略(旧)：{“fun_name”：“clgc”，”fun_act“：“open”}, ■AI策略：{“fun_name”：“clgc”，”fun_act“：“open”,”fun_data“：带有ln的字符串}
            string fun_data = " {\"fun_name\":\"clgc\",\"fun_act\":\"open\",\"fun_data\":\"\"}";
            NotifyData res = new NotifyData(NotificationTypes.CeLueGC, "策略选股", "祝您炒股愉快,今日头条，你若安好，便是晴天，天若有情天亦老，人若有情死的早", "wwww.baidu.com", "","","", fun_data);
            NotificationManager?.RaiseIncomeFirstEvent(this, new NotifyIncomeArgs() { data = res, IsPopu = true }); ;
        }
        /// <summary>
        /// Same payload and call as the second button's lambda.
        /// </summary>
        private void UpdateMessageTest_Click(object sender, RoutedEventArgs e) {
            //  消息类型：启动升级提醒的消息。 如果该这里type是： “2”，在客户端上弹出一个跳转，并且弹出升级窗口
            string fun_data = " {\"fun_name\":\"rjgx\",\"fun_act\":\"open\",\"fun_data\":\"\"}";
            NotifyData res = new NotifyData(NotificationTypes.WeldalioPush, "软件更新测试", "升级至6.0.0.0版本", "", "", "", "2", fun_data);
            NotificationManager?.RaiseIncomeFirstEvent(this, new NotifyIncomeArgs() { data = res, IsPopu = true}); ;
        }
        /// <summary>
        /// Same payload and call as the third button's lambda.
        /// </summary>
        private void ServiceMessageTest_Click(object sender, RoutedEventArgs e) {
            //  消息类型：HEVO视觉消息。 如果该这里type是： “2”，在客户端上弹出窗口。title显示为HEVO视觉，body显示为“打开意见反馈”的超链接， fun_data显示为：{ "fun_name": "znkf","fun_data": "意见反馈”,  "fun_act":"open"},用这来判断哪个界面需要打开
            string fun_data = "{\"fun_name\":\"znkf\",\"fun_act\":\"open\",\"fun_data\":\"意见反馈\"}";
            NotifyData res = new NotifyData(NotificationTypes.WeldalioPush, "智能客服测试", "打开意见反馈", "", "", "", "2", fun_data);
            NotificationManager?.RaiseIncomeFirstEvent(this, new NotifyIncomeArgs() { data = res, IsPopu = true}); ;
        }
    }
}
