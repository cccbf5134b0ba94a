/*
 * Keeps a chart group's header, indicator toggle buttons, crosshair and futures overlays in step
 * with the security, page and period it shows. Most property setters act as commands. Turning
 * quotation mode on reveals toolbar buttons and reapplies the saved indicator layout through
 * init_main_candle_serise. move_to_datetime and datetime_axis_unloaded_location send a time range
 * through move_cross_to_datetime, which turns dates into x positions with the
 * find_relative_mouse_x helpers and then refreshes the summaries of visible charts. Position and
 * resting-order lines are cleared and redrawn on the trend chart on every call, by mapping prices
 * to y values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
namespace Weldalio.Widgets
{
	/// <summary>
	/// Interaction logic for chart_group_widget.xaml
	/// </summary>
	public partial class chart_group_Widget
	{
		// 重置代码条区的 代码和码表
		void reset_code_name()
		{

			// The colour key is computed up front but is applied only in the visible-candle branch
			// below.
			string key = Weldalio.Sdk.Helpers.GetSelfStockBrushColorKey(security);
			if (_candle_navi != null)
			{
				// The candle header is rewritten only while its navigator is visible; a hidden
				// navigator keeps its old name and period text until a later call.
				if (_candle_navi.Visibility == System.Windows.Visibility.Visible)
				{
					// The candle label gets the trimmed name, while the trend packs below receive
					// the untrimmed name.
					this.security_name_lab.Content = Weldalio.Sdk.Helpers.GetCNString2LanguageString(security_name.Trim());
					string str = this.module_period.ToString();
					this.r_k_name_lab.Content = str;
					security_name_lab.SetForegroundKey(key);
				}
			}
			if (_trend_navi != null)
			{
				// Only TrendAndMaPack and TradeTrendAndMaPack packs take a name here; any other
				// trend pack leaves its header as it was.
				if (_trend_navi.series_pack is Weldalio.Widgets.TrendAndMaPack)
				{
					(_trend_navi.series_pack as TrendAndMaPack).security_name = Weldalio.Sdk.Helpers.GetCNString2LanguageString(security_name);
				}
				if (_trend_navi.series_pack is Weldalio.Widgets.TradeTrendAndMaPack)
				{
					(_trend_navi.series_pack as TradeTrendAndMaPack).security_name = Weldalio.Sdk.Helpers.GetCNString2LanguageString(security_name);
				}
			}
		}

		/// <summary>
		/// 行情页多股同列指数字段处理
		/// </summary>
		public bool is_can_be_foucs
		{
			get
			{
				return _is_can_be_focus;
			}
			set
			{
				_is_can_be_focus = value;
				// Re-running the command wiring attaches the focus handler exactly when the flag
				// is true, and assigning the same value twice still leaves a single handler.
				this.app_set_focus_cast_command();
			}
		}
		/// <summary>
		/// Write-only; it stores the flag without any side effect.
		/// </summary>
		public bool set_is_in_quotation { set { is_in_quotation = value; } }

		public bool is_quotation_chart_group
		{
			get
			{
				return _is_quotation_chart_group;
			}
			set
			{

				// The field is stored first, so it is set on every path, including the early
				// return in the candle branch.
				_is_quotation_chart_group = value;
				//加载到行情页一定会设置这个值
				if (value && family == Sdk.chart_family.family_trend)
				{
					// This branch casts series_pack with as and calls through it, so _trend_navi
					// must exist and hold a TrendAndMaPack when value is true in trend mode.
					_trend_navi.core_chart.add_button.Visibility = Visibility.Visible;
					_trend_navi.core_chart.reduce_button.Visibility = Visibility.Visible;
					_trend_navi.core_chart.refresh_button.Visibility = Visibility.Visible;
					//闪电图加载时会自动运行下列代码
					add_mulity_trend = new Weldalio.Sdk.delegate_add_mulity_trend((_trend_navi.series_pack as TrendAndMaPack).add_mulity_trend);
				}

				if (family == Sdk.chart_family.family_candle)
				{
					if (!value)
					{
						//闪电图设置为K线 
						if (_event_move_cross != null)
						{
							// When a move-cross callback has been set, any visible toggle
							// captioned MA or 均线 is checked before the layout is reapplied.
							foreach (UIElement uie in toggle_panel.Children)
							{
								if (uie is IconToggleButton && (uie as IconToggleButton).Visibility == Visibility.Visible)
								{
									string key = (uie as IconToggleButton).Content.ToString();
									if (key == "MA" || key == "均线")
									{
										(uie as IconToggleButton).IsChecked = true;
									}
								}
							}
						}
						// Only the stockbar style reloads the saved indicators here; the return
						// then skips the reload at the end of the setter.
						if (_chart_style_type == ChartGroupType.stockbar)
						{
							init_main_candle_serise();
						}
						return;
					}
					if (_candle_navi != null)
					{
						// With value true in candle mode, the extra candle toolbar buttons,
						// including chufuquan_button, become visible and the pack is flagged as
						// being on the quotation page.
						_candle_navi.core_chart.lock_zoom_button.Visibility = Visibility.Visible;

						_candle_navi.core_chart.clear_data_button.Visibility = Visibility.Visible;
						_candle_navi.core_chart.chufuquan_button.Visibility = Visibility.Visible;
						_candle_navi.core_chart.add_button.Visibility = Visibility.Visible;
						_candle_navi.core_chart.reduce_button.Visibility = Visibility.Visible;
						_candle_navi.core_chart.refresh_button.Visibility = Visibility.Visible;
						(_candle_navi.series_pack as CandlePack).IsInQuotationPage = true;
						_candle_navi.core_chart.set_button.Visibility = Visibility.Visible;
					}
				}
				else
				{
					// For any family other than candle, only a true value with an existing trend
					// navigator marks the trend pack as being on the quotation page.
					if (value && _trend_navi != null)
					{
						(_trend_navi.series_pack as TrendAndMaPack).is_in_quotation_page = true;
					}
				}

				// Every path except the candle false-value path ends by reapplying the saved
				// indicator layout.
				init_main_candle_serise();
			}
		}
		/// <summary>
		/// Applies the saved indicator layout for page_name. Visible toggles named in the list are
		/// checked, every other visible toggle is unchecked, and for candles the main overlay pack
		/// is chosen from the checked overlay names. Example: the value "MA,MACD" checks MA and
		/// MACD and adds MA to init_main_candles. Only MA can become cur_show_pack.
		/// </summary>
		void init_main_candle_serise()
		{
			string index = "";
			// is_first_init stays true only while this method runs and is reset at its end.
			is_first_init = true;
			if (this.family == Sdk.chart_family.family_trend)
			{
				index = personal_center.instance.GetLayoutValue(page_name, "trend_index");
			}
			else
			{
				index = personal_center.instance.GetLayoutValue(page_name, "candle_index");
			}
			System.Collections.Generic.List<string> init_main_candles = new System.Collections.Generic.List<string>();
			// Splitting keeps empty entries, so a value such as "MA," yields "MA" and "", and the
			// empty entry matches no button.
			string[] indexes = index.Split(new char[] { ',' });
			for (int i = 0; i < indexes.Length; i++)
			{
				// Each saved entry is compared against every visible toggle, so a name that
				// appears twice in the layout checks the same button twice.
				foreach (UIElement uie in toggle_panel.Children)
				{
					if (uie is IconToggleButton && (uie as IconToggleButton).Visibility == Visibility.Visible)
					{
						string str = (uie as IconToggleButton).Content.ToString();
						string str_name = str;
						// Matching uses the normalised name from TurnBtnContent, but the original
						// caption str is what gets stored in init_main_candles.
						str_name = TurnBtnContent(str);
						if (indexes[i].Equals(str_name))
						{
							// Any exception raised while checking the button is swallowed, so one
							// failing toggle does not stop the rest of the layout.
							try
							{
								(uie as ToggleButton).IsChecked = true;
							}
							catch { }
							if (this.family == Sdk.chart_family.family_candle)
							{
								// Only these names count as main-chart overlays; other checked
								// indicators are not considered when picking cur_show_pack.
								if (str_name == "MA" || str_name == "BOLL" || str_name == "EXPMA" || str_name == "BBI" || str_name == "9zhuan" || str_name == "ENE" || str_name == "DKX" || str_name == "OBV" || str_name == "资金仓位")
								{
									init_main_candles.Add(str);
								}
							}
						}

					}
				}
			}
			// Second pass: a visible toggle whose normalised name is absent from the layout is
			// unchecked, and hidden toggles keep their state.
			foreach (UIElement uie in toggle_panel.Children)
			{
				if (uie is IconToggleButton && (uie as IconToggleButton).Visibility == Visibility.Visible)
				{
					string str = (uie as IconToggleButton).Content.ToString();
					string str_name = str;
					str_name = TurnBtnContent(str);
					bool flag = false;
					for (int i = 0; i < indexes.Length; i++)
					{
						if (indexes[i].Equals(str_name))
						{
							flag = true;
						}
					}
					if (!flag)
					{
						(uie as ToggleButton).IsChecked = false;
					}
				}
			}

			if (this.family == Sdk.chart_family.family_candle)
			{
				bool has_pack = false;
				SecuritySeriesPack pack = null;
				// The loops run to the end, so the last matching pair wins. Because
				// init_main_candles follows layout order, "BOLL,MA" ends with the MA pack if both
				// packs exist.
				foreach (string key in init_main_candles)
				{
					foreach (SecuritySeriesPack key2 in (_candle_navi.series_pack as CandlePack).AllMainSerise)
					{
						if (key == key2.pack_name)
						{
							has_pack = true;
							pack = key2;
						}
					}
				}
				// When no saved overlay matches a pack in AllMainSerise, cur_show_pack is cleared
				// rather than left at its previous value.
				if (has_pack)
				{
					(_candle_navi.series_pack as CandlePack).cur_show_pack = pack as CandleBasePack;
				}
				else
				{
					(_candle_navi.series_pack as CandlePack).cur_show_pack = null;
				}
			}
			is_first_init = false;
		}
		/// <summary>
		/// Maps a toggle caption to the name used in the saved layout and in pack names. Unlisted
		/// captions are returned unchanged, so "MACD" stays "MACD" while "牛熊线" becomes "BBI".
		/// </summary>
		public string TurnBtnContent(string str)
		{
			string str_name = str;
			if (str == "W&R")
			{
				str_name = "WR";
			}
			else if (str == "成交量")
			{

				str_name = "volume";
			}
			else if (str == "成交额")
			{

				str_name = "amount";
			}
			else if (str == "主力")
			{

				str_name = "zhuli";
			}
			else if (str == "持仓量")
			{
				str_name = "position";
			}
			else if (str == "牛熊线")
			{
				str_name = "BBI";
			}
			else if (str == "神奇九转")
			{
				str_name = "9zhuan";
			}
			else if (str == "多空线")
			{
				str_name = "DKX";
			}
			else if (str == "L2-资金抄底")
			{
				str_name = "资金抄底";
			}
			else if (str == "L2-资金仓位")
			{
				str_name = "资金仓位";
			}
			return str_name;
		}
		public bool is_sizechanged_request
		{
			get
			{
				return _is_sizechanged_request;
			}
			set
			{
				_is_sizechanged_request = value;
				// Only a true value on a visible group has an effect; setting false or setting
				// while hidden just stores the flag.
				if (value == false) return;
				if (this.IsVisible == false) return;
				// find_visual_children walks the visual tree, so nested ChartWidgets are restarted
				// too, not only direct children of chart_grid.
				foreach (ChartWidget curr_chart in chart_grid.find_visual_children<ChartWidget>().Where(item => item.IsVisible == true))
				{
					curr_chart.RestartDataFeed();
				}
			}
		}

		public bool is_show_supertrade
		{
			set
			{
				// The assigned value is not read. Any assignment creates the panel once and adds
				// it to _dock_grid if it is not already there.
				if (_dock_grid == null) return;
				if (superTrade == null)
				{
					superTrade = new FloatSuperTrade();
				}
				if (!_dock_grid.Children.Contains(superTrade))
				{
					_dock_grid.Children.Add(superTrade);
				}
			}
		}
		public bool is_can_move_float
		{
			get
			{
				return _is_can_move_float;
			}
			set
			{
				if (_dock_grid == null) return;
				// Re-assigning the current value does nothing, which keeps the margin below from
				// growing twice.
				if (_is_can_move_float == value)
				{
					return;
				}
				if (value)
				{
					// Floating mode moves summary_box from root_grid into _dock_grid, hidden if
					// root_grid is not visible at that moment.
					root_grid.Children.Remove(summary_box);
					if (!_dock_grid.Children.Contains(summary_box))
					{
						_dock_grid.Children.Add(summary_box);
						if (root_grid.IsVisible == false)
						{
							summary_box.Visibility = Visibility.Hidden;
						}
					}
					Grid.SetColumnSpan(summary_box, _dock_grid.ColumnDefinitions.Count);
					//修改leftmargin
					double total_lengh = 0.0;
					// The left margin grows by the actual widths of the columns before the box's
					// column. For column 2 with widths 100 and 80, Left grows by 180.
					int colspost = Grid.GetColumn(summary_box);
					for (int m_i = 0; m_i < colspost; m_i++)
					{
						ColumnDefinition one = _dock_grid.ColumnDefinitions[m_i];
						total_lengh = total_lengh + one.ActualWidth;
					}
					summary_box.Margin = new Thickness(summary_box.Margin.Left + total_lengh, summary_box.Margin.Top, summary_box.Margin.Right, summary_box.Margin.Bottom);

					is_need_rest_float_window = true;
					summary_box.AddMoveHandle();
				}
				else
				{
					// Docking back restores single-cell spans and a fixed 58,40 margin, which
					// discards any offset added while floating.
					_dock_grid.Children.Remove(summary_box);
					if (!root_grid.Children.Contains(summary_box))
					{
						root_grid.Children.Add(summary_box);
					}
					Grid.SetColumnSpan(summary_box, 1);
					Grid.SetRowSpan(summary_box, 1);
					summary_box.Margin = new Thickness(58, 40, 0, 0);
					summary_box.RemoveMoveHander();
				}
				// The flag is stored last, so a missing _dock_grid leaves both the layout and the
				// flag unchanged.
				_is_can_move_float = value;
			}
		}

		public ChartGroupType chart_style_type
		{
			get
			{
				return _chart_style_type;
			}
			set
			{
				_chart_style_type = value;
				//设为K线
				if (value == ChartGroupType.stockbar)
				{
					// Only the first CandlePack chart receives the stockbar style; other style
					// values are only stored.
					foreach (ChartWidget widget in chart_grid.Children)
					{
						if (widget.series_pack is CandlePack)
						{
							(widget.series_pack as CandlePack).parent_chart_style_type = value;
							break;
						}
					}
				}
			}
		}

		public bool is_show_deputy_bar
		{
			set
			{
				foreach (ChartWidget chart in this.chart_grid.Children)
				{
					// Summary-reporter charts keep their top panel whatever the value.
					if (!chart.is_summary_reporter)
					{
						chart.core_chart.top_panel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
					}
				}
			}
		}
		public bool is_drag_cross
		{
			set
			{
				// The value is not read; set_cross_line_style on grid_mask is called once per
				// chart in chart_grid.
				foreach (ChartWidget chart in this.chart_grid.Children)
				{
					grid_mask.set_cross_line_style();
				}
			}
		}
		public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.DateTime, double>> big_trade_series_data
		{
			set
			{
				//像套利界面大宗交易页面一样多布局，布局内的大宗交易走这
				if (_trend_navi != null && _trend_navi.series_pack is BigTradePack)
				{
					(_trend_navi.series_pack as BigTradePack).big_trade_series_data = value;
				}
				// The data is forwarded only when the trend navigator holds a BigTradePack; in any
				// other case the assignment is dropped.
				return;
			}
		}

		public string main_index_name
		{
			get
			{
				// Returns "" both when there is no candle navigator and when no main overlay pack
				// is shown.
				if (_candle_navi == null) return "";
				CandleBasePack pack = (_candle_navi.series_pack as CandlePack).cur_show_pack;
				if (pack == null) return "";
				return pack.pack_name;
			}
			set
			{
				if (_candle_navi == null) return;
				// The first pack with a matching name becomes current; a name with no match leaves
				// the current pack unchanged.
				foreach (SecuritySeriesPack pack in (_candle_navi.series_pack as CandlePack).AllMainSerise)
				{
					if (value == pack.pack_name)
					{
						(_candle_navi.series_pack as CandlePack).cur_show_pack = pack as CandleBasePack;
						return;
					}
				}
			}
		}
		public string select_index_name
		{
			get
			{
				string tmp_val = "";
				// The result lists the Name of each checked button followed by a comma, for
				// example "a,b,", and is "" when none is checked.
				foreach (IconToggleButton curr_btn in this.list_toggle)
				{
					if ((bool)curr_btn.IsChecked)
					{
						tmp_val = tmp_val + curr_btn.Name + ",";
					}
				}
				return tmp_val;
			}
			set
			{
				// The setter does a substring search for Name plus comma, so it expects the
				// comma-terminated form the getter produces. Hidden buttons are always unchecked.
				string tmp_val = value;
				foreach (IconToggleButton curr_btn in this.list_toggle)
				{
					if (curr_btn.Visibility == Visibility.Visible && tmp_val.IndexOf(curr_btn.Name + ",") >= 0)
					{
						curr_btn.IsChecked = true;
					}
					else
					{
						curr_btn.IsChecked = false;
					}
				}
			}
		}
		public Sdk.ModuleModel.weldalio_function weldalio_func
		{
			get
			{
				// The getter always reports weldalio_function.no whatever was last assigned.
				return Sdk.ModuleModel.weldalio_function.no;
			}
			set
			{
				if (value == Sdk.ModuleModel.weldalio_function.change_chart)
				{
					// The enum order matters: styles at or below stockbarFive get the main_trend
					// title fields and later styles get mulit_trend.
					title_trend_config.FieldConfigList = this.chart_style_type <= Sdk.ChartGroupType.stockbarFive
					   ? TitleConfigStyle.main_trend
					   : TitleConfigStyle.mulit_trend;
				}
				else if (value == Sdk.ModuleModel.weldalio_function.super_trade)
				{
					_trend_navi.core_chart.add_button.Visibility = Visibility.Visible;
					_trend_navi.core_chart.reduce_button.Visibility = Visibility.Visible;
					_trend_navi.core_chart.refresh_button.Visibility = Visibility.Visible;
					// In super_trade mode the buttons are shown unconditionally, but
					// add_mulity_trend is rebound only for a TradeTrendAndMaPack.
					if (_trend_navi.series_pack is TradeTrendAndMaPack)
					{
						add_mulity_trend = new Weldalio.Sdk.delegate_add_mulity_trend((_trend_navi.series_pack as TradeTrendAndMaPack).add_mulity_trend);
					}
				}
			}
		}

		public Sdk.ModuleModel.delegate_change_trend_candle Change_Trend_Candle
		{
			set
			{
				// The delegate setters below only store the callbacks for use elsewhere in the
				// class.
				this._change_trend_candle = value;
			}
		}

		public Sdk.ModuleModel.delegate_move_cross event_move_cross
		{
			set
			{
				_event_move_cross = value;
			}
		}
		public Sdk.ModuleModel.delegate_show_hide_cross event_show_hide_cross
		{
			set
			{
				_event_show_hide_cross = value;
			}
		}
		public void move_to_datetime(System.DateTime start_time, System.DateTime end_time, Weldalio.Core.Period mouse_over_pack_period, bool can_equal)
		{
			// Public entry point for the crosshair; the range and period are passed through
			// unchanged.
			this.move_cross_to_datetime(start_time, end_time, mouse_over_pack_period, can_equal);
		}
		public void datetime_axis_unloaded_location(System.DateTime value)
		{
			// In the direct case the cross moves at once. Otherwise a LocationCross callback is
			// left on the first CandlePack chart to move it later, and can_location is false again
			// on both paths when the method returns.
			menu_is_show_cross_line = true;
			can_location = true;
			// The immediate move needs a visible daily candle chart in quotation mode whose x axis
			// already has points.
			if (_candle_navi.IsVisible &&
				grid_mask.main_grid_plot_canvas.axis_x.is_empty() == false &&
				_candle_navi.series_pack is CandlePack &&
				(_candle_navi.series_pack as CandlePack).family == Sdk.chart_family.family_candle &&
				is_quotation_chart_group &&
				module_period == Core.Periods.day)
			{
				this.move_cross_to_datetime(value, value, Core.Periods.day, true);
				can_location = false;
				return;
			}
			foreach (ChartWidget curr_widget in chart_grid.Children)
			{
				if (curr_widget.series_pack is CandlePack)
				{
					(curr_widget.series_pack as CandlePack).LocationCross = delegate()
					{
						// The callback captures value and always moves to that day with can_equal
						// true.
						this.move_cross_to_datetime(value, value, Core.Periods.day, true);
					};
					break;
				}
			}
			can_location = false;
		}

		/// <summary>
		/// 把cross线 对准start
		/// </summary>
		private void move_cross_to_datetime(System.DateTime start, System.DateTime end, Weldalio.Core.Period mouse_over_pack_period, bool can_equal = false)
		{
			// The first visible chart fixes the cross position, and then every visible non-volume
			// chart refreshes its summary. Dates in year 1 or year 2 are handled specially and
			// return before any summary refresh.
			System.Windows.Point rel_mask_location = new Point(0, 0);
			double mouse_end_x = 0;
			//有一个可见的就本地重绘，虽然会列表循环执行，但不会出现多次投射操作点到值操作
			foreach (ChartWidget curr_chart in chart_grid.Children)
			{
				//本地重绘
				if (curr_chart.IsVisible == true)
				{
					// Year-1 dates pass -1 for all three arguments, and year-2 dates pass -99 for
					// both positions.
					if (start.Year == 1 || end.Year == 1)
					{
						grid_mask.move_cross_y(-1, -1, -1);
						return;
					}
					if (start.Year == 2 || end.Year == 2)
					{
						grid_mask.move_cross_y(-99, -99, -1);
						return;
					}
					//按天处理
					bool is_over_day = false;
					if (curr_chart.series_pack is CandleBasePack)
					{
						is_over_day = (curr_chart.series_pack as CandleBasePack).candle_period.IsOverDay;
					}
					// For a day-or-longer candle period the time of day is dropped, so lookups
					// match whole trading days.
					if (is_over_day)
					{
						start = new DateTime(start.Year, start.Month, start.Day);
						end = new DateTime(end.Year, end.Month, end.Day);
					}

					rel_mask_location.X = 0;
					mouse_end_x = 0;
					int index_leg = -1;
					// The source period and the chart period are compared. An intraday source on a
					// daily chart places both ends at end's day. A daily source on an intraday
					// chart spans from the point after start's day to the last point of end's day.
					if (!mouse_over_pack_period.IsOverDay && is_over_day)
					{
						rel_mask_location.X = find_relative_mouse_x(end, grid_mask, true);
						mouse_end_x = find_relative_mouse_x(end, grid_mask, true);
					}
					else if (mouse_over_pack_period.IsOverDay && !is_over_day)
					{
						rel_mask_location.X = find_relative_mouse_x_over_day_start(start, grid_mask);
						mouse_end_x = find_relative_mouse_x_over_day_end(end, grid_mask);
					}
					else
					{
						rel_mask_location.X = find_relative_mouse_x(start, grid_mask, can_equal);
						mouse_end_x = find_relative_mouse_x(end, grid_mask, true);
						// On a trend chart where start was found but end was not, the end extends
						// to the right edge of the plot area.
						if (rel_mask_location.X >= 0 && mouse_end_x == -1 && curr_chart.series_pack is Weldalio.Widgets.TrendBasePack)
						{
							Rect main_area = grid_mask.main_grid_plot_canvas.plot_area;
							mouse_end_x = main_area.Right;
						}
						// A zero-width range also passes the axis index of start so that
						// move_cross_y can place the single point.
						if (rel_mask_location.X == mouse_end_x)
						{
							index_leg = grid_mask.main_grid_plot_canvas.axis_x.get_next_date_big_than_this(start, can_equal);
						}
					}
					grid_mask.move_cross_y(rel_mask_location.X, mouse_end_x, index_leg);
					// The break keeps the crosshair from being moved again for later visible
					// charts.
					break;
				}
			}

			//更新 summary
			foreach (ChartWidget this_chart in chart_grid.Children)
			{
				if (this_chart.IsVisible == true &&
					!(this_chart.series_pack is VolumePack))
				{
					if (this_chart.series_pack is TrendAndMaPack)
					{
						(this_chart.series_pack as TrendAndMaPack).UpdateTopBarInfo(end);
					}
					else if (this_chart.series_pack is CandlePack)
					{
						// Candle summaries use the resolved end x together with the pointer's
						// current y over grid_mask, then pass through remove_ma_value.
						Point p = System.Windows.Input.Mouse.GetPosition(this.grid_mask);
						System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, summary_value>> temp_data = (this_chart.series_pack as CandlePack).summary_from_position(mouse_end_x, p.Y);

						temp_data = this.remove_ma_value(temp_data, this_chart.series_pack as CandlePack);
					}
					else
					{
						System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Weldalio.Sdk.summary_value>> t = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Sdk.summary_value>>();
						// Other candle-family charts look up their summary by date, and the
						// remaining charts by the resolved x position.
						if (this_chart.series_pack.family == Weldalio.Sdk.chart_family.family_candle)
						{
							t = this_chart.summary_from_position(end);
						}
						else
						{
							t = this_chart.summary_from_position(mouse_end_x);
						}
						this.update_chart_Widget_ui(this_chart, t);
					}
				}
			}
		}


		/// <summary>
		/// Returns the x of the first axis point at or after time (or strictly after, when
		/// is_can_equal is false). It falls back to the previous trade date's point and returns -1
		/// when neither exists.
		/// </summary>
		public double find_relative_mouse_x(System.DateTime time, Weldalio.Widgets.chart_grid_mask mask, bool is_can_equal)
		{
			//查找对应的点的坐标
			int leg = mask.main_grid_plot_canvas.axis_x.get_next_date_big_than_this(time, is_can_equal);
			//先查当前时间点能不能查到
			if (leg != -1)
			{
				//当集合事件数可能大于容器宽度的时候返回查不到
				return mask.get_cur_mouse_x_by_index(leg, false);
			}
			//不能的话查昨日
			leg = mask.main_grid_plot_canvas.axis_x.get_pre_trade_date_index(time);
			if (leg != -1)
			{
				//当集合事件数可能大于容器宽度的时候返回查不到
				return mask.get_cur_mouse_x_by_index(leg, false);
			}
			return -1;
		}

		public double find_relative_mouse_x_over_day_start(System.DateTime time, Weldalio.Widgets.chart_grid_mask mask)
		{
			// Returns the x of the point just after the last point on time's date. For 240 points
			// with that date ending at index 239 there is no next point, so the result is -1.
			int index = mask.main_grid_plot_canvas.axis_x.get_same_date_end(time);
			if (index != -1)
			{
				int count = mask.main_grid_plot_canvas.axis_x.get_count();
				if (index + 1 <= count - 1)
				{
					return mask.get_cur_mouse_x_by_index(index + 1, false);
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the x of the last axis point on time's date, or -1 when the axis has no point on
		/// that date.
		/// </summary>
		public double find_relative_mouse_x_over_day_end(System.DateTime time, Weldalio.Widgets.chart_grid_mask mask)
		{
			//找到这天最后一个点
			int leg = mask.main_grid_plot_canvas.axis_x.get_same_date_end(time);
			//先查当前时间点能不能查到
			if (leg != -1)
			{
				//当集合事件数可能大于容器宽度的时候返回查不到
				return mask.get_cur_mouse_x_by_index(leg, false);
			}
			return -1;
		}

		void HidePositionRestingBox()
		{
			// Hides both position boxes and the cost line, and removes and forgets every
			// resting-order box so that none stay attached to root_grid.
			longPositionBox.Visibility = System.Windows.Visibility.Hidden;
			shortPositionBox.Visibility = System.Windows.Visibility.Hidden;
			quamevikPosMask.HideCostPosLine();
			foreach (ShowBox box in restingBoxList)
			{
				root_grid.Children.Remove(box);
			}
			this.restingBoxList.Clear();
			quamevikPosMask.ClearRestingLine();
		}

		public void RequestPositionAndResting()
		{
			// Requests go out only for futures on the index-future page in trend mode, and then
			// only for a valid security on a pro-order futures market.
			if (this._currenttype != Sdk.ProductTypes.future)
			{
				return;
			}
			if (this.page_name != Core.QuotationLayoutKeys.IndexFuture)
			{
				return; // only index future charts
			}
			if (family != Sdk.chart_family.family_trend)
			{
				return; // only trend family
			}
			if (security.IsBad == false)
			{
				Core.Market market = security.Market;
				if (market.IsProOrderFuture)
				{
					FutureOrderHelper.RequestPositionAndResting(this.security);
				}
			}
		}

		void MovePositionLine(List<FuturePosition> positions)
		{
			// Old lines and boxes are cleared before any early return, so a hidden group or an
			// empty list leaves nothing stale on screen.
			quamevikPosMask.HideCostPosLine();
			longPositionBox.Visibility = System.Windows.Visibility.Hidden;
			shortPositionBox.Visibility = System.Windows.Visibility.Hidden;
			if (!IsVisible)// 不显示的chart 不会触发size变化
			{
				return;
			}
			if (positions == null || positions.Count == 0)
			{
				return;
			}
			if (security.IsBad == false)
			{
				Core.Market market = security.Market;
				if (market.IsProOrderFuture)
				{
					if (this._trend_navi != null)
					{
						foreach (FuturePosition pos in positions)
						{
							// Only positions for this security's code are drawn. PosSide "L" uses
							// the long box and anything else the short box, so a later position on
							// the same side replaces the earlier one.
							if (pos.Code.Equals(security.Code.ToString()))
							{
								double y = quamevikPosMask.GetCurMouseYbyValue(_trend_navi.core_chart.canvas, pos.Cost);
								// A negative y from GetCurMouseYbyValue skips that position
								// entirely, with no line and no box.
								if (y >= 0)
								{
									quamevikPosMask.MoveCostPosLine(y, pos.PosSide.Equals("L"));
									if (pos.PosSide.Equals("L"))
									{
										longPositionBox.InitPosition(pos);
										longPositionBox.Visibility = System.Windows.Visibility.Visible;
										longPositionBox.SetShowBoxLeftMargin(this.ActualWidth);
										longPositionBox.SetTopMargin(longPositionBox, y);
									}
									else
									{
										shortPositionBox.InitPosition(pos);
										shortPositionBox.Visibility = System.Windows.Visibility.Visible;
										shortPositionBox.SetShowBoxLeftMargin(this.ActualWidth);
										shortPositionBox.SetTopMargin(shortPositionBox, y);
									}
								}
							}
						}
					}
				}
			}
		}


		void MoveRestingLine(List<FutureRestingOrder> restingOrders)
		{
			// Resting orders are fully rebuilt on each call: old lines and boxes go first, and one
			// new ShowBox is created per order that maps inside the chart.
			quamevikPosMask.ClearRestingLine();
			foreach (ShowBox box in restingBoxList)
			{
				root_grid.Children.Remove(box);
			}
			this.restingBoxList.Clear();
			if (!IsVisible)// 不显示的chart 不会触发size变化
			{
				return;
			}
			if (restingOrders == null || restingOrders.Count == 0)
			{
				return;
			}
			if (security.IsBad == false)
			{
				Core.Market market = security.Market;
				if (market.IsProOrderFuture)
				{
					if (this._trend_navi != null)
					{
						foreach (FutureRestingOrder res in restingOrders)
						{
							if (res.Code.Equals(security.Code.ToString()))
							{
								double y = quamevikPosMask.GetCurMouseYbyValue(_trend_navi.core_chart.canvas, res.Price);
								if (y >= 0)
								{
									quamevikPosMask.AddRestingLine(y);

									ShowBox box = new ShowBox();
									// The SizeChanged handler re-aligns the box against the
									// group's width whenever the box resizes, for example after
									// its text changes.
									box.SizeChanged += new SizeChangedEventHandler(ShowBox_SizeChanged);
									// With hit testing off, mouse input passes through the box to
									// the chart beneath.
									box.IsHitTestVisible = false;
									box.InitResting(res);
									box.Visibility = System.Windows.Visibility.Visible;
									root_grid.Children.Add(box);
									this.restingBoxList.Add(box);
									box.SetShowBoxLeftMargin(this.ActualWidth);
									box.SetTopMargin(box, y);
								}
							}
						}
					}
				}
			}
		}

		void ShowBox_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			(sender as ShowBox).SetShowBoxLeftMargin(this.ActualWidth);
		}



		public string page_name
		{
			set
			{
				_page_name = value;
			}
			get
			{
				return _page_name;
			}
		}

		/// <summary>
		/// 是否是从快带缓存数据更新时间
		/// </summary>
		public bool IsDataFromSuperTradeCache
		{
			get
			{
				return _IsDataFromSuperTradeCache;
			}
			set
			{
				_IsDataFromSuperTradeCache = value;
			}
		}

		/// <summary>
		/// 时间轴移动 并不是summarybox或图上那条线的移动
		/// </summary>
		public System.DateTime CurTime
		{
			set
			{
				// Times arrive only from the cache path; when the flag is off, the value is
				// ignored and _CurTime keeps its old value.
				if (!_IsDataFromSuperTradeCache)  return;
				if (this._trend_navi != null)
				{
					(this._trend_navi.series_pack as TradeTrendAndMaPack).SetTradeHelpLine(value);
					(this._trend_navi.series_pack as TradeTrendAndMaPack).UpdateTopBarInfo(value);
				}
				this._CurTime = value;
			}
			get
			{
				return _CurTime;
			}
		}

		public ProductTypes CurProductType
		{
			set
			{
				_currenttype = value;
			}
			get
			{
				return _currenttype;
			}
		}
		public void app_set_focus_cast_command()
		{
			// Removing first means each group subscribes its own handler to the shared command
			// binding at most once, however often the flag is set.
			ConsoleCommands.app_set_foucs_command.command_binding.Executed -= on_focus_cast;
			if (is_can_be_foucs)
			{
				// The handler is removed above, so at most one stays attached to the shared
				// command.
				ConsoleCommands.app_set_foucs_command.command_binding.Executed += on_focus_cast;
			}
		}

		private void on_focus_cast(object sender, ExecutedRoutedEventArgs e)
		{
			// Only the "search_function" parameter is handled. Each visible chart is made
			// focusable and focused in turn, so the last visible chart ends up holding focus.
			if (e.Parameter.ToString() == "search_function")
			{
				//聚焦

				if (IsVisible == false) return;
				//需要设置一下才能得到获得焦点的效果
				foreach (ChartWidget cw in chart_grid.Children)
				{
					if (cw.IsVisible == true)
					{
						cw.Focusable = true;
						cw.Focus();
					}
				}
			}
		}

		public void init_upperlim_btn(Core.Security currentsecurity, Core.RealtimeReplyData replay, string codename)
		{
			if (_trend_navi == null) return;
			// Both tags stop their feeds before their record is replaced, so no update for the
			// previous security arrives afterwards.
			_trend_navi.core_chart.LimitUpTag.StopDataFeed();
			_trend_navi.core_chart.LimitLowTag.StopDataFeed();
			Sdk.@record record = new Sdk.@record(currentsecurity, codename, false, false, "");
			_trend_navi.core_chart.LimitUpTag.cur_record = record;
			// B-share and CDR securities collapse only the limit-up tag; the limit-low tag keeps
			// its visibility.
			if (currentsecurity.Market.IsOneOfStockB || SecurityToBlock.instance.IsCdrSecurity(currentsecurity))
			{
				_trend_navi.core_chart.LimitUpTag.Visibility = System.Windows.Visibility.Collapsed;
			}
			_trend_navi.core_chart.LimitLowTag.cur_record = record;
			// For any market other than these three, both tags keep their new record but no feed
			// is started.
			if (!currentsecurity.Market.IsOneOf(Core.Markets.ShanghaiStockA, Core.Markets.ShenzhenStockA, Core.Markets.ShanghaiRisk))
			{
				return;
			}
			System.Collections.Generic.Dictionary<Core.Field, object> data =
				(replay.data as System.Collections.Generic.Dictionary<Core.Security, System.Collections.Generic.Dictionary<Core.Field, object>>)[currentsecurity];
			_trend_navi.core_chart.LimitUpTag.change_status_self(data);
			_trend_navi.core_chart.LimitUpTag.ParentModule = this.ParentModule;
			_trend_navi.core_chart.LimitUpTag.StartDataFeed();
			_trend_navi.core_chart.LimitLowTag.change_status_self(data);
			_trend_navi.core_chart.LimitLowTag.ParentModule = this.ParentModule;
			_trend_navi.core_chart.LimitLowTag.StartDataFeed();
		}
		/// <summary>
		/// async void, so the caller cannot await it and exceptions surface on the dispatcher. The
		/// news tag is collapsed before the request, so it stays hidden for the other markets.
		/// </summary>
		public async void do_important_request(Core.Security currentsecurity, string codename)
		{
			if (this._trend_navi == null) return;
			Sdk.@record r = new Sdk.@record(currentsecurity, codename, false, false, "");
			_trend_navi.core_chart.BreakingNewsTag.cur_record = r;
			_trend_navi.core_chart.BreakingNewsTag.Visibility = System.Windows.Visibility.Collapsed;
			if (!currentsecurity.Market.IsOneOf(Core.Markets.ShanghaiStockA, Core.Markets.ShenzhenStockA, Core.Markets.ShanghaiRisk))
			{
				return;
			}
			// The file name is built from the security code, so code 600000 requests
			// "Base/client/review/600000.xml".
			string filename = "Base/client/review/" + currentsecurity.Code.ToString() + ".xml";
			var reply = await Weldalio.Core.DataCenterExtension.RequestInfoServerFileV2(Sdk.NewProtocol.DataCenter, filename);
			Weldalio.Core.InfoServerFileReplyData data = new Core.InfoServerFileReplyData(reply);
			Core.ImportantData d = new Core.ImportantData { security = currentsecurity, CodeName = codename };
			// 以下是更新提示信息块的东西
			init_important_btn(d.security, data, d.CodeName);
		}
	}
}
