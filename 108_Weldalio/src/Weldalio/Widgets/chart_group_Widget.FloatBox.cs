/*
 * Holds part of the chart group widget and a separate module class. The widget code builds range
 * statistics from cached daily bars, turns a range highlight on or off in each child chart, and
 * feeds summary values into the jetton control. It also pans the candle chart, switches between
 * trend and candle views by period, and steps the history view along the x-axis scales. Two nested
 * overlays share one pattern: ShowBox is a one-line position or order label placed above the
 * mouse, and float_box is a panel the user drags by moving its margin. GulingtongModule turns a
 * security into an XML notification and marshals it into unmanaged memory.
 */
using Weldalio.UI;
namespace Weldalio.Widgets
{
	using ICSharpCode.AvalonEdit;
	using Weldalio.Sdk;
	using Weldalio.Sdk.Controls;
	using Weldalio.Sdk.Misc;
	using Weldalio.Sdk.ModuleModel;
	using Weldalio.Widgets;
	using IronPython.Runtime.Types;
	using Microsoft.Scripting.Hosting;
	using Microsoft.Win32;
	using System;
	using System.Collections.Generic;
	using System.IO.Compression;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Web;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Threading;
	using System.Xml;

	public partial class chart_group_Widget : Weldalio.Sdk.ModuleModel.Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable,
																	IRelativeSecurityType, IPeriodSettable, i_zoominable,
																	i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable,
																	IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable,
																	ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
	{
		#region dynamic unit

		/// <summary>
		/// Aggregates the bars from Startindex to endindex, by position in date order, into one
		/// index_candle statistic. For example, with 5 keys, Startindex -2 and endindex 10, the
		/// indices are clamped to 0..4 and count becomes 5.
		/// </summary>
		private Weldalio.Sdk.ModuleModel.base_statistic_data get_index_candle_statistic_data(SortedDictionary<DateTime, Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue>> cache_data, int Startindex, int endindex)
		{
			// Copying the keys to a list turns the sorted dictionary's date order into positions
			// that the indices can address.
			var key_list = cache_data.Keys.ToList();
			// Count is set again from the indices once they have been clamped below.
			var index_candle_statistic_data = new Weldalio.Sdk.ModuleModel.index_candle_statisticdata { type = statistic_type.index_candle, count = endindex - Startindex + 1, code = security, name = this.security_name };
			// The accumulators start in different states. Volume starts at 0, while money and low
			// start as NaN so "no valid value seen" stays distinct from zero. High starts at 0, so
			// if every bar's high is NaN the result has high 0 and low NaN.
			double total_volume = 0;
			double total_money = double.NaN;
			double hight = 0, low = double.NaN;
			double rise_count = 0, fall_count = 0, no_change_count = 0;

			if (Startindex < 0)
				Startindex = 0;

			// Empty cache: the statistic is returned early, with count taken from the unclamped
			// indices and every price field left at its default.
			if (key_list.Count <= 0) return index_candle_statistic_data;
			if (key_list.Count > 0 && endindex >= key_list.Count)
				endindex = key_list.Count - 1;
			index_candle_statistic_data.count = endindex - Startindex + 1;

			// When Startindex is greater than endindex after clamping, the loop does not run and
			// only the count is set.
			for (int i = Startindex; i <= endindex; i++)
			{
				if (i >= key_list.Count) continue;
				var key = key_list[i];
				if (!cache_data.ContainsKey(key)) continue;
				var element = cache_data[key];
				var cur_high = element[Weldalio.Core.QuoteFields.high].ValueAsDouble();
				var cur_low = element[Weldalio.Core.QuoteFields.low].ValueAsDouble();
				var cur_open = element[Weldalio.Core.QuoteFields.open].ValueAsDouble();
				var cur_close = element[Weldalio.Core.QuoteFields.close].ValueAsDouble();
				var cur_volume = element[Weldalio.Core.QuoteFields.transaction_volume].ValueAsDouble();
				var cur_money = element[Weldalio.Core.QuoteFields.transaction_amount].ValueAsDouble();
				// High and low are updated only when both values of the bar are numbers, so a bar
				// with only one of them does not widen the range.
				if (!double.IsNaN(cur_high) && !double.IsNaN(cur_low))
				{
					hight = Math.Max(cur_high, hight);
					low = double.IsNaN(low) ? cur_low : Math.Min(cur_low, low);
				}
				// Each bar is counted in exactly one of the three groups by comparing close with
				// open. A bar with NaN open or close fails both tests and is counted as a fall.
				if (cur_close.Equals(cur_open))
					no_change_count++;
				else if (cur_close > cur_open)
					rise_count++;
				else
					fall_count++;
				if (!double.IsNaN(cur_volume))
					total_volume += cur_volume;
				// The first bar with a money value switches total_money from NaN to 0, so the
				// total stays NaN only when no bar in the range had one.
				if (!double.IsNaN(cur_money))
				{
					if (double.IsNaN(total_money))
						total_money = 0;
					total_money += cur_money;
				}
				// The start price is the previous bar's close when one exists, so the change
				// covers the first bar's own move. At index 0 the first bar's close is used
				// instead.
				if (i == Startindex)
				{
					if (i > 0)
					{
						var start_key = key_list[i - 1];
						if (cache_data.ContainsKey(start_key))
						{
							var start_element = cache_data[start_key];
							index_candle_statistic_data.start_price = start_element[Weldalio.Core.QuoteFields.close].ValueAsDouble();
						}
						else
							index_candle_statistic_data.start_price = cur_close;
					}
					else
						index_candle_statistic_data.start_price = cur_close;
					index_candle_statistic_data.start_timer = key;
				}
				if (i == endindex)
				{
					index_candle_statistic_data.end_timer = key;
					index_candle_statistic_data.end_price = cur_close;
				}
			}
			index_candle_statistic_data.volume = total_volume;
			index_candle_statistic_data.money = total_money;
			index_candle_statistic_data.period = Weldalio.Core.Periods.day;
			// Worked example: start 10, end 11, high 12 and low 9 give a rise of 1, a rise
			// percentage of 10 and an amplitude of (12-9)/10*100 = 30. A start price that is not
			// positive yields NaN for both percentages.
			index_candle_statistic_data.rise_amount = index_candle_statistic_data.end_price - index_candle_statistic_data.start_price;
			index_candle_statistic_data.rise_percentage = index_candle_statistic_data.start_price > 0 ? (index_candle_statistic_data.rise_amount / index_candle_statistic_data.start_price) * 100 : double.NaN;
			index_candle_statistic_data.hight = hight;
			index_candle_statistic_data.low = low;
			index_candle_statistic_data.amplitude = index_candle_statistic_data.start_price > 0 ? ((index_candle_statistic_data.hight - index_candle_statistic_data.low) / index_candle_statistic_data.start_price) * 100 : double.NaN;
			index_candle_statistic_data.rise_count = rise_count;
			index_candle_statistic_data.fall_count = fall_count;
			index_candle_statistic_data.no_change_count = no_change_count;

			return index_candle_statistic_data;
		}

		#endregion

		#region statistic_unit

		/// <summary>
		/// Turns on the range rectangle in every ChartWidget child, spanning the horizontal extent
		/// of rect, and redraws it. Children of other types are skipped.
		/// </summary>
		public void add_statistic(Rect rect)
		{
			foreach (var element in this.chart_grid.Children)
			{
				if (element is ChartWidget == false)
					continue;
				var candlepack = element as ChartWidget;
				(candlepack)._series_pack.parent_canvas.ranctange.can_plot = true;
				(candlepack)._series_pack.parent_canvas.ranctange.linestart = rect.Left;
				(candlepack)._series_pack.parent_canvas.ranctange.lineend = rect.Right;
				(candlepack)._series_pack.parent_canvas.ranctange.replot();
			}
		}

		/// <summary>
		/// Counterpart of add_statistic: disables plotting of the range rectangle in each
		/// ChartWidget child and redraws it.
		/// </summary>
		public void remove_statistic()
		{
			foreach (var element in this.chart_grid.Children)
			{
				if (element is ChartWidget == false) continue;
				var candlepack = element as ChartWidget;
				(candlepack)._series_pack.parent_canvas.ranctange.can_plot = false;
				(candlepack)._series_pack.parent_canvas.ranctange.replot();
			}
		}

		#endregion

		#region Jetton unit

		/// <summary>
		/// Applies the "数值" summary entry and the time under mouse_x to the jetton control. This
		/// only happens when the control's related view is visible and the group's zoom selection
		/// date has a year below 1000.
		/// </summary>
		void jetton_logic(List<KeyValuePair<string, Weldalio.Sdk.summary_value>> dic, double mouse_x)
		{
			var timer = ((this.chart_which_has_summary_reporter.series_pack as CandlePack)).ConvertMouseXToDateTime(mouse_x);
			var jetton = ((this.chart_which_has_summary_reporter.series_pack as CandlePack))._jeton_control;
			var tmp_candle_infor = candle_instance.get_instance().get_candle_info(group_id);
			if (jetton != null && jetton.related_control.IsVisible && tmp_candle_infor.m_zoom_in_out_sel_date.Year < 1000)
			{
				double new_open = Double.NaN;
				// In percent axis mode the text is a percentage relative to percent_first_open.
				// For example, "5%" parses to 5, giving 0.05 and a value of percent_first_open *
				// 1.05. If the entry is missing or fails to parse, new_open stays NaN in the first
				// case and becomes 0 in the second.
				if (dic_ContainsKey(dic, "数值"))
				{
					if (Weldalio.Sdk.ChangeAxisType.change_axis_type == Weldalio.Core.AxisYType.Percent.ToString())
					{
						double percent_string_number = 0;
						double.TryParse(dic_get_value(dic, "数值").string_value.Replace('%', ' '), out percent_string_number);
						double percent_number = percent_string_number / 100;
						new_open = jetton.percent_first_open * (1 + percent_number);
					}
					else
					{
						double.TryParse(dic_get_value(dic, "数值").string_value, out new_open);
					}
				}

				// A NaN value never compares equal, so a missing entry always counts as a change.
				var need_notify_software_value_changed = !(jetton.cursor_close == new_open);

				jetton.cursor_close = new_open;

				// A new time reloads the main series data and recalculates for that time. When
				// only the value changed, listeners are simply notified.
				if (!timer.Equals(jetton.timer))
				{
					jetton.timer = timer;
					jetton.get_data_from_main_series_data(this.security.Market);
					jetton.re_calc_jeton(timer, this.security.Market);
				}
				else if (need_notify_software_value_changed)
					jetton.notify_data_changed();

			}
		}
		#endregion

		public event WeldalioDoubleClickHandler WeldalioDoubleClick;
		public void InvokeTitleBorDataNotify(TitleBarDataNotifyEventArgs e)
		{

		}



		#region Zoom

		/// <summary>
		/// Pans only candle-line groups that have a navigator chart. The offset is passed straight
		/// to that chart's CandlePack.
		/// </summary>
		public void drag_chart_group(int offset)
		{
			if (this.family == Weldalio.Sdk.chart_family.kline && this._candle_navi != null)
			{
				(this._candle_navi.series_pack as CandlePack).drag_candle(offset);
			}
		}

		#endregion

		#region Change trend and candle

		/// <summary>
		/// Selects the combo item whose Tag equals module_period. The is_setting_period_combobox
		/// flag makes set_period_by_period return early while the selection changes here.
		/// </summary>
		public void set_sel_period_by_peiod(ComboBox cb, Weldalio.Core.Period module_period)
		{
			is_setting_period_combobox = true;
			foreach (ComboBoxItem item in cb.Items)
			{
				var tmp = (Weldalio.Core.Period)item.Tag;
				if (tmp == module_period)
				{
					item.IsSelected = true;
					break;
				}
			}
			is_setting_period_combobox = false;
		}

		/// <summary>
		/// A trend group hands any non-trend period to _change_trend_candle. A candle group does
		/// the same for the trend period and otherwise only stores the new period.
		/// </summary>
		public void set_period_by_period(Weldalio.Core.Period period)
		{
			if (is_setting_period_combobox) return;
			if (this.family == Weldalio.Sdk.chart_family.trend)
			{
				if (period != Weldalio.Core.Periods.trend)
					_change_trend_candle(this, period);
			}
			else if (this.family == Weldalio.Sdk.chart_family.kline)
			{

				if (period == Weldalio.Core.Periods.trend)
					_change_trend_candle(this, period);
				else
				{
					this.module_period = period;
				}
			}
		}
		#endregion

		#region Histroying_unit

		/// <summary>
		/// Moves one step along the main x-axis scales from time: backward for page up/down,
		/// forward otherwise. It shows the history for the new date and returns it, or returns time
		/// unchanged when no step is possible.
		/// </summary>
		public DateTime get_candle_next_datetime(DateTime time, bool is_page_up_down)
		{
			foreach (ChartWidget chartwidget in this.chart_grid.Children)
			{
				if(chartwidget.IsVisible == false)
					continue;
				var xAxis = this.grid_mask.main_grid_plot_canvas.axis_x.get_scales();
				// If time is not among the scales, IndexOf gives -1. Stepping back then stays out
				// of range, while stepping forward lands on the first scale (index 0).
				var index = xAxis.IndexOf(time);
				if (is_page_up_down)
					index--;
				else
					index++;
				if (index <= (xAxis.Count - 1) && index >= 0)
				{
					// The flag is true only when the new date is the last scale.
					var item = new KeyValuePair<DateTime, bool>(xAxis[index], index == (xAxis.Count - 1) ? true : false);
					this.show_history_trend(item);
					return xAxis[index];
				}
			}
			return time;
		}

		#endregion

		/// <summary>
		/// Keeps the danmaku view the same size as this control.
		/// </summary>
		private void ayn(object sender, SizeChangedEventArgs e)
		{
			this.m_danmaku_view.set_size(e.NewSize.Width, e.NewSize.Height);
		}

		#region 浮动框

		/// <summary>
		/// One-line overlay with two labels side by side. It starts collapsed with a width of 180,
		/// after which its width follows the sum of the label widths.
		/// </summary>
		internal class ShowBox : UserControl
		{
			/// <summary>
			/// 面板
			/// </summary>
			StackPanel panel = new StackPanel
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				Orientation = Orientation.Horizontal
			};

			Label label1 = new Label
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Stretch
			};
			Label label2 = new Label
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Stretch
			};

			#region public method

			internal ShowBox()
			{
				this.BorderThickness = new Thickness(1);
				this.SetBorderBrushKey(BrushKeys.Border);
				this.SetBackgroundKey(BrushKeys.Gauze);
				this.SetForegroundKey(BrushKeys.Text);
				this.Content = panel;

				label1.FontSize = 10;
				label2.FontSize = 10;

				label1.SetBackgroundKey(BrushKeys.Transparent);
				label2.SetBackgroundKey(BrushKeys.Transparent);

				panel.Children.Add(label1);
				panel.Children.Add(label2);

				this.Visibility = System.Windows.Visibility.Collapsed;
				this.Focusable = false;
				this.HorizontalAlignment = HorizontalAlignment.Left;
				this.VerticalAlignment = VerticalAlignment.Top;

				this.Height = 20;
				this.Width = 180;

				label1.SizeChanged += (sender, e) =>
				{
					this.Width = label1.ActualWidth + label2.ActualWidth;
				};
				label2.SizeChanged += (sender, e) =>
				{
					this.Width = label1.ActualWidth + label2.ActualWidth;
				};
			}

			/// <summary>
			/// Label1 shows volume, side and cost, where PosSide "L" shows 多 and any other value
			/// shows 空. Label2 shows the floating profit with two decimals and a rise, fall or
			/// neutral colour. For example, 12.3 shows "+12.30" and -3.5 shows "-3.50". A NaN
			/// profit matches no branch and leaves the foreground key empty.
			/// </summary>
			public void InitPosition(FuturePosition position)
			{
				label1.Content = String.Format("{0}手{1}单  {2}", position.Volumn, position.PosSide.Equals("L")?"多":"空", position.Cost);
				string val = string.Empty;
				string profit = position.ProfitFloat.ToString("F2");
				if (position.ProfitFloat < 0)
					val = BrushKeys.DataFall;
				else if (position.ProfitFloat == 0)
					val = BrushKeys.Text;
				else if (position.ProfitFloat > 0)
				{
					val = BrushKeys.DataRise;
					profit = "+" + profit;
				}
				label2.SetForegroundKey(val);
				label2.Content = " " + profit;
			}

			/// <summary>
			/// Direction "K" shows 开 and anything else 平. Unlike positions, PosSide "B" shows 多
			/// here.
			/// </summary>
			public void InitResting(FutureRestingOrder resting)
			{
				label1.Content = String.Format("{0}手{1}{2}  {3}", resting.Volumn, resting.Direction.Equals("K")?"开":"平", resting.PosSide.Equals("B") ? "多" : "空", resting.Price);
			}

			/// <summary>
			/// Both times are parsed as today's date. Between 11:30 (exclusive) and 15:00
			/// (inclusive) the box goes to the left side, otherwise to the right.
			/// </summary>
			public void SetShowBoxLeftMargin(double parentWidth)
			{
				bool isLeftMargin;
				DateTime beginCallAuctionTime = Convert.ToDateTime("11:30");
				DateTime endCallAuctionTime = Convert.ToDateTime("15:00");
				isLeftMargin = beginCallAuctionTime.CompareTo(DateTime.Now) < 0 && endCallAuctionTime.CompareTo(DateTime.Now) >= 0;
				SetLeftMargin(isLeftMargin, parentWidth);
			}

			private void SetLeftMargin(bool left,double parentWidth)
			{
				Thickness old = this.Margin;
				// The right-hand case leaves room for a 58-pixel edge plus 6 pixels. For example,
				// a parent width of 800 and a box width of 180 give a left margin of 800-58-180-6
				// = 556.
				old.Left = left ? 61 : parentWidth - 58 - this.Width - 6;
				this.Margin = old;
			}

			public void SetTopMargin(ShowBox box, double mouseY)
			{
				Thickness old = box.Margin;
				// Places the box's bottom 1 pixel above the mouse. For example, mouseY 100 with
				// height 20 gives a top of 79.
				old.Top = mouseY - box.Height - 1;
				box.Margin = old;
			}

			#endregion
		}

		/// <summary>
		/// Collapsed panel of vertically stacked items that the user can drag by its margin once
		/// AddMoveHandle has wired the mouse handlers.
		/// </summary>
		internal class float_box : UserControl
		{
			#region field

			internal StackPanel ItemsPanel = new StackPanel() { Orientation = Orientation.Vertical };
			/// <summary>
			/// last_position is stored relative to the nearest parent Grid, and mouse_down marks an
			/// active drag. Both are set by the mouse-down handler and read by the move handler.
			/// </summary>
			private Point last_position;
			private bool mouse_down;
			/// <summary>
			/// While this is null, a press neither starts a drag nor ends one.
			/// </summary>
			public Grid _dock_grid;

			#endregion

			#region public method

			/// <summary>
			/// 构造函数，创建控件
			/// </summary>
			internal float_box()
			{
				this.BorderThickness = new Thickness(2);
				this.Padding = new Thickness(4, 2, 4, 2);
				this.SetBorderBrushKey(BrushKeys.HighLight);
				this.SetBackgroundKey(BrushKeys.Gauze);
				this.SetForegroundKey(BrushKeys.Text);
				this.Content = ItemsPanel;

				this.Margin = new Thickness(58, 40, 0, 0);
				this.Visibility = System.Windows.Visibility.Collapsed;
				this.Focusable = false;
				this.HorizontalAlignment = HorizontalAlignment.Left;
				this.VerticalAlignment = VerticalAlignment.Top;
			}

			/// <summary>
			/// 添加移动控件的事件处理函数
			/// </summary>
			public void AddMoveHandle()
			{
				// Each call adds another subscription, so repeated calls without RemoveMoveHander
				// make every handler run more than once.
				this.MouseEnter += new MouseEventHandler(MouseEnterHandler);
				this.MouseLeave += new MouseEventHandler(MouseLeaveHandler);
				this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(VisibleChangeHandler);
				this.PreviewMouseDown += new MouseButtonEventHandler(MouseDownHandler);
				this.PreviewMouseMove += new MouseEventHandler(MouseMoveHandler);
				this.PreviewMouseUp += new MouseButtonEventHandler(MouseUpHandler);
			}

			/// <summary>
			/// 移除控件移动的事件处理函数
			/// </summary>
			public void RemoveMoveHander()
			{
				// Removal works with new delegate instances because delegates compare equal by
				// target and method.
				this.MouseEnter -= new MouseEventHandler(MouseEnterHandler);
				this.MouseLeave -= new MouseEventHandler(MouseLeaveHandler);
				this.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(VisibleChangeHandler);
				this.PreviewMouseDown -= new MouseButtonEventHandler(MouseDownHandler);
				this.PreviewMouseMove -= new MouseEventHandler(MouseMoveHandler);
				this.PreviewMouseUp -= new MouseButtonEventHandler(MouseUpHandler);
			}

			#endregion

			#region event handler

			/// <summary>
			/// 鼠标覆盖的事件处理函数
			/// </summary>
			/// <param name="obj"></param>
			/// <param name="e"></param>
			private void MouseEnterHandler(object obj, MouseEventArgs e)
			{
				this.Cursor = System.Windows.Input.Cursors.SizeAll;
			}

			/// <summary>
			/// 鼠标离开的事件处理函数
			/// </summary>
			/// <param name="obj"></param>
			/// <param name="e"></param>
			private void MouseLeaveHandler(object obj, MouseEventArgs e)
			{
				this.Cursor = System.Windows.Input.Cursors.Arrow;
			}

			/// <summary>
			/// 鼠标按下的事件处理函数
			/// </summary>
			/// <param name="obj"></param>
			/// <param name="e"></param>
			private void MouseDownHandler(object obj, MouseEventArgs e)
			{
				// If no parent Grid is found, last_position keeps its previous value but the drag
				// still starts. Capturing the mouse keeps moves arriving when the pointer leaves
				// the box.
				if (_dock_grid == null) return;
				var parent_panel = Helpers.get_nearest_parent_with_type<Grid>(this);
				if (parent_panel != null) {
					var current_position = e.GetPosition(parent_panel);
					last_position = current_position;
				}
				mouse_down = true;
				this.CaptureMouse();
			}

			/// <summary>
			/// 鼠标移动的事件处理函数
			/// </summary>
			/// <param name="obj"></param>
			/// <param name="e"></param>
			private void MouseMoveHandler(object obj, MouseEventArgs e)
			{
				if (!mouse_down) return;
				var parent_panel = Helpers.get_nearest_parent_with_type<Grid>(this);
				if (parent_panel != null) {
					var current_position = e.GetPosition(parent_panel);
					// Each move shifts the margin by the distance since the last event and then
					// makes the current point the new reference. For example, moving from (10,10)
					// to (13,8) adds 3 to Left and -2 to Top.
					if (current_position.Equals(last_position)) return;

					double deltax = current_position.X - last_position.X;
					double deltay = current_position.Y - last_position.Y;
					last_position = current_position;

					var figure_margin = this.Margin;
					this.Margin = new Thickness(figure_margin.Left + deltax, figure_margin.Top + deltay, figure_margin.Right, figure_margin.Bottom);
				}
			}

			/// <summary>
			/// 鼠标抬起的事件处理函数
			/// </summary>
			/// <param name="obj"></param>
			/// <param name="e"></param>
			private void MouseUpHandler(object obj, MouseEventArgs e)
			{
				if (_dock_grid == null) return;
				mouse_down = false;
				this.ReleaseMouseCapture();
			}

			/// <summary>
			/// 控件Visible发生变化的事件处理函数
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void VisibleChangeHandler(object sender, DependencyPropertyChangedEventArgs e)
			{
				// Hiding the box ends any drag in progress, so it does not keep the capture or
				// resume moving when shown again.
				if (!(bool)e.NewValue)
				{
					mouse_down = false;
					this.ReleaseMouseCapture();
				}
			}

			#endregion
		}

		#endregion
	}

	/// <summary>
	/// Registers on_logined with DataCenter.Onlined when constructed, and sets its timer to a
	/// 3-second interval. CreateWidget returns null.
	/// </summary>
	public class GulingtongModule : Weldalio.Sdk.ModuleModel.ViewableModule
	{
		[DllImport("user32", EntryPoint = "SendMessageTimeout")]
		public static extern int SendMessageTimeoutA(int hwnd, int MSG, int wParam, int lParam, int fuFlags, int uTimeout, ref int lpdwResult);
		System.Windows.Threading.DispatcherTimer m_timer_run_glt = new System.Windows.Threading.DispatcherTimer();

		public GulingtongModule()
		{
			DataCenter.Onlined += new Weldalio.Core.OnlinedEventHandler(on_logined);
			m_timer_run_glt.Interval = new TimeSpan(0, 0, 0, 3);
		}
		public override string WidgetKey
		{
			get { return WidgetKeys.Gulingtong; }
		}

		public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
		{
			return null;
		}

		private void on_logined()
		{
		}

		public void show_glt(Weldalio.Core.Security security)
		{
			// Guests get a message box and nothing else is built.
			if (CurrentToken.IsGuest)
			{
				System.Windows.MessageBox.Show("游客不能看股灵通");
				return;
			}
			// Builds an XML document of the form msg_notify > msg_node, whose val attribute is a
			// URL carrying the security code and the current time as a timestamp.
			System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
			System.Xml.XmlElement root = xd.CreateElement("msg_notify");
			xd.AppendChild(root);
			System.Xml.XmlElement node = xd.CreateElement("msg_node");
			var format = "http://t.10jqka.com.cn/group/theory/stock/?code={0}&time={1}&ts=1&size=780*640";
			var subGltUrl = String.Format(format, security.Code.ToString(), Sdk.Misc.converter.to_timestamp(DateTime.Now));
			node.SetAttribute("val", subGltUrl);
			root.AppendChild(node);
			String msg = xd.InnerXml;
			CopyData.COPYDATASTRUCT_C_SHARP cs = new CopyData.COPYDATASTRUCT_C_SHARP();
			cs.dwData = 65744u;
			// cbData is set from the string's character count.
			cs.cbData = (uint)msg.Length;
			cs.lpData = msg;
			// Memory sized to the struct is allocated and the struct is marshalled into it.
			// DestroyStructure releases the memory of the marshalled fields before FreeCoTaskMem
			// releases the block itself.
			IntPtr ptrCopyData = Marshal.AllocCoTaskMem(Marshal.SizeOf(cs));

			Marshal.StructureToPtr(cs, ptrCopyData, false);

			Marshal.DestroyStructure(ptrCopyData, typeof(CopyData.COPYDATASTRUCT_C_SHARP));
			Marshal.FreeCoTaskMem(ptrCopyData);
		}

	}
}
