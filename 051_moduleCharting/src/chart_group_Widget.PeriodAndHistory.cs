/*
 * Handles the menu toggles of a chart group (moving-average line, cross line, limit-up/limit-down
 * and news tags, gap display, danmaku overlay), period switching, and the history intraday popup
 * opened by double-clicking a daily candle. Most members branch on which navigator chart exists:
 * _trend_navi is tested first, and _candle_navi only when it is null. The popup window, the nested
 * trend_chart_group and the _history page are created once in show_history_trend and reused on
 * later calls. request_code_name fetches the security name asynchronously and then calls
 * reset_code_name to push it into the labels and packs.
 */
using Core.Pass;
using Module.Charting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Cache;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using Weldalio.UI.Controls;

namespace Module.Charting
{
	public partial class chart_group_Widget: Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.IChartGroup, Weldalio.Sdk.ModuleModel.ISecuritySettable, Weldalio.Sdk.IChartGroupConfigurable, Weldalio.Sdk.IChartFamilySettable, Weldalio.Sdk.ModuleModel.IRelativeSecurityType, Weldalio.Sdk.ModuleModel.IPeriodSettable, Weldalio.Sdk.ModuleModel.i_zoominable, Weldalio.Sdk.ModuleModel.i_can_selecteable, Weldalio.Sdk.ModuleModel.IStatisticConfigurable, Weldalio.Sdk.ModuleModel.i_set_dock_grid, Weldalio.Sdk.i_jeton_control_setable, Weldalio.Sdk.ModuleModel.IChangeTrendCanldeSettable, Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.IDoubleClick, Weldalio.Sdk.i_indictorKeys_settable, Weldalio.Sdk.ITradeInterface, Weldalio.Sdk.ModuleModel.IHistroyCharting, Weldalio.Sdk.ModuleModel.IDateTimeConfigurable, Weldalio.Sdk.ModuleModel.IWeekEventListenerNode
	{
		/// <summary>
		/// With a trend chart, the flag lives in its TrendAndMaPack or TradeTrendAndMaPack. With
		/// only a candle chart, it is mirrored by the toggle button named "MA" in list_toggle, so
		/// setting it flips that button rather than calling a pack.
		/// </summary>
		public bool menu_is_show_ma_line
		{
			set
			{
				if (_trend_navi != null)
				{
					if (_trend_navi.series_pack != null)
					{
						if (_trend_navi.series_pack is TrendAndMaPack)
						{
							(_trend_navi.series_pack as TrendAndMaPack).set_is_show_ma_line(value);
						}
						else if (_trend_navi.series_pack is TradeTrendAndMaPack)
						{
							(_trend_navi.series_pack as TradeTrendAndMaPack).set_is_show_ma_line(value);
						}
					}
				}
				else if (_candle_navi != null)
				{
					foreach (IconToggleButton btn in list_toggle)
					{
						if (btn != null && btn.Name == "MA")
						{
							btn.IsChecked = value;
						}
					}
				}
			}
			// Returns false when neither navigator exists or the trend pack is some other type.
			// For candle charts, the first button named "MA" decides.
			get
			{
				if (_trend_navi != null)
				{
					if (_trend_navi.series_pack != null)
					{
						if (_trend_navi.series_pack is TrendAndMaPack)
						{
							return (_trend_navi.series_pack as TrendAndMaPack).is_need_ma_line;
						}
						else if (_trend_navi.series_pack is TradeTrendAndMaPack)
						{
							return (_trend_navi.series_pack as TradeTrendAndMaPack).is_need_ma_line;
						}
					}
				}
				else if (_candle_navi != null)
				{
					foreach (IconToggleButton btn in list_toggle)
					{
						if (btn != null && btn.Name == "MA")
						{
							return btn.IsChecked.Value;
						}
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Write-only; the value is forwarded to OnPositionLineClick.
		/// </summary>
		public bool menu_is_show_position_line
		{
			set
			{
				OnPositionLineClick(value);
			}
		}

		/// <summary>
		/// The cross line's state is the visibility of grid_mask, so the getter is true only while
		/// the mask is Visible.
		/// </summary>
		public bool menu_is_show_cross_line
		{
			get
			{
				return grid_mask.Visibility == Visibility.Visible;
			}
			// The summary box is hidden at once on every false, even if the mask was already
			// collapsed.
			set
			{
				// 立刻隐藏顶栏摘要
				if (!value)
				{
					summary_box.Visibility = Visibility.Hidden;
				}
				// Only when a visible cross line is turned off is the top bar redrawn at the right
				// edge of the plot area (width minus ChartCanvas.default_plot_margin_x). This
				// keeps it from showing the last hovered position.
				if (grid_mask.Visibility == Visibility.Visible && !value)
				{
					Point pos = new Point(chart_grid.ActualWidth - ChartCanvas.default_plot_margin_x, 0);
					IndexTopBarDataUpate(pos);
				   
					// Only quotation groups and the 多空散户 style also refresh their UI info at that
					// position.
					if (is_quotation_chart_group || chart_style_type == ChartGroupType.多空散户)
					{
						UpdateUiInfo(pos);
					}
				}
				// The mask is Collapsed, which removes it from layout, while summary_box above
				// uses Hidden, which keeps its space.
				grid_mask.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				grid_mask.is_show_cross_line = value;

				if (value)
				{
					update_cross_and_slider();
				}

				// The show/hide event fires only for the group under the mouse, so a group changed
				// while the mouse is elsewhere does not broadcast.
				if (_event_show_hide_cross != null && this.IsMouseOver) 
				{
					_event_show_hide_cross(value); 
				}
			}
		}

		/// <summary>
		/// Does nothing without a trend chart. The tag with label " 涨停分析" is created lazily on the
		/// first set, except in the 多空散户 style.
		/// </summary>
		public bool is_show_limit_analysis
		{
			set
			{
				
				if (_trend_navi == null)
				{
					return;
				}

				if (_trend_navi.core_chart.LimitUpTag == null && this.chart_style_type != ChartGroupType.多空散户)
				{
					_trend_navi.core_chart.LimitUpTag = new PromptTag(" 涨停分析");
				}
				_trend_navi.core_chart.LimitUpTag.is_show = value;
			}
			// False unless both the trend chart and its tag exist.
			get
			{
				PromptTag tag = _trend_navi != null ? _trend_navi.core_chart.LimitUpTag : null;
				return _trend_navi != null && tag != null && _trend_navi.core_chart.LimitUpTag.is_show;
			}
		}
		/// <summary>
		/// Same lazy pattern as is_show_limit_analysis, for the limit-down tag labelled " 跌停分析".
		/// </summary>
		public bool is_show_limitlow_analysis
		{
			set
			{
				if (_trend_navi == null)
				{
					return;
				}

				if (_trend_navi.core_chart.LimitLowTag == null && this.chart_style_type != ChartGroupType.多空散户)
				{
					_trend_navi.core_chart.LimitLowTag = new PromptTag(" 跌停分析");
				}
				_trend_navi.core_chart.LimitLowTag.is_show = value;
			}
			get
			{
				PromptTag tag = _trend_navi != null ? _trend_navi.core_chart.LimitLowTag : null;
				return _trend_navi != null && tag != null && _trend_navi.core_chart.LimitLowTag.is_show;
			}
		}
		/// <summary>
		/// Unlike the two limit tags, this never creates BreakingNewsTag; it only toggles one that
		/// already exists.
		/// </summary>
		public bool is_show_important_event
		{
			set
			{
				if (_trend_navi == null)
				{
					return;
				}

				PromptTag tag = _trend_navi.core_chart.BreakingNewsTag;
				if (_trend_navi != null && tag != null)
				{
					_trend_navi.core_chart.BreakingNewsTag.is_show = value;
				}
			}
			get
			{
				PromptTag tag = _trend_navi != null ? _trend_navi.core_chart.BreakingNewsTag : null;
				return _trend_navi != null && tag != null && _trend_navi.core_chart.BreakingNewsTag.is_show;
			}
		}
		/// <summary>
		/// Pass-through to the CandlePack's _jeton_control. It reads null, and writes are dropped,
		/// when there is no candle chart or its pack is another type.
		/// </summary>
		public jeton_control get_jeton_control
		{
			get
			{
				if (_candle_navi != null)
				{
					if (_candle_navi.series_pack is CandlePack)
					{
						return (_candle_navi.series_pack as CandlePack)._jeton_control;
					}
				}
				return null;
			}
			set
			{
				if (_candle_navi != null)
				{
					if (_candle_navi.series_pack is CandlePack)
					{
						(_candle_navi.series_pack as CandlePack)._jeton_control = value;
					}
				}
			}
		}
		/// <summary>
		/// The setter stores the value on candle_cap. The getter reads the personal_center setting
		/// "function_set/information/show_gap", not candle_cap.
		/// </summary>
		public string is_show_cap
		{
			set
			{
				candle_cap.is_show_cap = value;
				// Each child of chart_grid is cast to ChartWidget here. Only visible CandlePack
				// charts rebuild their series with update_series_data(true).
				foreach (ChartWidget chart in chart_grid.Children)
				{
					if (chart.IsVisible)
					{
						if (chart.series_pack is CandlePack)
						{
							(chart.series_pack as CandlePack).update_series_data(true);
						}
					}
				}
			}
			get
			{
				string str = personal_center.instance.GetValue("function_set/information/show_gap");
				return str;
			}
		}
		/// <summary>
		/// On the first set while a trend chart exists, the danmaku view is built once. It is
		/// registered in DanmakuInstance under this widget, the shared target_element points at the
		/// trend chart's danmaku_canvas, and lm is attached to SizeChanged.
		/// </summary>
		public bool is_show_danmaku
		{
			set
			{

				if (m_danmaku_view == null && _trend_navi != null)
				{
					m_danmaku_view = new DanmakuView(ParentModule);
					DanmakuInstance.instance.target_element = _trend_navi.core_chart.danmaku_canvas;
					_trend_navi.SizeChanged += lm;
					DanmakuInstance.instance.dic_wid_to_danmaku_view[this] = m_danmaku_view;
					// The danmaku widget comes from the module host and is docked left in
					// danmaku_panel. It starts at height 0 and collapsed.
					danmaku_widget = ModuleHost.GetViewableModule(Weldalio.Sdk.ModuleModel.InternalKeys.Danmaku).CreateWidget();

					danmaku_panel.Children.Add(danmaku_widget);
					DockPanel.SetDock(danmaku_widget, Dock.Left);
					danmaku_widget.Height = 0;
					danmaku_widget.Visibility = Visibility.Collapsed;
					
				}
				// Button and widget visibility follow the value. Turning it off also calls
				// hide_danmaku(false).
				danmmaku_button.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				danmaku_widget.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				if (value == false)
				{
					DanmakuInstance.instance.hide_danmaku(false);
				}

			}

		}
		/// <summary>
		/// Write-only and acts only on false, collapsing every chart's top panel; true leaves
		/// titles as they are.
		/// </summary>
		public bool show_title
		{
			set
			{
				if (value == false)
				{
					foreach (object control in chart_grid.Children)
					{
						(control as ChartWidget).core_chart.top_panel.Visibility = Visibility.Collapsed;
					}
				}
			}
		}
		/// <summary>
		/// Answers only when the grid holds exactly one chart. Packs are matched by exact GetType,
		/// so subclasses fall through to "0".
		/// </summary>
		public string series_last_point_value
		{
			get
			{
				if (chart_grid.Children.Count == 1)
				{
					UIElement chart = chart_grid.Children[0];

					// The TrendAndMaPack branch returns the last moving-average value, not the
					// last price.
					if ((chart as ChartWidget).series_pack.GetType() == typeof(TrendAndMaPack))
					{
						TrendAndMaPack pack = (chart as ChartWidget).series_pack as TrendAndMaPack;
						if (pack != null) 
						{
							return pack.get_last_point_ma_value().ToString();
						}
					}
					else if ((chart as ChartWidget).series_pack.GetType() == typeof(StrengthPack))
					{
						StrengthPack pack = (chart as ChartWidget).series_pack as StrengthPack;
						if (pack != null)
						{
							return pack.get_last_point_value();
						}
					}
					else if ((chart as ChartWidget).series_pack.GetType() == typeof(InvestPack))
					{
						InvestPack pack = (chart as ChartWidget).series_pack as InvestPack;
						if (pack != null)
						{
							return pack.get_last_point_value();
						}
					}
					else if ((chart as ChartWidget).series_pack.GetType() == typeof(OffshoreFundsPack))
					{
						OffshoreFundsPack pack = (chart as ChartWidget).series_pack as OffshoreFundsPack;
						if (pack != null)
						{
							return pack.get_last_point_value();
						}
					}

				}
				return "0";
			}
		}
		public Weldalio.Sdk.ModuleModel.security_releted_type releted_type { get; set; } 

		/// <summary>
		/// Setting Periods.trend leaves _module_period and the data unchanged and only switches the
		/// charts' period menus to trend. Any other value is stored and pushed to every chart's
		/// pack and x axis.
		/// </summary>
		public Period module_period
		{
			get
			{
				return _module_period;
			}
			set
			{
				// The cross line is reset before any period change.
				reset_cross_line();
				if (value == Periods.trend)
				{
					// Charts are found by walking the visual tree, unlike the direct
					// chart_grid.Children loops elsewhere.
					foreach (ChartWidget chart in Helpers.find_visual_children<ChartWidget>(chart_grid))
					{
						if (chart.core_chart.cb_period_menu != null)
						{
							set_sel_period_by_peiod(chart.core_chart.cb_period_menu, Periods.trend);
						}
					}
					return;
				}
				_module_period = value;
				foreach (ChartWidget chart in Helpers.find_visual_children<ChartWidget>(chart_grid))
				{
					chart.series_pack.candle_period = _module_period;
					chart.core_chart.canvas.axis_x._period = _module_period;
					if (chart.core_chart.cb_period_menu != null)
					{
						set_sel_period_by_peiod(chart.core_chart.cb_period_menu, module_period);
					}
					// Only visible charts reload. The feed is stopped, the x axis cleared, then
					// the feed restarted, so the new period's data starts on an empty axis.
					if (chart.IsVisible)
					{
						chart.StopDataFeed();
						chart.series_pack.parent_canvas.axis_x.clear();
						chart.StartDataFeed();
						if (r_k_name_lab.IsVisible)
						{
							r_k_name_lab.Content = _module_period.ToString();
						}
						// The focus request is one-shot: the first visible candle chart takes
						// focus and the flag is cleared, so no later chart steals it.
						if (_foucs_return_to_chart_group && chart.series_pack is CandlePack)
						{
							chart.Focusable = true;
							chart.Focus();
							_foucs_return_to_chart_group = false;
						}
					}
				}
				// An open history popup is hidden because it belongs to the old period.
				if (_history_window != null && _history_window.IsVisible)
				{
					_history_window.Hide();
				}
				// The volume and amount charts are located by their titles, "成交量" and "成交额".
				set_volume_period(value);
				set_amount_period(value);
			}
		}
	    
		/// <summary>
		/// Does nothing when no chart titled "成交量" exists or its volume series is null.
		/// </summary>
		private void set_volume_period(Period value)
		{
			var volume_widget = find_chart("成交量") as ChartWidget;
			if (volume_widget == null)
			{
				return;
			}
			var real_pack = volume_widget.series_pack as candle_volume_pack;
			var volume_series = real_pack.gets_candle_volume_series;
			if (volume_series==null)
			{
				return;
			}
			volume_series.volume_candle_period = value;
		}

		/// <summary>
		/// The amount pack exposes its series through the same gets_candle_volume_series accessor
		/// as the volume pack.
		/// </summary>
		private void set_amount_period(Period value)
		{
			var amount_widget = find_chart("成交额") as ChartWidget;
			if (amount_widget == null)
			{
				return;
			}
			var real_pack = amount_widget.series_pack as candle_amount_pack;
			var amount_series = real_pack.gets_candle_volume_series;
			if (amount_series == null)
			{
				return;
			}
			amount_series.volume_candle_period = value;
		}

		/// <summary>
		/// Depth-first search of the visual tree for the first object whose type name contains
		/// "status_bar_Widget". Once m_status_bar_Widget is set, every later call, including the
		/// remaining siblings, returns at once. depth is passed down but never read.
		/// </summary>
		private void find_status_bar(int depth, DependencyObject obj)
		{

			if (m_status_bar_Widget != null)
			{
				return;
			}

			if (obj.GetType().ToString().Contains("status_bar_Widget"))
			{
				m_status_bar_Widget = obj;
			}

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); ++i)
			{
				find_status_bar(depth + 1, VisualTreeHelper.GetChild(obj, i));
			}
		}


		public WeldalioWindow history_window
		{
			get
			{
				return _history_window;
			}
		}
		
		/// <summary>
		/// Builds the 560×375 popup. Its owner is the window hosting this widget, its content is
		/// history_dock_panel, it is placed manually and it shares this widget's Resources.
		/// </summary>
		void init_popup_and_trend()
		{
			_history_window = new WeldalioWindow(false,false)
			{
				Title = "历史分时",
				Width = 560,
				Name = "history_popup",
				Height=375,
				ShowInTaskbar= true
			};

			WeldalioWindow WeldalioWindow = Window.GetWindow(this) as WeldalioWindow;
			find_status_bar(0, WeldalioWindow);
			_history_window.Owner = WeldalioWindow as Window;
			_history_window.WindowStartupLocation = WindowStartupLocation.Manual;
			_history_window.Content = history_dock_panel;
			_history_window.Resources = this.Resources;
			// The popup hides whenever this chart group becomes invisible, and is re-placed by
			// RestPopUpWindow when it returns to the Normal state.
			this.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
			{
				if (this.IsVisible == false && _history_window.IsVisible)
				{
					_history_window.Hide();
				}
			};

			_history_window.StateChanged += delegate(object sender, EventArgs e)
			{
				if ((sender as WeldalioWindow).WindowState == WindowState.Normal)
				{
					RestPopUpWindow();
				}
			};

			// The popup follows the owner window as it moves.
			WeldalioWindow.LocationChanged += new EventHandler(main_window_location_changed);
			_history_window.Loaded += delegate(object sender, RoutedEventArgs e)
			{
				_history_window.SetTitleContent(HistoryInfo);
				// Clicks on the close button are marked handled and hide the popup. The window is
				// never closed, so the same instance can be shown again (a closed WPF window
				// cannot be).
				_history_window.CloseButton.PreviewMouseDown += delegate(object sender2, MouseButtonEventArgs e2)
				{
					_history_window.Hide();
					e2.Handled = true;
				};
			};
		}
		/// <summary>
		/// Keeps a visible popup on the owner's left edge, with its bottom on the owner's bottom.
		/// For example, owner Top 100, ActualHeight 900 and popup Height 375 give Top 625.
		/// </summary>
		private void main_window_location_changed(object sender, EventArgs e)
		{
			if (_history_window != null)
			{
				if (_history_window.IsVisible)
				{
					var owner = Window.GetWindow(this) as WeldalioWindow;
					_history_window.Left = owner.Left;
					_history_window.Top = owner.Top + (owner.ActualHeight - _history_window.Height);
				}
			}
		}
		private DateTime _history_trend_date;

		public DateTime history_trend_date 
		{
			get
			{
				return _history_trend_date;
			}
			// A pending notice is cleared with recover_popup_content before the new date is
			// stored.
			set
			{
				if (is_nofity_lb_show)
				{
					recover_popup_content();
				}
				_history_trend_date = value;
			}
		}

		bool _is_history_lastest_day;
		public bool is_history_lastest_day
		{
			get
			{
				return _is_history_lastest_day;
			}
			set
			{
				_is_history_lastest_day = value;
			}
		}

		bool _is_history_trend;
		public bool is_history_trend
		{
			set
			{
				_is_history_trend = value;
			}

			get
			{
				return _is_history_trend;
			}
		}

		/// <summary>
		/// kv_pair.Key is the day to show, and kv_pair.Value becomes each pack's
		/// is_history_lastest_day flag. The window is rebuilt whenever it is missing or not loaded.
		/// </summary>
		void show_history_trend(KeyValuePair<DateTime, bool> kv_pair)
		{
			if (_history_window == null || !this._history_window.IsLoaded)
			{
				init_popup_and_trend();
			}
			// The first call creates a nested chart group: Basic family, TrendAndMaPack and
			// VolumePack indicators, no tag, history mode, docked at the bottom.
			if(trend_chart_group == null)
			{
				
				trend_chart_group = ModuleHost.GetViewableModule(Weldalio.Sdk.ModuleModel.InternalKeys.ChartGroup).CreateWidget();
				trend_chart_group.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
				(trend_chart_group as Weldalio.Sdk.IChartFamilySettable).family = Weldalio.Sdk.chart_family.Basic;
				(trend_chart_group as Weldalio.Sdk.i_indictorKeys_settable).indicatorKeys = new List<string>() { Weldalio.Sdk.indictorskeys.TrendAndMaPack,Weldalio.Sdk.indictorskeys.VolumePack};
				(trend_chart_group as Weldalio.Sdk.IChartGroupConfigurable).show_tag = false;
				(trend_chart_group as Weldalio.Sdk.ModuleModel.IDateTimeConfigurable).is_history_trend = true;
				trend_chart_group.BorderThickness = new Thickness(2);
				DockPanel.SetDock(trend_chart_group, Dock.Bottom);
				// For the listed Shanghai/Shenzhen and StockOff markets, the group is wrapped in a
				// tab container next to a HistorySuperTraderPage. For other markets it goes into
				// the dock panel alone.
				if (security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.StockOff))
				{
					_history = new HistorySuperTraderPage { security_name= security_name };
					_history.ChangeSecurity(security);
					_history.ChangeDate(kv_pair.Key, kv_pair.Value);
					_history_tab = CreateSuperTradeTab(trend_chart_group, _history);
					
					history_dock_panel.Children.Add(_history_tab);
				}
				else{
					history_dock_panel.Children.Add(trend_chart_group);
				}
				
			}
			else if (security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.StockOff)&&_history!=null) 
			{
				_history_tab.SelectedIndex = 0;
				_history.security_name = security_name;
				_history.ChangeSecurity(security);
				_history.ChangeDate(kv_pair.Key, kv_pair.Value);
   
			}
			
			// If the nested grid is hidden while its default layout holds a DockPanel, its popup
			// content is restored first.
			WidgetLayout layout = (trend_chart_group as chart_group_Widget).GetDefaultLayout();
			if ((trend_chart_group as chart_group_Widget).chart_grid.IsVisible == false && layout != null && layout.Content is DockPanel)
			{
				(trend_chart_group as chart_group_Widget).recover_popup_content();
			}

			(trend_chart_group as IDateTimeConfigurable).history_trend_date = kv_pair.Key;
			// Date as yyyy/MM/dd. The weekday is taken from weekdays indexed by DayOfWeek, where
			// Sunday is 0.
			HistoryInfo = "历史分时 - " + kv_pair.Key.ToString("yyyy/MM/dd") + " " + weekdays[(int)kv_pair.Key.DayOfWeek] + " page up/page down日期切换";
	 
			foreach (ChartWidget chart in (trend_chart_group as chart_group_Widget).chart_grid.Children)
			{

				// Trend, volume and beat packs get the history date and latest-day flag. The trend
				// pack also gets the name and code in its title bar.
				if (chart.series_pack is TrendAndMaPack || chart.series_pack is VolumePack || chart.series_pack is BeatPack)
				{
 
					(chart.series_pack as IDateTimeConfigurable).is_history_trend = true;
					(chart.series_pack as IDateTimeConfigurable).is_history_lastest_day = kv_pair.Value;
					(chart.series_pack as IDateTimeConfigurable).history_trend_date = kv_pair.Key;
				}
				if (chart.series_pack is TrendAndMaPack)
				{
 
					TitleBarDataNotifyEventArgs title_args = new TitleBarDataNotifyEventArgs();
					title_args.FieldDataDic.Add(Weldalio.Sdk.QuoteField.security_name, new FieldValue(security_name));
					title_args.FieldDataDic.Add(Weldalio.Sdk.QuoteField.full_code, new FieldValue(security.code.ToString()));
					chart.core_chart.titleConfig.ApplyData(null,title_args);
				}
			}
			
			(trend_chart_group as Weldalio.Sdk.ModuleModel.ISecuritySettable).security = _security;
			// A minimized popup is shown if hidden and restored to Normal.
			if (_history_window.WindowState == WindowState.Minimized)
			{
				if (!_history_window.IsVisible)
				{
					_history_window.Show();
				}
				_history_window.WindowState = WindowState.Normal;
				_history_window.WindowState = WindowState.Normal;
			}
			
			// Before the first load, the position is computed before Show. The title is set here
			// as well as in the Loaded handler.
			if (history_window.IsLoaded==false)
			{
				RestPopUpWindow();
				_history_window.Show();
				_history_window.SetTitleContent(HistoryInfo);
			}
			else
			{
				if (!_history_window.IsVisible)
				{
					_history_window.Show();
				}
				_history_window.SetTitleContent(HistoryInfo);
			}
 
		}
		/// <summary>
		/// Applies the same per-chart history setup as show_history_trend to any chart group, with
		/// a caller-supplied name and code. chartgroup must be a chart_group_Widget.
		/// </summary>
		public void set_history_trend(Widget chartgroup, KeyValuePair<DateTime, bool> kv_pair,string securityname,string fullcode)
		{
			foreach (ChartWidget chart in (chartgroup as chart_group_Widget).chart_grid.Children)
			{
				if (chart.series_pack is TrendAndMaPack || chart.series_pack is VolumePack || chart.series_pack is BeatPack)
				{
					(chart.series_pack as IDateTimeConfigurable).is_history_trend = true;
					(chart.series_pack as IDateTimeConfigurable).history_trend_date = kv_pair.Key;
					(chart.series_pack as IDateTimeConfigurable).is_history_lastest_day = kv_pair.Value;
				}
				if (chart.series_pack is TrendAndMaPack)
				{
					TitleBarDataNotifyEventArgs title_args = new TitleBarDataNotifyEventArgs();
					title_args.FieldDataDic.Add(Weldalio.Sdk.QuoteField.security_name, new FieldValue(securityname));
					title_args.FieldDataDic.Add(Weldalio.Sdk.QuoteField.full_code, new FieldValue(fullcode));
					chart.core_chart.titleConfig.ApplyData(null, title_args);
				}
			}
		}

		/// <summary>
		/// Places the popup near the owner's bottom-left corner. For example, owner Top 50, Left
		/// 100, ActualHeight 800 and popup Height 375 give Top 50+800−375−30 = 445 and Left 110. A
		/// maximized owner uses Top 0 and Left −8.
		/// </summary>
		private void RestPopUpWindow()
		{

			double top = _history_window.Owner.Top;
			double left = _history_window.Owner.Left;
			if (_history_window.Owner.WindowState == WindowState.Maximized)
			{
				top = 0;
				left = -8;
			}

			_history_window.Top = top + (_history_window.Owner.ActualHeight - _history_window.Height - 30 );
			_history_window.Left = left + 10;
		}

		/// <summary>
		/// Builds a right-oriented two-tab container: the trend chart group and "超级盘口". Switching
		/// tabs resizes and re-places the popup.
		/// </summary>
		private WidgetContainer CreateSuperTradeTab(Widget trend_chart_group,HistorySuperTraderPage history)
		{
			WidgetContainer re = new WidgetContainer(true);
			TabItemAnimation trend_tag = re.AddWidget_Animation(trend_chart_group, "Charting.Trend", "分时走势");
			trend_tag.TbOriention = TabItemOrientation.Right;
			re.SelectionChanged += delegate(object sender,SelectionChangedEventArgs e)
			{
				// SelectionChanged bubbles up from nested selectors, so events whose non-null
				// source is not a TabControl are ignored.
				if (e.Source != null &&  (e.Source as TabControl) == null)
				{
					return;
				}
				// The trend tab restores 560×375.
				if (trend_tag.IsSelected)
				{
					_history_window.Width = 560;
					_history_window.Height = 375;
					RestPopUpWindow();
				}
				else
				{
					// The other tab opens at 1060 wide and up to 800 high when this permission
					// check passes, otherwise at 860 and up to 600. Height is owner height minus
					// 60, never below 0. For example, an owner 700 high gives min(800, 640) = 640.
					if (DataService.Current.auth_info.IsServicePermission(36, 1))
					{
						_history_window.Width = 1060;
						_history_window.Height = Math.Max(Math.Min(800, _history_window.Owner.ActualHeight - 60), 0);
						RestPopUpWindow();
					}
					else
					{
						_history_window.Width = 860;
						_history_window.Height = Math.Max(Math.Min(600, _history_window.Owner.ActualHeight - 60), 0);
						RestPopUpWindow();
					}
					WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.ExternalView,BratenorUserInput.Switch,BratenorBurying.Current,"超级盘口");
				}
			};
			re.AddWidget_Animation(history, "Common.SuperHandicap", "超级盘口", null).TbOriention = TabItemOrientation.Right;

			return re;
		}

		/// <summary>
		/// Only candle charts at the day period open history. The click X is mapped to a day, and
		/// default(DateTime) means no candle was hit.
		/// </summary>
		private void on_candle_double_click(ChartWidget cn, MouseButtonEventArgs e)
		{
			//必须日K
			if (cn.series_pack is CandlePack && module_period == Periods.day)
			{
				Point pos_ = e.GetPosition(grid_mask);
				double x_ = pos_.X;
				KeyValuePair<DateTime, bool> kv_pair = (cn.series_pack as CandlePack).HistoryMouseXToDateTime(x_);
				// Clicks at Y 36 or less relative to grid_mask are ignored.
				if(kv_pair.Key != default(DateTime) && pos_.Y > 36)
				{
					show_history_trend(kv_pair);
					this.RestPopUpWindow();
				}
			}
		}

		/// <summary>
		/// Requests code, previous close, name and latest price. A-share and ShanghaiRisk
		/// securities in the 分时行情 style also request limit prices and the first ask/bid levels.
		/// </summary>
		public void request_code_name()
		{
			List<Weldalio.Sdk.Field> args_fields = new List<Weldalio.Sdk.Field> { 
					(Field)QuoteFields.full_code, (Field)QuoteFields.prev_close, (Field)QuoteFields.security_name,
					(Field)QuoteFields.latest,
			};
			if (_security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) && chart_style_type == ChartGroupType.分时行情)
			{
				args_fields.Add((Field)QuoteFields.upperlim);
				args_fields.Add((Field)QuoteFields.lowerlim);
				args_fields.Add((Field)QuoteFields.ask_count_1);
				args_fields.Add((Field)QuoteFields.ask_price_1);
				args_fields.Add((Field)QuoteFields.bid_price_1);
			}
			// Any earlier request is cancelled, so only the newest reply updates the name.
			if (_code_name_requestor != null)
			{
				_code_name_requestor.Cancel();
			}
			var args = new RealtimeRequestArgs(new Security[]{ _security }, args_fields);
			_code_name_requestor = DataService.Current.Provider.SendRequest(args) as Requestor;
			_code_name_requestor.DoneUI((Requestor _, ReplyData data) =>
			{
				
				var args_reply = data as Weldalio.Sdk.Quotes.RealtimeReplyData;
				// The requestor is handed to GC_Timer_Instance. A reply without this security
				// changes nothing.
				GC_Timer_Instance.GetInstance().AddNewRequest(_);
				if (!args_reply.data.ContainsKey(_security))
				{
					return;
				}
				try
				{
					// Exceptions while reading the reply are swallowed. The name, header and
					// labels then stay as they were.
					var name = args_reply.data[_security][(Field)QuoteFields.security_name].ValueAs<string>();
					security_name = name;
					if (_is_quotation_chart_group )
					{
						set_belongs_header(false);
					}
					reset_code_name();
					// The limit button and the important-events request run only for a visible
					// trend chart in the 分时行情 style.
					if (_trend_navi != null && _trend_navi.IsVisible && chart_style_type == ChartGroupType.分时行情)
					{
						init_upperlim_btn(_security, args_reply, name);
						do_important_request(_security, name);
					}
				}
				catch (Exception)
				{
				}
			});
			_code_name_requestor.FailUI ((Requestor _, FailData data) =>
			{
				MessageBox.Show(data.message);
			});
		}

		/// <summary>
		/// Pushes security_name into the candle header, trimmed and coloured by the self-stock
		/// brush key, and into the trend pack, untrimmed. The candle labels update only while the
		/// candle chart is Visible.
		/// </summary>
		void reset_code_name()
		{
			string brush_keys = Helpers.GetSelfStockBrushColorKey(security);
			if (_candle_navi != null && _candle_navi.Visibility == Visibility.Visible)
			{
				security_name_lab.Content = security_name.Trim();//去掉发过来的多余字符
				string over_title = module_period.ToString();
				r_k_name_lab.Content = over_title;
				security_name_lab.SetForegroundKey(brush_keys);
			}
			if (_trend_navi != null)
			{
				if (_trend_navi.series_pack is TrendAndMaPack)
				{
					(_trend_navi.series_pack as TrendAndMaPack).security_name = security_name;
				}
				if (_trend_navi.series_pack is TradeTrendAndMaPack)
				{
					(_trend_navi.series_pack as TradeTrendAndMaPack).security_name = security_name;
				}
			}
		}
	}
}
