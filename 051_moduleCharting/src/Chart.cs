/*
 * Builds a chart control whose layout depends on the BasicChartType it is given: the constructor
 * only shows root_panel, and assigning _BasicChartType runs one builder. Each builder puts grid,
 * which holds the top_panel header, at the top of root_panel and stack_grid, which holds canvas
 * and any overlay canvases, below it. The shared panels, canvas and some buttons are created by
 * field initialisers, so they exist before the setter runs. add_button, reduce_button,
 * refresh_button and the other header buttons are created only by set_main_chart_content, so
 * RegisteredMulityTrend must not run before it. The multi-day buttons pass their clicks to the
 * nearest enclosing chart_group_Widget, and the period menu is rebuilt by CheckListBox when the
 * period list reported by Helpers changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Module.Charting {
    /// <summary>
    /// 图表库的用户控件类。
    /// </summary>
    public class Chart : UserControl{
        /// <summary>
        /// 图表类型。
        /// basicchart中的周期，单日k线，多日k线，指数显示时；
        /// </summary>
		public BasicChartType _BasicChartType {
			// The getter returns m_BasicChartType, which starts as BasicChartType.index; the
			// setter below stores the incoming value there.
			get { return m_BasicChartType; }
			// Stores the type and adds set_button to the header before any branch, so every type
			// gets it and it is docked before the other header children. Only main_trend_candle,
			// main_trend_with_danmaku, index and mulit_period build a body; any other value leaves
			// only set_button in the header. The background keys below are applied in every case.
			set {
                m_BasicChartType = value;
                top_panel.Children.Add(set_button);
                if (value == BasicChartType.main_trend_candle || value == BasicChartType.main_trend_with_danmaku)
				{
					set_main_chart_content(value);
				} else if (value == BasicChartType.index) {
                    // The edit button is added only when RuntimeMonitor reports IsCompanyUsers. It
                    // is added before set_index_chart_cobtent adds del_button, so it takes the
                    // right edge and del_button sits just inside it.
                    if (RuntimeMonitor.Current.IsCompanyUsers())
                    {
                        edit_button.Content =new WeldalioIcon("DrawingGroup.EditWrite");
                        top_panel.Children.Add(edit_button);
                        DockPanel.SetDock(edit_button, Dock.Right);
                    }
                    set_index_chart_cobtent();
                } else if (value == BasicChartType.mulit_period) {
                    set_mulit_period_chart_content();
                }
                top_bar.SetBackgroundKey("Brush.ChartTitleBackground");
                top_panel.SetBackgroundKey("Brush.ChartTitleBackground");
            }
        }

        /// <summary>
        /// Builds the index layout. The header holds set_button, IndexCombox and top_bar docked
        /// left and del_button docked right. Below the header, stack_grid holds only canvas.
        /// </summary>
        private void set_index_chart_cobtent()
        {
            IndexCombox = new Label { VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment=VerticalAlignment.Center };
            del_button = new Label { Margin = new Thickness(0, 0, 3, 0) };
            del_button.Content = new WeldalioIcon("DrawingGroup.Deleted");
            // Dock values are attached properties, so setting them before the elements are added
            // to top_panel works the same as setting them afterwards.
            DockPanel.SetDock(set_button, Dock.Left);
            DockPanel.SetDock(IndexCombox, Dock.Left);
            DockPanel.SetDock(top_bar, Dock.Left);
            DockPanel.SetDock(del_button ,Dock.Right);
            top_panel.Children.Add(del_button);
            top_panel.Children.Add(IndexCombox);
            top_panel.Children.Add(top_bar);
            // With LastChildFill off, top_bar, the last child added, keeps its own width instead
            // of stretching over the free space.
            top_panel.LastChildFill = false;
            grid.Children.Add(top_panel);
            // Because root_panel keeps LastChildFill true, stack_grid, added last, fills all
            // height left under grid whatever its Dock value says.
            root_panel.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);
            DockPanel.SetDock(stack_grid, Dock.Bottom);
            // Raises the header above other children of grid; in the main layout the prompt-tag
            // overlay at 999 still draws over it.
            Panel.SetZIndex(top_panel,10);
            root_panel.Children.Add(stack_grid);
            stack_grid.Children.Add(canvas);
        }
        /// <summary>
        /// 当windows基本周期为分钟时。
        /// </summary>
        public chart_bar top_bar = new chart_bar();

        /// <summary>
        /// 头部面板。
        /// </summary>
        public DockPanel top_panel = new DockPanel { LastChildFill = true };

		/// <summary>
		/// Builds the main trend layout. It uses the same grid and stack_grid skeleton, plus an
		/// optional danmaku canvas, an overlay canvas for unusual changes, a row of hidden header
		/// buttons, a tip popup and a centred strip of prompt tags.
		/// </summary>
		private void set_main_chart_content(BasicChartType value)
		{
            top_panel.LastChildFill = false;

            grid.Children.Add(top_panel);
            root_panel.Children.Add(grid);

            DockPanel.SetDock(grid, Dock.Top);
            DockPanel.SetDock(stack_grid, Dock.Bottom);
            Panel.SetZIndex(top_panel, 10);
            root_panel.Children.Add(stack_grid);
            stack_grid.Children.Add(canvas);
            if (value== BasicChartType.main_trend_with_danmaku)
            {
                // The canvas is registered in DanmakuInstance's shared list so code holding that
                // instance can reach it. It clips drawing to its bounds and is not hit-testable,
                // so mouse input passes through to the chart under it.
                danmaku_canvas = new Canvas(); DanmakuInstance.instance.list_all_canvas.Add(danmaku_canvas);
                danmaku_canvas.ClipToBounds = true;
                danmaku_canvas.IsHitTestVisible = false;
                danmaku_canvas.SetBackgroundKey("bk_label_ground_brush");
                // Only Backspace is marked handled in this preview handler; every other key
                // continues to route normally.
                danmaku_canvas.PreviewKeyDown += (sender, e) =>
                {
                    if (e.Key == Key.Back)
                    {
                        e.Handled = true;
                        return;
                    }
                };
            }
            unusual_changes_canvas = new Canvas();

            // Starts hidden, like every header button built here. The two mouse handlers switch
            // its foreground resource key between the blue brush and the normal text brush on
            // hover.
            clear_data_button = new Label
            {
                Margin = new Thickness(2, 0, 4, 0),
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                Background = Brushes.Transparent,
                Content="重载",
                Height=top_bar.Height-5,
                Visibility=System.Windows.Visibility.Hidden,
            };
            clear_data_button.MouseEnter += (sender, e) =>
            {
                (sender as Label).SetForegroundKey("Brush.ImageBlue");
            };
            clear_data_button.MouseLeave += (sender, e) =>
            {
                (sender as Label).SetForegroundKey("Brush.Text");
            };
            // Sets the font size resource on the whole control, so children that do not set their
            // own size inherit the smallest size.
            this.SetFontSizeKey("FontSize.Smallest");
            lock_zoom_button = new Label
            {
                Margin = new Thickness(2, 0, 4, 0),
                BorderThickness = new Thickness(0),
                Padding = new Thickness(2),
                Background = Brushes.Transparent,
                Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock"),
                Height = top_bar.Height - 5,
                Visibility = System.Windows.Visibility.Hidden,
            };
            lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";
            // Runs only when the button changes from hidden to visible. It then reads
            // candle_instance's zoom lock state, so a lock change made elsewhere shows the
            // matching icon and tooltip the next time the button appears.
            lock_zoom_button.IsVisibleChanged += (sneder, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (candle_instance.get_instance().lock_candle_zoom_info.is_lock())
                    {
                        lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_lock");
                        lock_zoom_button.ToolTip = "解除锁定K线的缩放级别";
                    }
                    else
                    {
                        lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock");
                        lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";
                    }
                }
            };

            add_button = new Label
            {
                Margin = new Thickness(2, 0, 2, 0),
                Padding = new Thickness(2),
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                Content = new WeldalioIcon("DrawingGroup.WhiteCircleAdd"),
                Height = top_bar.Height - 5,
                Visibility = System.Windows.Visibility.Hidden,
            };
            add_button.ToolTip = "增加多日分时(↓)";
            reduce_button = new Label
            {
                Margin = new Thickness(2, 0, 4, 0),
                Padding = new Thickness(2),
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                Content = new WeldalioIcon("DrawingGroup.WhiteCircleMinus"),
                Height = top_bar.Height - 5,
                Visibility = System.Windows.Visibility.Hidden,
            };
            reduce_button.ToolTip = "减少多日分时(↑)";

            // The popup is anchored below add_button and closes on any click outside it because
            // StaysOpen is false. Its text and width are set later by the add and reduce handlers.
            tip_Pop = new Popup();
            tip_txt.SetBackgroundKey("Brush.Module");
            tip_txt.SetBorderBrushKey("TabItem.Static.Foreground");
            tip_txt.SetFontSizeKey("FontSize.Smallest");
            tip_Pop.PlacementTarget = add_button;
            tip_Pop.Child = tip_txt;
            tip_Pop.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            tip_Pop.StaysOpen = false;

            refresh_button = new Label
            {
                Margin = new Thickness(0, 0, 2, 0),
                Padding = new Thickness(2),
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                Content = new WeldalioIcon("DrawingGroup.Recover"),
                Height = top_bar.Height - 5,
                Visibility = System.Windows.Visibility.Hidden,
            };
            refresh_button.ToolTip = "恢复";

            unusual_action_button = new Button
            {
                Content = "大盘异动",
                Width = 64,
                Visibility = Visibility.Hidden,
                ToolTip = "空格键快速调用",
                FontSize=Theme.SmallestFontSize,
            };
            LimitUpTag = new PromptTag(" 涨停分析");
            LimitLowTag = new PromptTag(" 跌停分析");
            BreakingNewsTag = new PromptTag(" 重大事项");
            DockPanel.SetDock(LimitUpTag, Dock.Right);
            DockPanel.SetDock(LimitLowTag, Dock.Right);
            DockPanel.SetDock(BreakingNewsTag, Dock.Left);
            BreakingNewsTag.Margin = new Thickness(0, 0, 5, 0);
            // prompt_dp holds LimitUpTag docked right and BreakingNewsTag docked left.
            // BreakingNewsTag is added last, so it fills the space left over.
            var prompt_dp = new DockPanel();
            prompt_dp.Children.Add(LimitUpTag);
            prompt_dp.Children.Add(BreakingNewsTag);
            unusual_changes_canvas.Visibility = Visibility.Hidden;

            // Right-docked children are placed from the edge inwards in the order they are added,
            // so the header reads, from the right: reduce, add, refresh, lock zoom, clear data.
            // Setting clear_data_button's dock after adding it gives the same result.
            DockPanel.SetDock(reduce_button, Dock.Right);
            top_panel.Children.Add(reduce_button);
            DockPanel.SetDock(add_button, Dock.Right);
            top_panel.Children.Add(add_button);
            DockPanel.SetDock(refresh_button, Dock.Right);
            top_panel.Children.Add(refresh_button);
            DockPanel.SetDock(lock_zoom_button, Dock.Right);
            top_panel.Children.Add(lock_zoom_button);
            top_panel.Children.Add(clear_data_button);
            DockPanel.SetDock(clear_data_button, Dock.Right);

            // Marks double and later clicks on the header handled during tunnelling, so inner
            // elements and the bubbling MouseDown do not treat them as unhandled. Clicks over
            // add_button or reduce_button are exempt, so those can be clicked quickly in a row.
            top_panel.PreviewMouseDown += (sender2, e2) =>
            {
                if (add_button.IsMouseOver || reduce_button.IsMouseOver)
                {
                    return;
                }
                if (e2.ClickCount > 1)
                {
                    e2.Handled = true;
                }
            };
            // The tag strip sits in a canvas at 80% opacity with Z-index 999 inside grid, so it
            // floats over the header instead of taking part in its docking.
            var center_grid = new Grid();
            center_grid.Children.Add(prompt_dp);
            DockPanel.SetDock(center_grid, Dock.Left);
            var canvas_center_grid = new Canvas { Opacity = 0.8 };
            canvas_center_grid.Children.Add(center_grid);
            Panel.SetZIndex(canvas_center_grid, 999);
            grid.Children.Add(canvas_center_grid);
            canvas_center_grid.SizeChanged += (sender, e) =>
            {
                // Recentres the strip on every resize: left = (canvas width − strip width) / 2.
                // For example, a 600-wide canvas and a 200-wide strip give a left of 200.
                if (!Double.IsNaN(e.NewSize.Width))
                {
                    Canvas.SetLeft(center_grid, (canvas_center_grid.ActualWidth - center_grid.ActualWidth) / 2);
                    Canvas.SetTop(center_grid, 0);
                }
            };


            //弹幕内容
            if(danmaku_canvas != null)
            {
                // The danmaku canvas exists only for main_trend_with_danmaku. It is added after
                // canvas and before the unusual-changes layer, so it draws above the chart and
                // below that layer.
                stack_grid.Children.Add(danmaku_canvas);
            }
            //异动数据层
            stack_grid.Children.Add(unusual_changes_canvas);
            Panel.SetZIndex(unusual_changes_canvas, 50);

            // top_bar is added after all right-docked buttons, so it is docked left in whatever
            // width remains between the left items and the buttons.
            DockPanel.SetDock(top_bar, Dock.Left);
            top_panel.Children.Add(top_bar);
        }

		/// <summary>
		/// 选择默认成交量设置
		/// </summary>
		private void set_candle_volume_chart_content()
		{
            // Builds the same grid and stack_grid skeleton as the other builders, then adds a
            // hidden volume combo docked left before top_bar.
            DockPanel.SetDock(top_bar, Dock.Left);

			top_panel.LastChildFill = false;
			grid.Children.Add(top_panel);
            root_panel.Children.Add(grid);

            DockPanel.SetDock(grid, Dock.Top);
            DockPanel.SetDock(stack_grid, Dock.Bottom);
            Panel.SetZIndex(top_panel, 10);

            root_panel.Children.Add(stack_grid);

            stack_grid.Children.Add(canvas);
           
            // Focusable is false, so clicking the combo does not take keyboard focus away from the
            // chart.
            volume_combo = new ComboBox
            {
                Focusable = false,
                Visibility = Visibility.Hidden,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            volume_combo.Items.Add(
                new ComboBoxItem {
                    Content = "成交量",
                    Focusable = false,
                    IsTabStop = false,
                    FontSize = Theme.SmallestFontSize
                }
            );
            // The second item is disabled, so the user can only pick index 0, which is selected
            // below.
            volume_combo.Items.Add(
                new ComboBoxItem {
                    Content = "虚拟成交量",
                    Focusable = false,
                    IsTabStop = false,
                    IsEnabled = false,
                    FontSize = Theme.SmallestFontSize
                }
            );
            volume_combo.SetForegroundKey("TabItem.Static.Foreground");
            volume_combo.FontSize = Theme.SmallestFontSize;
            volume_combo.SelectedIndex = 0;
            DockPanel.SetDock(volume_combo, Dock.Left);
            top_panel.Children.Add(volume_combo);
            top_panel.Children.Add(top_bar);
		}  
		/// <summary>
		///选择默认多日选项设置
		/// </summary>
		private void set_mulit_period_chart_content() {
			// Builds the multi-period layout: the usual skeleton plus a period combo docked left
			// of top_bar, filled by init_Combox.
			top_panel.LastChildFill = false;
			grid.Children.Add(top_panel);
            root_panel.Children.Add(grid);

            DockPanel.SetDock(grid, Dock.Top);
            DockPanel.SetDock(stack_grid, Dock.Bottom);
            Panel.SetZIndex(top_panel, 10);

            root_panel.Children.Add(stack_grid);

            stack_grid.Children.Add(canvas);

            cb_period_menu = new WeldalioComboBox();
            cb_period_menu.SetFontSizeKey("FontSize.Smallest");
            cb_period_menu.VerticalContentAlignment = VerticalAlignment.Center;            
            top_panel.Children.Add(cb_period_menu);
            DockPanel.SetDock(cb_period_menu, Dock.Left);

            DockPanel.SetDock(top_bar, Dock.Left);
            top_panel.Children.Add(top_bar);

            // Must run after cb_period_menu is created, because init_Combox adds its items to it.
            init_Combox();

            cb_period_menu.Focusable = false;
		}
		/// <summary>
		/// 当下拉框的值发生变化的时候 重新加载对应的周期
		/// </summary>
		private List<Period> All_perod_list = null;

		/// <summary>
		/// Compares a fresh Helpers.GetAllPeiods(true) result with the snapshot kept by
		/// init_Combox. A different count, or any position whose elements differ by !=, clears and
		/// rebuilds the menu. For example, a snapshot [a, b, c] against [a, c, b] differs at index
		/// 1. The count is checked first, so newlist[count] stays in range. Nothing happens while
		/// the snapshot is still null.
		/// </summary>
		public void CheckListBox()
		{
			var newlist = Helpers.GetAllPeiods(true);
			if (All_perod_list != null)
			{
				if (newlist.Count != All_perod_list.Count)
				{
					cb_period_menu.Items.Clear();
					init_Combox();
					return;
				}
				int count = 0;
				foreach (var i in All_perod_list)
				{
					if (i != newlist[count])
					{
						cb_period_menu.Items.Clear();
						init_Combox();
						return;
					}
					count++;
				}
			}
		}

        #region 多日分钟描述
		/// <summary>
		/// 初始化添加项目
		/// </summary>
		public void init_Combox()
		{
			// Stores the list as returned, before sorting, because CheckListBox compares against
			// it position by position.
			All_perod_list = Helpers.GetAllPeiods(true);
            var sorted_periods = Helpers.sort_list_period(All_perod_list);
            // Makes sure the menu always offers trend; when the list lacks it, it is inserted as
            // the first entry.
            if (sorted_periods.IndexOf(Periods.trend) < 0)
            {
                sorted_periods.Insert(0, Periods.trend);
            }
            foreach (var peri in sorted_periods)
            {
                ComboBoxItem combox;
                // Every item keeps its Period in Tag. Trend shows a fixed label, and other periods
                // show their ToString text.
                if (peri==Periods.trend)
                {
                    combox = new ComboBoxItem
                    {
                        Tag = peri,
                        Content = "分时",
                        Focusable = false,
                        IsTabStop = false
                    };
                    cb_period_menu.Items.Add(combox);
                }
                else
                {
                    combox = new ComboBoxItem
                    {
                        Tag = peri,
                        Content = peri.ToString(),
                        Focusable = false,
                        IsTabStop = false
                    };
                    cb_period_menu.Items.Add(combox);
                }
            }
        }

        /// <summary>
        /// Hooks the three multi-day buttons. These are created only in set_main_chart_content, so
        /// this must be called after that builder has run.
        /// </summary>
        public void RegisteredMulityTrend()
        {
            add_button.MouseLeftButtonDown+= add_button_mouseup;
            reduce_button.MouseLeftButtonDown+= reduce_button_mouseup;
            refresh_button.MouseLeftButtonDown+= Refresh_button_mouseup;

        }
        /// <summary>
        /// add按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void add_button_mouseup(object sender, MouseButtonEventArgs e)
        {
            // Before delegating, it sets the tip label's width and text. It looks up the nearest
            // chart_group_Widget ancestor once and caches it in p_chart_Widget, then passes code 0
            // and add_button to add_mulity_trend and sends a one-time analytics action.
            tip_txt.Width = 112;
            tip_txt.Content = "最多只显示5日分时";
            if (p_chart_Widget == null)
            {
                p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.Parent);
            }
            p_chart_Widget.add_mulity_trend((int) 0, add_button);
            WeldalioBratenor.Current.SendActionOnce("trend_button_add", PageNames.QuotationPage, BratenorInputDevice.MOUSE, BratenorUserInput.BUTTON_CLICK, BratenorBurying.AUTO_EXPOSED, "多日分时增加");
        }
        /// <summary>
        /// reduce的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reduce_button_mouseup(object sender, MouseButtonEventArgs e)
        {
            // Works like the add handler, but uses a narrower tip, code 1 and reduce_button as the
            // passed element.
            tip_txt.Width = 80;
            tip_txt.Content = "无法再减少了";
            if (p_chart_Widget == null)
            {
                p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.Parent);
            }
            p_chart_Widget.add_mulity_trend((int) 1, reduce_button);
            WeldalioBratenor.Current.SendActionOnce("trend_button_remove", PageNames.QuotationPage, BratenorInputDevice.MOUSE, BratenorUserInput.BUTTON_CLICK, BratenorBurying.AUTO_EXPOSED, "多日分时减少");
        }
        /// <summary>
        /// 刷新按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Refresh_button_mouseup(object sender, MouseButtonEventArgs e)
        {
            // Uses the same cached ancestor lookup, but passes code 2 and no element, and sends no
            // analytics action.
            if (p_chart_Widget == null)
            {
                p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.Parent);
            }
            p_chart_Widget.add_mulity_trend((int) 2, null);
        }
        #endregion

        /// <summary>
        /// 所属的图表组。
        /// </summary>
        public chart_group_Widget p_chart_Widget;

        #region 大盘异动
        /// <summary>
        /// 指示是否显示涨跌停分析
        /// </summary>
        public bool is_show_limit_analysis = false;

        public Weldalio.Sdk.ModuleModel.Widget unusual_changes_widget;
            
        /// <summary>
        /// 右上角关闭按钮
        /// </summary>
        public Label del_button;

        public TitleBarConfig titleConfig;

        /// <summary>
        /// 异动的层
        /// </summary>
        public Canvas unusual_changes_canvas;

        /// <summary>
        /// 异动的按钮
        /// </summary>
        public Button unusual_action_button;

        /// <summary>
        /// 弹幕显示canvas
        /// </summary>
        public Canvas danmaku_canvas;

        /// <summary>
        /// 用户是否打开异动面板
        /// </summary>
        public bool is_user_open_unusual_canvas=false;
        #endregion
        ///<summary>上日涨停打标tag</summary>
        public PromptTag LimitUpTag;
        /// <summary>
        /// 上日打标tag
        /// </summary>
        public PromptTag LimitLowTag;
        ///<summary>重大事项打标tag</summary>
        public PromptTag BreakingNewsTag;

        public ComboBox volume_combo;

		/// <summary>
		/// 清除数据
		/// </summary>
		public Label clear_data_button;
        /// <summary>
        /// 新加锁定按钮
        /// </summary>
        public Label lock_zoom_button;

		/// <summary>
		/// Created by a field initialiser because the type setter adds it to the header for every
		/// chart type. It starts hidden.
		/// </summary>
		public Label set_button = new Label
        {
			Visibility = System.Windows.Visibility.Hidden,
            Padding = new Thickness(2),
			Margin = new Thickness(0, 0, 3, 0),
			Background = Brushes.Transparent,
        };
		/// <summary>
		///add按钮
		/// </summary>
		public Label add_button;
		/// <summary>
		/// reduce按钮
		/// </summary>
		public Label reduce_button;
		/// <summary>
		/// 刷新按钮
		///  </summary>
		public Label refresh_button;
        /// <summary>
        /// Starts hidden and is added to the header only in the index branch for company users.
        /// </summary>
        public Label edit_button = new Label
        {
            Visibility = System.Windows.Visibility.Hidden,
            Padding = new Thickness(2),
            Margin = new Thickness(0, 0, 3, 0),
            Background = Brushes.Transparent,
        };
		/// <summary>
		/// 标签下拉菜单
		/// </summary>
		public Label IndexCombox;

        /// <summary>
        /// Default value returned by the getter until a type is assigned; no layout exists until
        /// then.
        /// </summary>
        private BasicChartType m_BasicChartType = BasicChartType.index;
        /// <summary>
        /// 底层面板。两张图重叠。
        /// 下层图上显示涨跌停，使其不被上面的实线遮挡，同时加入射线。会影响鼠标响应。
        /// </summary>
        public System.Windows.Controls.Grid stack_grid = new Grid();
        /// <summary>
        /// Private container for the header and, in the main layout, the floating tag strip. It is
        /// docked at the top of root_panel.
        /// </summary>
        private Grid grid = new Grid();
        /// <summary>
        /// 画布。
        /// </summary>
        public ChartCanvas canvas = new ChartCanvas();
        /// <summary>
        /// 根面板。
        /// </summary>
        public DockPanel root_panel = new DockPanel { LastChildFill = true };
        /// <summary>
        /// 边框笔刷。
        /// </summary>
        public Brush border_brush = new SolidColorBrush(Color.FromRgb(0, 150, 255));
        /// <summary>
        /// 鼠标到顶端。
        /// </summary>
        public Border limit_border = new Border {HorizontalAlignment= HorizontalAlignment.Left };
        /// <summary>
        /// 配置属性用的弹出层
        /// </summary>
        public System.Windows.Controls.Primitives.Popup tip_Pop;
        /// <summary>
        /// The width 120 is only a default, since the add and reduce handlers set it to 112 and 80.
        /// </summary>
        private Label tip_txt = new Label { Width=120,Height=25,BorderThickness=new Thickness(1) };
        /// <summary>
        /// 周期菜单。
        /// </summary>
        public WeldalioComboBox cb_period_menu;
		/// <summary>
		/// Only shows root_panel; the rest of the layout is built when _BasicChartType is assigned.
		/// </summary>
		public Chart() {
			Content = root_panel;
        }

        /// <summary>
        /// 寻找底层水平面板上非Grid的实体。
        /// </summary>
        /// <returns></returns>
        public UIElement find_stack_grid_nogrid() {
            // Checks stack_grid's direct children in order and returns the first candle_event, or
            // null if there is none.
            foreach (var x in stack_grid.Children) {
                if (x is candle_event) {
                    return x as UIElement;
                }
            }
            return null;
        }

        /// <summary>
        /// 搜索九宫格浮块
        /// </summary>
        /// <returns></returns>
        public UIElement FindNineControl()
        {
            // Checks stack_grid's direct children in order and returns the first NineControl, or
            // null if there is none.
            foreach (var x in stack_grid.Children)
            {
                if (x is NineControl)
                {
                    return x as UIElement;
                }
            }
            return null;
        }
        public delegate void Call_back(string str);
        public event Call_back call_back_func;
    }
}
