/*
 * Builds and runs a floating ranking window whose tab container holds three grids: a 3x3 grid of
 * ranking widgets, a 3x2 grid of mixed widgets, and a single limit-up widget. The entry points
 * summary_rank_click and summary_rank_keyboard_elf_open call open_summary_rank. That method adds
 * the tabs once, builds each grid and its widgets only when the grid is empty, and applies
 * borders. It then assigns block and quote fields and finally creates or restores and positions
 * the window. m_rank_nav_list is the shared state: market changes, data restarts, border styling
 * and small/large switching all iterate it. The window's Tag string "open"/"closed" decides
 * whether a later open restores the existing window or builds a new one.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Operations;
using Weldalio.Sdk.Operations.Defines;
using Weldalio.Sdk.Plugin;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Weldalio.Sdk.Misc;
using Weldalio.Plugin.Interface;
using Weldalio.Util;
using OS = Weldalio.Util.OS;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IQuoteFieldsSettable = Weldalio.Context.IQuoteFieldsSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class RankingIntegration
    {
        #region 字段
        /// <summary>
        /// Screen scale read from OS.dpi_scale on every init_summary_rank_window call; mini_window
        /// divides screen working-area values by it, e.g. a working-area right edge of 1920 with
        /// scale 1.5 gives 1280.
        /// </summary>
        double dpi_X;
        /// <summary>
        /// Fixed window height applied by mini_window regardless of font size, while the width
        /// varies.
        /// </summary>
        private const double window_height = 528;
        /// <summary>
        /// Set at the end of InitLayout so the tabs are added to main_panel only on the first open.
        /// </summary>
        bool has_open = false;

        /// <summary>
        /// 综合排名布局
        /// </summary>
        WeldalioWindow SummaryRankWindow { get; set; }

        // 任务栏高度
        private double m_status_bar_Widget_height { get; set; } = 31;

        // 将布局定位为公有属性，方便外部调用
        public System.Windows.Controls.Grid summary_rank_grid { get; } = new System.Windows.Controls.Grid();
        /// <summary>
        /// Lazily filled by init_grid and init_super_rank from open_summary_rank; public so other
        /// code can reach the layout.
        /// </summary>
        public System.Windows.Controls.Grid super_rank_grid { get; } = new System.Windows.Controls.Grid();
        public System.Windows.Controls.Grid limit_up_rank_grid { get; } = new System.Windows.Controls.Grid();


        /// <summary>
        /// Tab container used as the window content; its Parent is checked to tell whether a window
        /// already hosts it.
        /// </summary>
        WidgetContainer main_panel { get; } = new WidgetContainer { HeaderDefualtVisibility = Visibility.Visible };

        /// <summary>
        /// Headers and contents of these three tabs are assigned in InitLayout, not here, so they
        /// stay empty until the first open.
        /// </summary>
        System.Windows.Controls.TabItem JBKP_tag { get; } = new System.Windows.Controls.TabItem();
        System.Windows.Controls.TabItem CJKP_tag { get; } = new System.Windows.Controls.TabItem();
        System.Windows.Controls.TabItem ZTKP_tag { get; } = new System.Windows.Controls.TabItem();

        /// <summary>
        /// 存放板块
        /// </summary>
        List<Widget> m_rank_nav_list = new List<Widget>();
        /// <summary>
        /// 综合排名-上涨幅度
        /// </summary>
        Widget summary_rank_nav_rise_percentage;
        /// <summary>
        /// 综合排名-下跌幅度
        /// </summary>  
        Widget summary_rank_nav_fall_percentage;
        /// <summary>
        /// 综合排名-上涨速度
        /// </summary>
        Widget summary_rank_nav_five_rise_speed;
        /// <summary>
        /// 综合排名-下跌速度
        /// </summary>
        Widget summary_rank_nav_five_fall_speed;
        /// <summary>
        /// 综合排名-成交金额
        /// </summary>
        Widget summary_rank_nav_transaction_volume;
        /// <summary>
        /// 综合排名-量比
        /// </summary>
        Widget summary_rank_nav_volume_ratio;
        /// <summary>
        /// 综合排名-委比(升序)
        /// </summary>
        Widget summary_rank_nav_comission_ratio_asc;
        /// <summary>
        /// 综合排名-委比(降序)
        /// </summary>
        Widget summary_rank_nav_comission_ratio_desc;
        /// <summary>
        /// 综合排名-振幅
        /// </summary>
        Widget summary_rank_nav_amplitude;
        #endregion

        #region 构造函数
        /// <summary>
        /// Subscribed once per instance even though tabs are added later, so selection handling
        /// covers every tab added by InitLayout.
        /// </summary>
        public RankingIntegration()
        {
            main_panel.SelectionChanged += Main_panel_SelectionChanged;
        }
        #endregion

        /// <summary>
        /// 市场切换时通知可见的板块
        /// </summary>
        public void OnMarketChange(string market)
        {
            // Only widgets currently visible get the new market; hidden ones in the list are
            // skipped, and widgets never added to the list (the watch-assist plugin and the
            // limit-up widget) are not notified here.
            foreach (var item in m_rank_nav_list)
            {
                if (item.IsVisible)
                {
                    item.MarketChanged(market);
                }
            }
        }

        #region 行情筛选排名-小工具
        /// <summary>
        /// 综合排名初始化
        /// </summary>
        public void init_summary_rank_window()
        {
            // Read before the early return, so the scale is refreshed on every open, even when
            // only restoring.
            dpi_X = OS.dpi_scale;

            // A window tagged "open" already hosts the panel: it is only restored to Normal, and
            // no second window or handlers are created.
            if (main_panel.Parent is WeldalioWindow && (main_panel.Parent as WeldalioWindow).Tag == "open")
            {
                (main_panel.Parent as WeldalioWindow).WindowState = WindowState.Normal;
                return;
            }
            // A closed window still holds main_panel as its content; clearing it detaches the
            // panel so the new window can take it, since a WPF element can have only one logical
            // parent.
            if (main_panel.Parent is WeldalioWindow)
            {
                (main_panel.Parent as WeldalioWindow).Content = null;
            }

            // 创建主窗口面板
            var d = new WeldalioWindow(false, false)
            {
                Title = "综合排名",
                ShowInTaskbar = true,
                Content = main_panel,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            // Kept in a property because the handlers below, SetTitleKey and later opens all refer
            // to the current window.
            SummaryRankWindow = d;


            // Stops only the limit-up widget's feed; widgets in m_rank_nav_list are not stopped on
            // close.
            SummaryRankWindow.Closing += delegate (object sender, System.ComponentModel.CancelEventArgs e)
            {
                limit_up_widget.StopDataFeed();
            };
            // 窗口初始化时迷你化
            mini_window(SummaryRankWindow);

            // Escape returns focus to the owner before closing, then marks the window closed so
            // the next open builds a fresh window.
            SummaryRankWindow.PreviewKeyDown += delegate (object sender, System.Windows.Input.KeyEventArgs e)
            {
                if (e.Key.Equals(Key.Escape))
                {
                    SummaryRankWindow.Owner?.Focus();
                    SummaryRankWindow.Close();
                    SummaryRankWindow.Tag = "closed";
                }
            };

            // Subscribed before Show so the handler runs on the first load of this window.
            SummaryRankWindow.Loaded += SummaryRankWindow_Loaded;
            SummaryRankWindow.Show();
            // Tag is set only after Show; the main window then takes focus back so opening the
            // ranking window does not keep keyboard focus.
            SummaryRankWindow.Tag = "open";
            System.Windows.Application.Current.MainWindow.Focus();
        }

        private void SummaryRankWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so the caption styling and state handlers are attached once per
            // window instance.
            SummaryRankWindow.Loaded -= SummaryRankWindow_Loaded;
            SummaryRankWindow.CaptionBar.Title.SetFontSizeKey(FontKeys.Smaller);
            SummaryRankWindow.CaptionBar.Title.VerticalAlignment = VerticalAlignment.Center;
            SummaryRankWindow.CaptionBar.dock_panel.VerticalAlignment = VerticalAlignment.Center;
            SummaryRankWindow.CaptionBar.dock_panel.LastChildFill = true;
            SummaryRankWindow.BorderThickness = new System.Windows.Thickness(1);

            // Maximized switches the widgets to large mode (IsSmall false), Normal switches them
            // back; Minimized matches neither branch and leaves them unchanged.
            SummaryRankWindow.StateChanged += delegate (object stateSender, EventArgs stateArgs)
            {
                if (SummaryRankWindow.WindowState == System.Windows.WindowState.Maximized)
                {
                    refresh_grid(false);

                }
                else if (SummaryRankWindow.WindowState == System.Windows.WindowState.Normal)
                {
                    refresh_grid(true);
                }
            };

            // Closing by any means marks the window closed, so init_summary_rank_window will not
            // try to restore a closed window.
            SummaryRankWindow.Closed += delegate (object closedSender, EventArgs closedArgs)
            {
                SummaryRankWindow.Tag = "closed";
            };

            // Starts in small mode to match the compact size mini_window gives the window.
            refresh_grid(true);
        }

        private void InitLayout()
        {
            // Tabitem 添加控件过后，IController.CheckController()报错会导致该插件各个组件出现问题，
            // 所以只在该插件使用时再初始化Tabitem内的控件。
            if (has_open)
            {
                return;
            }
            // The basic tab is always added first, so it is the first item in main_panel.
            main_panel.AddTag(JBKP_tag);
            JBKP_tag.Content = summary_rank_grid;
            JBKP_tag.Header = "基础看盘";
            JBKP_tag.SetFontSizeKey(FontKeys.Smaller);

            // The super tab is added when the user has Level2 rights or the Level2 audit switch is
            // off; e.g. no Level2 and switch on means the tab is not added, though its content is
            // still assigned below.
            var hasLevel2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            var level2AuditOpen = OperationSwitches.Instance.IsOpen(OperationDefines.Level2Audit, false);
            if (hasLevel2 || !level2AuditOpen)
            {
                main_panel.AddTag(CJKP_tag);
            }
            CJKP_tag.Content = super_rank_grid;
            CJKP_tag.Header = "超级看盘";
            CJKP_tag.SetFontSizeKey(FontKeys.Smaller);
            main_panel.AddTag(ZTKP_tag);
            ZTKP_tag.Content = limit_up_rank_grid;
            ZTKP_tag.Header = "涨停看盘";
            ZTKP_tag.SetFontSizeKey(FontKeys.Smaller);

            // Marks the tabs as added so a later open returns at the top of this method.
            has_open = true;
        }

        /// <summary>
        /// Requires init_summary_rank_window to have run; before that SummaryRankWindow is null.
        /// </summary>
        public void SetTitleKey(string key)
        {
            SummaryRankWindow.SetTitleContentByKey(key);
        }

        private void Main_panel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a WeldalioTabControl sender is handled; each tab's content is collapsed unless
            // its tab is selected, and every tab content must be a UIElement for the cast to
            // succeed.
            WeldalioTabControl main = sender as WeldalioTabControl;
            if (main != null)
            {
                // 强制隐藏内容
                foreach (System.Windows.Controls.TabItem item in main.Items)
                {
                    (item.Content as UIElement).Visibility = item.IsSelected ? Visibility.Visible : Visibility.Collapsed;
                }

                //埋点
                var selectedTab = main.SelectedItem as System.Windows.Controls.TabItem;
                // Sends the tracking event only when the selected tab is under the mouse and the
                // event came from the tab control itself, so keyboard or code-driven selection and
                // bubbled selection events from inner controls are not counted.
                if (selectedTab != null && selectedTab.IsMouseOver && e.Source is WeldalioTabControl)
                {
                    WeldalioBratenor.Current.SendActionInPage(25097, BratenorInputDevice.COMPUTER_MOUSE, BratenorUserInput.SYSTEM_TURN, BratenorBurying.PARAM_HANDS_OUT, selectedTab.Header + "", "综合排名");
                }
            }
        }

        /// <summary>
        /// 更改小工具的最大化、迷你
        /// </summary>
        private void refresh_grid(bool is_small)
        {
            // Visible widgets switch at once; hidden ones are switched later at Background
            // priority on the current dispatcher. Every item must implement ISmallOrMax.
            foreach (var item in m_rank_nav_list)
            {
                if (item.IsVisible)
                {
                    (item as ISmallOrMax).IsSmall = is_small;
                }
                else
                {
                    // 不可见时
                    Dispatcher.CurrentDispatcher.BeginInvoke(() =>
                    {
                        (item as ISmallOrMax).IsSmall = is_small;
                    }, DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// 设置成红色L2级别边框
        /// </summary>
        private void refresh_border()
        {
            // Gives every widget in the list a 1-pixel border using the L2 brush key, whether or
            // not it is visible; widgets outside the list keep their own border.
            foreach (var item in m_rank_nav_list)
            {
                (item as ISmallOrMax).outer_border.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                (item as ISmallOrMax).outer_border
                    .SetBorderBrushKey(BrushKeys.L2);
            }
        }

        /// <summary>
        /// Stopping before starting resubscribes each visible widget's feed; hidden widgets are
        /// left as they are.
        /// </summary>
        public void do_request_data()
        {
            foreach (var item in m_rank_nav_list)
            {
                if (item.IsVisible)
                {
                    /* 重新订阅数据*/
                    item.StopDataFeed();
                    item.StartDataFeed();
                }
            }
        }

        /// <summary>
        /// 将程序迷你化
        /// </summary>
        /// <param name="summary_rank_window"></param>
        private void mini_window(WeldalioWindow summary_rank_window)
        {
            // Called from init_summary_rank_window before Show, when IsLoaded is false, so on that
            // path the title keeps the one set in the window initializer.
            if (summary_rank_window.IsLoaded)
            {
                summary_rank_window.SetTitleContent("综合排名" + "  (上海A股综合排名 = 81、深圳A股综合排名 = 83)");
            }

            // Width depends on the font setting: IsBigger gives 800, IsBiggest 900, otherwise 716.
            // IsBigger is tested first.
            summary_rank_window.Height = window_height;
            if (Fonts.IsBigger)
                summary_rank_window.Width = 800;
            else if (Fonts.IsBiggest)
                summary_rank_window.Width = 900;
            else
                summary_rank_window.Width = 716;

            // Docks the window at the bottom-right. When the main window is maximized, the
            // screen's working area in device pixels is scaled by dpi_X; e.g. Right 1920, Height
            // 1040, scale 1, width 716 gives Left 1203 and Top 1040 - 528 - 31 = 481.
            if (System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized)
            {
                // The screen is found from the main window's handle, so on multiple monitors the
                // window docks on the monitor holding the main window.
                Screen s = Screen.FromHandle(new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);

                summary_rank_window.Left = s.WorkingArea.Right / dpi_X -
                    summary_rank_window.Width - 1;
                summary_rank_window.Top = s.WorkingArea.Height / dpi_X -
                    summary_rank_window.Height - m_status_bar_Widget_height;

            }
            else
            {
                // Otherwise aligns to the main window's own right and bottom edges; e.g. Left 100,
                // Width 1200, window width 716 gives Left 583.
                summary_rank_window.Left = System.Windows.Application.Current.MainWindow.Left +
                    System.Windows.Application.Current.MainWindow.Width - summary_rank_window.Width - 1;
                summary_rank_window.Top = System.Windows.Application.Current.MainWindow.Top +
                    System.Windows.Application.Current.MainWindow.Height - summary_rank_window.Height - m_status_bar_Widget_height;
            }
        }

        /// <summary>
        /// 初始化布局
        /// </summary>
        /// <param name="m_grid"></param>
        /// <param name="col">列数</param>
        /// <param name="ro">行数</param>
        public void init_grid(Grid m_grid, int col, int ro)
        {
            // Appends equal star-sized columns and rows; it does not clear existing definitions,
            // which is why open_summary_rank calls it only when RowDefinitions.Count is 0.
            for (int i = 0; i < col; i++)
            {
                ColumnDefinition a = new ColumnDefinition
                {
                    Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star)
                };
                m_grid.ColumnDefinitions.Add(a);
            }

            for (int i = 0; i < ro; i++)
            {
                RowDefinition r = new RowDefinition
                {
                    Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star)
                };
                m_grid.RowDefinitions.Add(r);
            }
        }

        /// <summary>
        /// Order matters: tabs are added, grids and widgets are built, borders are set, blocks and
        /// fields are assigned, and only then is the window created or restored.
        /// </summary>
        private void open_summary_rank(Weldalio.Core.Block id)
        {
            // Adds the tabs on the first call only; later calls return at once.
            InitLayout();

            // 要显示的页面
            if (id != Blocks.sh_sz_a)
            {
                // For any block other than sh_sz_a the tab headers are hidden and the basic tab is
                // shown alone.
                main_panel.InnerTab.HideHeader();
                JBKP_tag.IsSelected = true;
            }
            else
            {
                // For sh_sz_a the headers are shown and the super tab is selected.
                main_panel.InnerTab.ShowHeader();
                CJKP_tag.IsSelected = true;
            }

            // 基础看盘布局分为(3, 3)
            if (summary_rank_grid.RowDefinitions.Count == 0)
            {
                // Row definitions must exist before init_summary_rank because getPadding reads the
                // column and row counts.
                init_grid(summary_rank_grid, 3, 3);
            }

            // 需要订阅数据
            if (summary_rank_grid.Children.Count == 0)
            {
                // Children.Count guards against creating widgets again, which would also add
                // duplicates to m_rank_nav_list.
                init_summary_rank();
            }

            // 超级看盘布局分为(3, 2)
            if (super_rank_grid.RowDefinitions.Count == 0)
            {
                // Three columns and two rows for the super grid, again built before its widgets so
                // padding sees the counts.
                init_grid(super_rank_grid, 3, 2);
            }

            // 需要订阅数据
            if (super_rank_grid.Children.Count == 0)
            {
                // Builds the super-grid widgets once; later opens reuse them.
                init_super_rank();
            }

            // 涨停看盘
            if (limit_up_rank_grid.RowDefinitions.Count == 0)
            {
                // A 1x1 grid, so getPadding would give 8 on every side, though the limit-up
                // widget's padding is never set.
                init_grid(limit_up_rank_grid, 1, 1);
            }
            if (limit_up_rank_grid.Children.Count == 0)
            {
                // Adds the limit-up widget once; it stays out of m_rank_nav_list.
                init_limit_up_rank();
            }

            // Runs after all widgets exist so every list member gets the border.
            refresh_border();


            // 板块一的上涨
            start_feed_data(id, m_rank_nav_list);
            // 设置窗口定位
            init_summary_rank_window();
        }

        /// <summary>
        /// Every list member must implement IBlockSettable; the industry and concept widgets are
        /// skipped because they choose their own blocks.
        /// </summary>
        private void start_feed_data(Weldalio.Core.Block id, List<Widget> m_list)
        {
            /* 其中超级看盘->指标选股->概念、行业是特殊的不用设置板块*/
            foreach (var item in m_list)
            {
                // Null entries are skipped, though the list only receives widgets just created.
                if (item != null && item != super_rank_Concept_led && item != super_rank_Industy_led)
                {
                    (item as IBlockSettable).Block = id;
                }
            }

            // Each field assignment is null-checked so it only applies to widgets already built;
            // several widgets share a field and differ through is_descending.
            if (summary_rank_nav_rise_percentage != null)
                (summary_rank_nav_rise_percentage as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.rise_percentage }; // 涨幅

            if (summary_rank_nav_fall_percentage != null)
                (summary_rank_nav_fall_percentage as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.rise_percentage }; // 跌幅

            if (summary_rank_nav_five_rise_speed != null)
                (summary_rank_nav_five_rise_speed as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.BLOCK_ACCER }; // 涨速

            if (summary_rank_nav_five_fall_speed != null)
                (summary_rank_nav_five_fall_speed as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.BLOCK_ACCER }; // 下跌速度

            if (summary_rank_nav_transaction_volume != null)
                (summary_rank_nav_transaction_volume as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.transaction_amount }; // 成交额

            if (summary_rank_nav_volume_ratio != null)
                (summary_rank_nav_volume_ratio as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.volume_ratio }; // 量比

            if (summary_rank_nav_amplitude != null)
                (summary_rank_nav_amplitude as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.amplitude }; // 振幅

            if (summary_rank_nav_comission_ratio_asc != null)
                (summary_rank_nav_comission_ratio_asc as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.commission_ratio }; // 委比升序

            if (summary_rank_nav_comission_ratio_desc != null)
                (summary_rank_nav_comission_ratio_desc as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.commission_ratio }; // 委比降序


            if (super_rank_nav_rise_percentage != null)
                (super_rank_nav_rise_percentage as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.rise_percentage }; //指标选股->涨幅

            if (super_rank_nav_five_rise_speed != null)
                (super_rank_nav_five_rise_speed as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.BLOCK_ACCER }; //指标选股->涨速

            // The widget in the super grid's top-right cell is given the DDE_MONEY field.
            if (MiniMarketTradeAnlysis != null)
            {
                (MiniMarketTradeAnlysis as IQuoteFieldsSettable).QuoteFields = new QuoteField[] { QuoteFields.DDE_MONEY }; //资金博弈
            }

            // Set to 1 for the industry widget and 2 for the concept widget only while still 0, so
            // repeated opens do not overwrite a value the widget changed.
            if (super_rank_Industy_led != null && (super_rank_Industy_led as ISmallOrMax).creat_concept_industy == 0)
                (super_rank_Industy_led as ISmallOrMax).creat_concept_industy = 1;

            if (super_rank_Concept_led != null && (super_rank_Concept_led as ISmallOrMax).creat_concept_industy == 0)
                (super_rank_Concept_led as ISmallOrMax).creat_concept_industy = 2;
        }

        /// <summary>
        /// 4 on every side, widened to 8 on outer grid edges; in a 3x3 grid, (0,0) gives 8,8,4,4
        /// and (2,2) gives 4,4,8,8 (left, top, right, bottom). Needs the grid definitions to exist.
        /// </summary>
        private Thickness getPadding(Grid grid, int Column_index, int Row_index)
        {
            Thickness border = new Thickness(4) { };
            if (Column_index == 0)
                border.Left = 8;
            if (Row_index == 0)
                border.Top = 8;

            if (Column_index == grid.ColumnDefinitions.Count - 1)
                border.Right = 8;
            if (Row_index == grid.RowDefinitions.Count - 1)
                border.Bottom = 8;

            return border;
        }


        /// <summary>
        /// 初始化综合排名
        /// </summary>
        public void init_summary_rank()
        {
            // Fills the 3x3 grid: column 0 holds rise percentage, fall percentage and amplitude;
            // column 1 holds rise speed, fall speed and volume ratio; column 2 holds the two
            // commission-ratio widgets and transaction volume.
            summary_rank_nav_rise_percentage = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_rise_percentage.Padding = getPadding(summary_rank_grid, 0, 0);
            Grid.SetColumn(summary_rank_nav_rise_percentage, 0);
            Grid.SetRow(summary_rank_nav_rise_percentage, 0);
            summary_rank_grid.Children.Add(summary_rank_nav_rise_percentage);
            m_rank_nav_list.Add(summary_rank_nav_rise_percentage);

            summary_rank_nav_fall_percentage = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_fall_percentage.Padding = getPadding(summary_rank_grid, 0, 1);
            Grid.SetColumn(summary_rank_nav_fall_percentage, 0);
            Grid.SetRow(summary_rank_nav_fall_percentage, 1);
            summary_rank_grid.Children.Add(summary_rank_nav_fall_percentage);
            (summary_rank_nav_fall_percentage as ISummaryRankAndWatchAssistConfigurable).is_descending = false;
            m_rank_nav_list.Add(summary_rank_nav_fall_percentage);

            summary_rank_nav_comission_ratio_asc = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_comission_ratio_asc.Padding = getPadding(summary_rank_grid, 2, 0);
            Grid.SetColumn(summary_rank_nav_comission_ratio_asc, 2);
            Grid.SetRow(summary_rank_nav_comission_ratio_asc, 0);
            summary_rank_grid.Children.Add(summary_rank_nav_comission_ratio_asc);
            m_rank_nav_list.Add(summary_rank_nav_comission_ratio_asc);

            summary_rank_nav_comission_ratio_desc = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_comission_ratio_desc.Padding = getPadding(summary_rank_grid, 2, 1);
            Grid.SetColumn(summary_rank_nav_comission_ratio_desc, 2);
            Grid.SetRow(summary_rank_nav_comission_ratio_desc, 1);
            summary_rank_grid.Children.Add(summary_rank_nav_comission_ratio_desc);
            (summary_rank_nav_comission_ratio_desc as ISummaryRankAndWatchAssistConfigurable).is_descending = false;
            m_rank_nav_list.Add(summary_rank_nav_comission_ratio_desc);

            summary_rank_nav_amplitude = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_amplitude.Padding = getPadding(summary_rank_grid, 0, 2);
            Grid.SetColumn(summary_rank_nav_amplitude, 0);
            Grid.SetRow(summary_rank_nav_amplitude, 2);
            summary_rank_grid.Children.Add(summary_rank_nav_amplitude);
            m_rank_nav_list.Add(summary_rank_nav_amplitude);

            summary_rank_nav_five_rise_speed = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_five_rise_speed.Padding = getPadding(summary_rank_grid, 1, 0);
            Grid.SetColumn(summary_rank_nav_five_rise_speed, 1);
            Grid.SetRow(summary_rank_nav_five_rise_speed, 0);
            summary_rank_grid.Children.Add(summary_rank_nav_five_rise_speed);
            m_rank_nav_list.Add(summary_rank_nav_five_rise_speed);

            summary_rank_nav_five_fall_speed = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_five_fall_speed.Padding = getPadding(summary_rank_grid, 1, 1);
            Grid.SetColumn(summary_rank_nav_five_fall_speed, 1);
            Grid.SetRow(summary_rank_nav_five_fall_speed, 1);
            summary_rank_grid.Children.Add(summary_rank_nav_five_fall_speed);
            (summary_rank_nav_five_fall_speed as ISummaryRankAndWatchAssistConfigurable).is_descending = false;
            m_rank_nav_list.Add(summary_rank_nav_five_fall_speed);

            summary_rank_nav_transaction_volume = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_transaction_volume.Padding = getPadding(summary_rank_grid, 2, 2);
            Grid.SetColumn(summary_rank_nav_transaction_volume, 2);
            Grid.SetRow(summary_rank_nav_transaction_volume, 2);
            summary_rank_grid.Children.Add(summary_rank_nav_transaction_volume);
            m_rank_nav_list.Add(summary_rank_nav_transaction_volume);

            summary_rank_nav_volume_ratio = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            summary_rank_nav_volume_ratio.Padding = getPadding(summary_rank_grid, 1, 2);
            Grid.SetColumn(summary_rank_nav_volume_ratio, 1);
            Grid.SetRow(summary_rank_nav_volume_ratio, 2);
            summary_rank_grid.Children.Add(summary_rank_nav_volume_ratio);
            m_rank_nav_list.Add(summary_rank_nav_volume_ratio);
        }
        #endregion

        #region 超级看盘
        /// <summary>
        /// Widgets of the super grid; all but the watch-assist plugin are also added to
        /// m_rank_nav_list.
        /// </summary>
        Widget super_rank_nav_rise_percentage;
        Widget super_rank_nav_five_rise_speed;
        Widget super_rank_watchAssist;
        Widget super_rank_Industy_led;
        Widget super_rank_Concept_led;
        Widget MiniMarketTradeAnlysis;
        /// <summary>
        /// 初始化超级看盘
        /// </summary>
        public void init_super_rank()
        {
            // Top row: rise percentage at column 0, rise speed at column 1, and the DDE_MONEY
            // widget at column 2 (created last below).
            super_rank_nav_rise_percentage = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            super_rank_nav_rise_percentage.Padding = getPadding(super_rank_grid, 0, 0);
            Grid.SetColumn(super_rank_nav_rise_percentage, 0);
            Grid.SetRow(super_rank_nav_rise_percentage, 0);
            super_rank_grid.Children.Add(super_rank_nav_rise_percentage);
            m_rank_nav_list.Add(super_rank_nav_rise_percentage);

            super_rank_nav_five_rise_speed = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            super_rank_nav_five_rise_speed.Padding = getPadding(super_rank_grid, 1, 0);
            Grid.SetColumn(super_rank_nav_five_rise_speed, 1);
            Grid.SetRow(super_rank_nav_five_rise_speed, 0);
            super_rank_grid.Children.Add(super_rank_nav_five_rise_speed);
            m_rank_nav_list.Add(super_rank_nav_five_rise_speed);

            // Created through the plugin factory and never added to m_rank_nav_list, so this class
            // gives it no block, border, size mode or market change.
            super_rank_watchAssist = PluginInfoFactory.CreatePlugin("WatchAssistMT").AsWidget();
            super_rank_watchAssist.flag = "2";
            super_rank_watchAssist.Padding = getPadding(super_rank_grid, 0, 1);
            (super_rank_watchAssist as IWatchAssittoRank).Isrank = true;
            Grid.SetColumn(super_rank_watchAssist, 0);
            Grid.SetRow(super_rank_watchAssist, 1);
            super_rank_grid.Children.Add(super_rank_watchAssist);

            // Bottom row, columns 1 and 2: the industry and concept widgets, excluded from block
            // assignment in start_feed_data.
            super_rank_Industy_led = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            super_rank_Industy_led.Padding = getPadding(super_rank_grid, 1, 1);
            Grid.SetColumn(super_rank_Industy_led, 1);
            Grid.SetRow(super_rank_Industy_led, 1);
            super_rank_grid.Children.Add(super_rank_Industy_led);
            m_rank_nav_list.Add(super_rank_Industy_led);

            super_rank_Concept_led = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            super_rank_Concept_led.Padding = getPadding(super_rank_grid, 2, 1);
            Grid.SetColumn(super_rank_Concept_led, 2);
            Grid.SetRow(super_rank_Concept_led, 1);
            super_rank_grid.Children.Add(super_rank_Concept_led);
            m_rank_nav_list.Add(super_rank_Concept_led);

            // Added last but placed at column 2 row 0, completing the top row.
            MiniMarketTradeAnlysis = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);
            MiniMarketTradeAnlysis.Padding = getPadding(super_rank_grid, 2, 0);
            Grid.SetColumn(MiniMarketTradeAnlysis, 2);
            Grid.SetRow(MiniMarketTradeAnlysis, 0);
            super_rank_grid.Children.Add(MiniMarketTradeAnlysis);
            m_rank_nav_list.Add(MiniMarketTradeAnlysis);
        }
        #endregion

        #region 涨停看盘
        /// <summary>
        /// Kept outside m_rank_nav_list; only the window's Closing handler stops its feed.
        /// </summary>
        Widget limit_up_widget;
        public void init_limit_up_rank()
        {
            // Constructed directly rather than through ModuleHost.
            limit_up_widget = new LimitupWidget(null);
            Grid.SetColumn(limit_up_widget, 0);
            Grid.SetRow(limit_up_widget, 0);
            limit_up_rank_grid.Children.Add(limit_up_widget);
        }
        #endregion

        #region 其他操作函数
        /// <summary>
        /// 键盘精灵上板块响应板块
        /// </summary>
        /// <param name="id">板块Id</param>
        public void summary_rank_keyboard_elf_open(Weldalio.Core.Block id)
        {
            // id默认是沪深a股
            open_summary_rank(id);
            //来源类型	一级页面	二级页面	关联行业高亮	关联概念高亮	操作来源	备注
            WeldalioBratenor.Current.SendActionInPage(25056, BratenorInputDevice.COMPUTER_KEYBOARD, BratenorUserInput.SHORTCUT_BUTTON, BratenorBurying.PARAM_HANDS_OUT, "综合排名");
        }

        /// <summary>
        /// 点击左侧栏目的综合排名icon
        /// </summary>
        public void summary_rank_click()
        {
            // 若主面板的父亲节点是null或者不是窗口，则仍然是默认打开沪深a股的综合排名
            if (!(main_panel.Parent is WeldalioWindow))
            {
                // No window hosts the panel yet, so the ranking opens with the sh_sz_a block.
                open_summary_rank(Blocks.sh_sz_a);
            }
            else
            {
                // The click acts as a toggle on the existing window.
                var Window = main_panel.Parent as WeldalioWindow;
                // 窗口可见时则不再打开重复窗口，关闭窗口
                if ((Window as UIElement).IsVisible)
                {
                    // A visible window is closed; Tag is set before Close so the state is already
                    // "closed" during closing.
                    Window.Tag = "closed";
                    Window.Close();
                }
                else
                {
                    // A window that exists but is not visible is reopened;
                    // init_summary_rank_window restores it if its Tag is still "open" and
                    // otherwise builds a new window.
                    open_summary_rank(Blocks.sh_sz_a);
                }
            }
        }
        #endregion
    }
}
