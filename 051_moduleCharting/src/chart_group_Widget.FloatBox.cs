/*
 * Part of chart_group_Widget that routes period changes between the trend and candle views, steps
 * the history cursor along the main plot's x-axis scales, and defines float_box, a panel that is
 * dragged by changing its margin. It also handles creating a block, capped by
 * BlockStockManager.MaxCount, and resizing m_danmaku_view. Period switches go either to
 * _change_trend_candle or to module_period, and the stepped time goes to show_history_trend.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Xml.Linq;
using System.Windows.Media.Animation;
using Weldalio.UI.Controls;


namespace Module.Charting
{
	public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable,
		i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IWeekEventListenerNode
	{
		public void set_period_by_period(Weldalio.Sdk.Period period)
		{
			// While is_setting_period_combobox is true, every call is ignored.
			if (is_setting_period_combobox)
			{
				return;
			}
			// In the minute family, a trend period changes nothing and any other period goes to
			// _change_trend_candle.
			if(family == chart_family.minute)
			{
				if (period != Weldalio.Sdk.Periods.trend)
				{
					_change_trend_candle(this, period);
				}
				return;
			}
			// In the kline family, only trend switches views and other periods just update
			// module_period. Families other than minute and kline are ignored.
			if(family == chart_family.kline)
			{
				if (period == Weldalio.Sdk.Periods.trend)
				{
					_change_trend_candle(this, period);
				}
				else
				{
					this.module_period = period;
				}
			}
		}

		public DateTime get_candle_next_datetime(DateTime time, bool is_page_up_down)
		{
			// Each chart_grid child must be a ChartWidget, because the as cast is dereferenced
			// directly. The scales come from grid_mask whichever child is visible.
			foreach (var item in chart_grid.Children)
			{
				if ((item as ChartWidget).IsVisible)
				{
					var list = (this.grid_mask.main_grid_plot_canvas.axis_x.get_scales());
					// Example with scales [t0, t1, t2] and time t1: page up shows t0 with false,
					// and the other direction shows t2 with true because it is the last scale. A
					// time not in the list gives -1, so page up returns time unchanged while the
					// other direction lands on t0.
					var index = list.IndexOf(time);
					if (is_page_up_down)
					{
						index--;
					}
					else
					{
						index++;
					}
					if ((index <= list.Count - 1)&&(index >= 0))
					{
						this.show_history_trend(new KeyValuePair<DateTime, bool>(list[index], (index == list.Count - 1)));

						return list[index];
					}
				}
			}
			return time;
		}

		internal class float_box :UserControl
		{
			/// <summary>
			/// Pointer position relative to the nearest parent Grid at the previous press or move;
			/// each move adds only the delta since then.
			/// </summary>
			Point last_position;
			bool mouse_down;
			/// <summary>
			/// Must be non-null for a press to start a drag or a release to end one; the move
			/// handler checks only mouse_down.
			/// </summary>
			public Grid _dock_grid;
			internal StackPanel ItemsPanel = new StackPanel() { Orientation = Orientation.Vertical };
			internal float_box()
			{
				this.BorderThickness = new Thickness(2);
				this.Padding = new Thickness(4, 2, 4, 2);
				this.SetBorderBrushKey("Brush.HighLight");
				this.SetBackgroundKey("Brush.Gauze");
				this.Content = ItemsPanel;
				this.Margin = new Thickness(58, 40, 0, 0);
				this.Visibility = Visibility.Hidden;
				this.Focusable = false;
				this.HorizontalAlignment = HorizontalAlignment.Left;
				this.VerticalAlignment = VerticalAlignment.Top;
			}
			public void AddMoveHandle()
			{
				this.MouseEnter+= MouseEnterHandler;
				this.MouseLeave += MouseLeaveHandler;
				this.IsVisibleChanged +=VisibleChangeHandler;
				this.PreviewMouseDown+= MouseDownHandler;
				this.PreviewMouseMove += MouseMoveHandler;
				this.PreviewMouseUp+=MouseUpHandler;
			}
			public void RemoveMoveHander()
			{
				this.MouseEnter -= MouseEnterHandler;
				this.MouseLeave -= MouseLeaveHandler;
				this.IsVisibleChanged -= VisibleChangeHandler;
				this.PreviewMouseDown -= MouseDownHandler;
				this.PreviewMouseMove -= MouseMoveHandler;
				this.PreviewMouseUp -= MouseUpHandler;
			}
			private void MouseEnterHandler(object obj, MouseEventArgs e)
			{
				this.Cursor = Cursors.SizeAll;
			}
			private void MouseLeaveHandler(object obj, MouseEventArgs e)
			{
				this.Cursor = Cursors.Arrow;
			}
			private void MouseDownHandler(object obj, MouseEventArgs e)
			{
				if (_dock_grid == null)
					return;

				var parent_grid = this.get_nearest_parent_with_type<Grid>();
				if (parent_grid != null)
				{
					var position = e.GetPosition(parent_grid);
					last_position = position;
				}

				mouse_down = true;

				this.CaptureMouse();
			}

			private void MouseMoveHandler(object obj, MouseEventArgs e)
			{
				if (!mouse_down)
					return;

				var parent_grid = this.get_nearest_parent_with_type<Grid>();
				if (parent_grid != null)
				{
					var position = e.GetPosition(parent_grid);
					if (position.Equals(last_position))
						return;

					// Example: with last (100, 100) and position (110, 95), the margin moves from
					// (58, 40) to (68, 35).
					var offset_x = position.X - last_position.X;
					var offset_y = position.Y - last_position.Y;

					last_position = position;

					var margin = this.Margin;
					this.Margin = new Thickness(
						margin.Left + offset_x,
						margin.Top + offset_y,
						margin.Right,
						margin.Bottom);
				}
				
			}

			private void MouseUpHandler(object obj, MouseEventArgs e)
			{
				if (_dock_grid == null)
					return;
				mouse_down = false;
				this.ReleaseMouseCapture();
			}
			private void VisibleChangeHandler(object sender, DependencyPropertyChangedEventArgs e)
			{
				// Hiding the box mid-drag clears mouse_down and releases capture, so the box does
				// not keep the pointer after it disappears.
				if(!((bool)e.NewValue))
				{
					mouse_down = false;
					this.ReleaseMouseCapture();
				}
			}
		}
		private void kh(object sender, RoutedEventArgs e)
		{
			// When the block list is already at MaxCount, only the tip is shown and no window
			// opens.
			if(BlockStockManager.current.GetBlockList().Count>=BlockStockManager.current.MaxCount)
			{
				Helpers.ShowMaxBlockTip(this.get_nearest_parent_with_type<WeldalioWindow>());
			}
			else
			{
				var block = Helpers.ShowCreateNewBlockWindow(this.get_nearest_parent_with_type<WeldalioWindow>());
				// The block is added and the action reported only when the dialog result is not
				// IsBad.
				if (!block.IsBad)
				{
					BlockStockManager.current.AddBlock(block.name, block.id);
					WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.LeftClick, BratenorBurying.other, new string[] { "新建板块", "右键" });
				}
			}
		}
		private void lm(object sender, SizeChangedEventArgs e)
		{
			m_danmaku_view.set_size(e.NewSize.Width, e.NewSize.Height);
		}
	}

}
