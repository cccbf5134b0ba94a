using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Core.Auth.V1;

using Weldalio.Core;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using Weldalio.DataModel.Business;

using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.Core.Common;


using Weldalio.Common;

using Weldalio.Sdk.ModuleModel;

using Weldalio.UI;



using Weldalio.Api.Quotes;

using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component;

using Weldalio.UI.Controls;
using System.Windows.Media.Animation;
using System.Web;
using System.Text.Json;


using static Weldalio.Sdk.UiTextExtension;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The tools menu's company-only test windows, moved as they stood out of MakeToolsMenu: out of the
    /// build while their windows are (HotStocks is missing, ResearchReportSelector is out, and
    /// BigTradeAnlysis3 stands as 070's NewBigTradeAnlysis3); the menu is built without them meanwhile.
    /// </summary>
    public partial class ChartGridWidget
    {
        partial void AddInternalTestWindows(ContextMenu display_menu)
        {
                MenuItem item_all_jihe4 = new() {
                    Header = "研报筛选（测试）"
                };
                display_menu.Items.Add(item_all_jihe4);
                 
                item_all_jihe4.Click += (sender, e) => {
                    var module_window = new WeldalioWindow(true, false);
                    var w = new ResearchReportSelector();
                    module_window.Topmost = true;
                    module_window.Content =w;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    module_window.Focus();
                    module_window.Width = 510;
                    module_window.Show();
                };
                MenuItem item_all_jihe3 = new() {
                    Header ="超级资金（测试）"
                };
                display_menu.Items.Add(item_all_jihe3);
                item_all_jihe3.Click += (sender, e) => { 
                    var superBigMoney =new BigTradeAnlysis3();
                    // The window captures _security at the moment of the click. It does not follow
                    // later security changes in this chart.
                    superBigMoney.security = _security;
                    var module_window = new WeldalioWindow(true, false);
                    //构造新的窗口
                    module_window.ResizeMode = ResizeMode.NoResize;
                    // superBigMoney keeps a reference to its hosting window through parent_window.
                    superBigMoney.parent_window = module_window;
                    module_window.Content = superBigMoney;
                    module_window.Width = 847;

                    module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    module_window.Focus();
                    module_window.Height = 530;
                    // The width starts at 847 when the collapsed-button setting is "true", and at
                    // 567 otherwise.
                    if (personal_center.instance.GetValue("layout_set/layout_btn_state/bigtrade_collapsed_button") != "true") {                               
                        module_window.Width = 567;
                    }
                    //保证窗口不会太小       
                    module_window.SizeChanged += (s1, e1) => {
                        if(e1.NewSize.Width < 600) {
                            module_window.Width= 600;
                        }
                        if(e1.NewSize.Height < 560) {
                            module_window.Height = 560;
                        }
                    };
                    module_window.Owner = Application.Current.MainWindow;
                    module_window.EnableEscapeQuit();
                    module_window.HideMaxBtn();
                    module_window.Loaded += (sender1, e1) => {
                        module_window.SetTitleContentByKey(Helpers.GetSpecialResourceKey("Common.SuperTrans"));
                        module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                    };
                    module_window.Unloaded += (s1, e1) => {
                        module_window.Content = null;
                    };
                    module_window.Show(); 
                };

                //热门股票
                MenuItem item_all_hotGu = new() {
                    Header = "热门股票"
                };

                // Hot-stocks item is created with its click wiring but is not added to the menu in
                // this method.
                item_all_hotGu.Click += (sender, e) => { 
                    var superBigMoney =new HotStocks();
                    var module_window = new WeldalioWindow(true, true);
                    //构造新的窗口
                    module_window.Content = superBigMoney;
                    module_window.Width = 807;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    module_window.Focus();
                    module_window.Height = 540;

                    module_window.Owner = Application.Current.MainWindow;
                    module_window.EnableEscapeQuit();
                    module_window.Loaded += (sender1, e1) => {
                    };
                    module_window.Unloaded += (s1, e1) => {
                        module_window.Content = null;
                    };
                    module_window.Show(); 
                };
        }
    }
}
