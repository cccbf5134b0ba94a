/*
 * Builds a chart group's panes and indicator overlays from indicator keys, and wires the toolbar
 * buttons of the main candle chart. AddPackByKey branches on the key. The candle key creates the
 * main ChartWidget and stores it in _candle_navi. Overlay keys such as MA, BOLL and the MAIN_ and
 * UMAIN_ names pass _candle_navi, which only the candle key assigns here, so they depend on that
 * key being handled first. Sub-pane keys create their own ChartWidget, add its series pack to the
 * GroupGather and place it through AddMainChart, AddFuncChart or AddIndexChart, and most resulting
 * toggle buttons go into list_toggle, where CheckedBtn and UnCheckedBtn look them up by text or
 * tag.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.DataModel.Business;
using Weldalio.CompositeControl;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Label = System.Windows.Controls.Label;

namespace Weldalio.Widgets
{
	public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine, INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable, ITempChartGroupForMultiPeriod
	{
		/// <summary>
		/// Binds the "CandlePack" series to _candle_navi as the main trend candle chart and hooks
		/// handlers on its zoom, refresh, lock and clear buttons; _candle_navi must already exist,
		/// which AddPackByKey ensures before calling.
		/// </summary>
		private void AddNomalCandlePack()
		{
			this._candle_navi.set_series_pack("CandlePack", this._family, true, this.group_id, BasicChartType.main_trend_candle);
			this._candle_navi.core_chart.add_button.set_text_tooltip("Charting.KLine.ZommIn");
			this._candle_navi.core_chart.reduce_button.set_text_tooltip("Charting.KLine.Reduce");
			this._candle_navi.core_chart.add_button.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
			{
				// Leaving the cross-line menu state on would keep it active while the candles are
				// rescaled, so the flag is cleared before zooming.
				if (this.menu_is_show_cross_line)
				{
					this.menu_is_show_cross_line = false;
				}
				// The click becomes a synthetic Up-arrow KeyDown raised on this group, so zooming
				// in with the button goes through the same key handling as pressing the arrow key.
				KeyEventArgs keyEventArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this._candle_navi.core_chart.add_button), 0, Key.Up)
				{
					RoutedEvent = UIElement.KeyDownEvent
				};
				base.RaiseEvent(keyEventArgs);
				// Marking the mouse press handled keeps it from reaching further handlers once the
				// key event has done the zoom.
				e.Handled = true;
				// Records the click through SendActionOnce with the button's action id and label.
				WeldalioBratenor.Current.SendActionOnce(24959, "candle_button_big", PageNames.QuotationPage, BratenorInputDevice.BTN, BratenorUserInput.Invalid, default(BratenorBurying), new string[]
				{
					"K线放大"
				});
			};
			// Mirror of the zoom-in button, sending a Down-arrow KeyDown instead.
			this._candle_navi.core_chart.reduce_button.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
			{
				if (this.menu_is_show_cross_line)
				{
					this.menu_is_show_cross_line = false;
				}
				KeyEventArgs keyEventArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this._candle_navi.core_chart.reduce_button), 0, Key.Down)
				{
					RoutedEvent = UIElement.KeyDownEvent
				};
				base.RaiseEvent(keyEventArgs);
				e.Handled = true;
				WeldalioBratenor.Current.SendActionOnce(24994, "candle_button_small", PageNames.QuotationPage, BratenorInputDevice.BTN, BratenorUserInput.Invalid, default(BratenorBurying), new string[]
				{
					"K线缩小"
				});
			};
			// Refresh first unlocks the candle zoom and shows the unlocked icon and tooltip, then
			// resets every IZoomable visual child of this group, and finally requests candle data
			// again; the casts rely on series_pack being the CandlePack bound in this method.
			this._candle_navi.core_chart.refresh_button.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
			{
				(this._candle_navi.series_pack as CandlePack).unlock_Candle_zoom();
				this._candle_navi.core_chart.lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock");
				this._candle_navi.core_chart.lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";
				foreach (IZoomable zoomable in Helpers.find_visual_children<IZoomable>(this))
				{
					zoomable.zoom_reset();
				}
				(this._candle_navi.series_pack as CandlePack).DoCandleRequest(true, false, false, false);
				e.Handled = true;
			};
			// The icon and tooltip are chosen by reading the shared lock state back after
			// lock_candle_zoom runs, so the button shows whatever state the shared instance ended
			// in rather than an assumed toggle.
			this._candle_navi.core_chart.lock_zoom_button.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
			{
				(this._candle_navi.series_pack as CandlePack).lock_candle_zoom();
				if (candle_instance.get_instance().lock_candle_zoom_info.is_lock())
				{
					this._candle_navi.core_chart.lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_lock");
					this._candle_navi.core_chart.lock_zoom_button.ToolTip = "解除锁定K线的缩放级别";
				}
				else
				{
					this._candle_navi.core_chart.lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock");
					this._candle_navi.core_chart.lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";
				}
				e.Handled = true;
			};
			// Empties the shared local candle queue and this pack's own cache before restarting
			// the data feed, so the restarted feed cannot be served from either cache.
			this._candle_navi.core_chart.clear_data_button.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
			{
				Weldalio.DataVisualization.LocalCadleCache.instance.candleQueue.Clear();
				(this._candle_navi.series_pack as CandlePack).ClearCandleCache();
				base.RestartDataFeed();
				WeldalioBratenor.Current.SendActionOnce(24964, "clear_data_button_small", PageNames.QuotationPage, BratenorInputDevice.BTN, BratenorUserInput.Invalid, default(BratenorBurying), new string[]
				{
					"k线重载"
				});
			};
		}

		/// <summary>
		/// Adds one pane or overlay for key to this group. is_multi_period only affects whether the
		/// two volume panes get a position set, and need_load_python_code decides whether Python
		/// code is loaded for formula packs; it is passed inverted to the MA overlay.
		/// </summary>
		public void AddPackByKey(string key, GroupGather gather, bool is_multi_period, bool need_load_python_code)
		{
			// The three long-line styles share one layout: the candle canvas gets a 7-unit top
			// margin and its y-axis area hidden, and the CandleVolumePack pane also hides its
			// y-axis area.
			bool is_long_line_style = this.chart_style_type == ChartGroupType.CandleLongLine || this.chart_style_type == ChartGroupType.OpenLongLine || this.chart_style_type == ChartGroupType.OpenLongLineCorrectiveK;
			// Keys in the Can_Create_MultiPeriod special config set fall through every branch, so
			// nothing is added for them here.
			if (!Helpers.GetSpecialConfigSet(Functions.Can_Create_MultiPeriod).Contains(key))
			{
				if (key == indictorskeys.TrendAndMaPack)
				{
					this.AddTrendMaPack(gather);
				}
				else if (key == indictorskeys.USABeforeAndAfterTrendPack)
				{
					this.AddUSABeforeAndAfterTrendPack(gather);
				}
				else if (key == indictorskeys.TradeTrendAndMaPack)
				{
					this.AddTradeTrendAndMaPack(gather);
				}
				else if (key == indictorskeys.TickPack)
				{
					this.AddTickPack(gather);
				}
				else if (key == indictorskeys.CandlePack)
				{
					// This widget becomes the main candle chart that the later overlay keys draw
					// onto.
					this._candle_navi = (ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget);
					this._candle_navi.set_mask(this.grid_mask);
					if (is_long_line_style)
					{
						this._candle_navi.core_chart.canvas.Margin = new Thickness(0.0, 7.0, 0.0, 0.0);
						this._candle_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_y;
					}
					// Multi-period charts use their own candle setup. CandleLongLine additionally
					// restarts visible charts on resize, and every other style gets the normal
					// setup with the same two handlers.
					if (this._chart_style_type == ChartGroupType.MultiPeriodChart)
					{
						this.AddMultiPeriodCandlePack();
					}
					else if (this._chart_style_type == ChartGroupType.CandleLongLine)
					{
						this.AddNomalCandlePack();
						this.addChufuquanHandle();
						this._candle_navi.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
						{
							// Restarts only when resize requests are enabled, the new size is
							// non-zero, and the summed width and height change exceeds 4. For
							// example, 800x400 to 802x401 sums to 3 and is ignored, while 800x400
							// to 805x400 sums to 5 and restarts every visible chart in chart_grid.
							if (this._is_sizechanged_request && e.NewSize.Width != 0.0 && e.NewSize.Height != 0.0 && Math.Abs(e.NewSize.Width - e.PreviousSize.Width) + Math.Abs(e.NewSize.Height - e.PreviousSize.Height) > 4.0)
							{
								foreach (ChartWidget chartWidget in Helpers.find_visual_children<ChartWidget>(this.chart_grid).Where(delegate(ChartWidget item)
								{
									return item.IsVisible;
								}))
								{
									chartWidget.RestartDataFeed();
								}
							}
						};
					}
					else
					{
						this.AddNomalCandlePack();
						this.addChufuquanHandle();
					}
					// On becoming visible, focus is taken through Dispatcher.BeginInvoke so it
					// runs after the visibility change has been processed. It is taken only when
					// _foucs_return_to_chart_group is set, and the flag is cleared so focus is
					// returned once per request.
					this._candle_navi.IsVisibleChanged += delegate(object obj, DependencyPropertyChangedEventArgs e)
					{
						if ((bool)e.NewValue)
						{
							base.Dispatcher.BeginInvoke(new Action(delegate()
							{
								if (this._candle_navi.IsVisible && this._foucs_return_to_chart_group)
								{
									this._candle_navi.Focusable = true;
									this._candle_navi.Focus();
									this._foucs_return_to_chart_group = false;
								}
							}), new object[0]);
						}
						if (!this._candle_navi.IsVisible)
						{
							return;
						}
						// Recomputed each time the chart is visible: true only for the quotation
						// family on the day period with the RegionTrend config on and a China
						// futures security.
						this.is_show_rise_type = (this.family == chart_family.quotation && this._module_period == Periods.day && Helpers.GetSpecialConfig(Functions.RegionTrend, false) && this.Security.Market.IsChinaFutures());
					};
					this.add_chuquan_button();
					// Clears right_opt on every chart in the grid for the quotation family; the
					// CandleCFQSet key later assigns a shared copy of the stored right settings.
					if (this.family == chart_family.quotation)
					{
						foreach (ChartWidget chart_widget in Helpers.find_visual_children<ChartWidget>(this.chart_grid))
						{
							chart_widget.series_pack.right_opt = null;
						}
					}
					if (this.family == chart_family.quotation)
					{
						// The Preview event fires before the button's own click handling, and the
						// editor opens only while the button is visible.
						this.toggle_panel.IndexManagerBtn.PreviewMouseLeftButtonDown += delegate(object e, MouseButtonEventArgs x)
						{
							if (this.toggle_panel.IndexManagerBtn.IsVisible)
							{
								this.ShowFuncEditor(null, x);
							}
						};
					}
					// The candle pack becomes the gather's main series, while every sub-pane
					// branch adds its pack to all_other_serise instead.
					gather.main_serise = this._candle_navi.series_pack;
					this._candle_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.candle;
					this._candle_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
					this._candle_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
					this._candle_navi.is_summary_reporter = true;
					// The candle chart is the group's summary reporter and is recorded as such.
					this.chart_which_has_summary_reporter = this._candle_navi;
					this.AddMainChart(key, this._candle_navi, true, false, true);
					this._candle_navi.core_chart.set_button.Visibility = Visibility.Collapsed;
					this.FillTitleBarContent(null, base.GetType(), null);
					this.set_candle_pack_title_bar(this._candle_navi, false);
					// Position and resting requests follow y-axis range and size changes only when
					// the CanReset config is on, the page is IndexFuture or the style is
					// multi-period or long-line, the group is not a futures small window, and the
					// family is quotation.
					if (Helpers.GetSpecialConfig(Functions.CanReset, false) && (this.page_name == QuotationLayoutKeys.IndexFuture || this.chart_style_type == ChartGroupType.MultiPeriodChart || this.chart_style_type == ChartGroupType.CandleLongLine) && !this.IsFuturesSmallWindow && this.family == chart_family.quotation)
					{
						this._candle_navi.core_chart.canvas.axis_y.RangeChanged += new Action(this.RequestPositionAndResting);
						this._candle_navi.SizeChanged += delegate(object s, SizeChangedEventArgs e)
						{
							this.RequestPositionAndResting();
						};
					}
				}
				else if (key == indictorskeys.CandleCFQSet)
				{
					// Not applied to multi-period charts, and silently skipped when the candle
					// chart has not been built yet.
					if (this._chart_style_type != ChartGroupType.MultiPeriodChart)
					{
						if (this._candle_navi == null)
						{
							return;
						}
						this.add_chuquan_button();
						if (this.family == chart_family.quotation)
						{
							// Reads the stored right state by the "fuquan_state" key and builds
							// one new RightArgs carrying only IsVolumeExclude and Status; that
							// same object is assigned to every chart in the grid.
							string key_value = RightManager.instance.get_key_value("fuquan_state");
							RightArgs right = RightManager.instance.GetRight(key_value);
							RightArgs right_copy = new RightArgs
							{
								IsVolumeExclude = right.IsVolumeExclude,
								Status = right.Status
							};
							// The loop casts each grid child to ChartWidget; null entries are
							// skipped.
							foreach (ChartWidget chart_widget in this.chart_grid.Children)
							{
								if (chart_widget != null)
								{
									chart_widget.series_pack.right_opt = right_copy;
								}
							}
						}
					}
				}
				else if (key == indictorskeys.Candle9ZhuanPack || key == indictorskeys.CandleDkxPack || key == indictorskeys.CandleWuXianPuPack)
				{
					// These overlays draw on the candle chart and pass is_in_quotation, while the
					// next group of overlays always passes false in that position.
					IconToggleButton toggle_button = this.add_to_main_chart(key, this._candle_navi, this._family, false, false, false, this.group_id, this.is_in_quotation);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.CandleBollPack || key == indictorskeys.CandleBbiPack || key == indictorskeys.CandleExpmaPack || key == indictorskeys.CandleEnePack)
				{
					IconToggleButton toggle_button = this.add_to_main_chart(key, this._candle_navi, this._family, false, false, false, this.group_id, false);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.CandleVolumePack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					if (is_long_line_style)
					{
						chart_widget.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_y;
					}
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(indictorskeys.CandleVolumePack, this._family, false, this.group_id, BasicChartType.index);
					chart_widget.Security = this._security;
					gather.all_other_serise.Add(chart_widget.series_pack);
					chart_widget.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
					// Position is set unless the group is multi-period, or the
					// InsertedPositionVolume config is on with the CandleLongLine style. For
					// example, is_multi_period false with that config on and CandleLongLine gives
					// false.
					bool need_set_position = !is_multi_period;
					if (Helpers.GetSpecialConfig(Functions.InsertedPositionVolume, false) && this._chart_style_type == ChartGroupType.CandleLongLine)
					{
						need_set_position = false;
					}
					IconToggleButton toggle_button = this.AddMainChart(indictorskeys.CandleVolumePack, chart_widget, false, true, need_set_position);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.CandleTASVolumePack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(key, this._family, false, this.group_id, BasicChartType.index);
					chart_widget.Security = this._security;
					gather.all_other_serise.Add(chart_widget.series_pack);
					chart_widget.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
					bool need_set_position = !is_multi_period;
					if (Helpers.GetSpecialConfig(Functions.InsertedPositionVolume, false) && this._chart_style_type == ChartGroupType.CandleLongLine)
					{
						need_set_position = false;
					}
					IconToggleButton toggle_button = this.AddMainChart(key, chart_widget, false, true, need_set_position);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.CandleFunctionPack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					// The function pane's series pack is built by SetFunctionSeriesPack rather
					// than set_series_pack, and it is added without a position set.
					this.SetFunctionSeriesPack(chart_widget, indictorskeys.CandleFunctionPack, this._family, true, false, false, this.group_id, BasicChartType.index);
					chart_widget.Security = this._security;
					gather.all_other_serise.Add(chart_widget.series_pack);
					chart_widget.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
					IconToggleButton toggle_button = this.AddMainChart(key, chart_widget, true, true, false);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.CandleMaPack)
				{
					// The fourth argument is true when this is not a quotation chart group, and
					// the fifth is true when Python code is not being loaded.
					IconToggleButton toggle_button = this.add_to_main_chart(key, this._candle_navi, this._family, !this.is_quotation_chart_group, !need_load_python_code, false, this.group_id, this.is_in_quotation);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.USABeforeAndAfterVolumPack)
				{
					// Both the top bar and top panel are hidden, and the returned button is not
					// stored in list_toggle, so CheckedBtn and UnCheckedBtn cannot find this pane.
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(key, this._family, false, this.group_id, BasicChartType.index);
					chart_widget.core_chart.top_bar.Visibility = Visibility.Collapsed;
					gather.all_other_serise.Add(chart_widget.series_pack);
					this.AddMainChart(key, chart_widget, true, true, false);
					chart_widget.core_chart.top_panel.Visibility = Visibility.Collapsed;
				}
				else if (key == indictorskeys.TradeVolumePack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(key, this._family, false, this.group_id, BasicChartType.index);
					chart_widget.core_chart.top_bar.Visibility = Visibility.Collapsed;
					chart_widget.core_chart.top_panel.Visibility = Visibility.Collapsed;
					gather.all_other_serise.Add(chart_widget.series_pack);
					IconToggleButton toggle_button = this.AddMainChart(key, chart_widget, true, true, false);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.VolumePack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(key, this._family, false, this.group_id, BasicChartType.index);
					chart_widget.core_chart.top_bar.Visibility = Visibility.Collapsed;
					gather.all_other_serise.Add(chart_widget.series_pack);
					IconToggleButton toggle_button = this.AddMainChart(key, chart_widget, true, true, false);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.BigVolumePack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(key, this._family, false, this.group_id, BasicChartType.index);
					gather.all_other_serise.Add(chart_widget.series_pack);
					IconToggleButton toggle_button = this.AddMainChart(key, chart_widget, false, true, true);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.TASVolumePack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(key, this._family, false, this.group_id, BasicChartType.index);
					gather.all_other_serise.Add(chart_widget.series_pack);
					IconToggleButton toggle_button = this.AddMainChart(key, chart_widget, false, true, false);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.TickVolumePack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(key, this._family, false, this.group_id, BasicChartType.index);
					chart_widget.core_chart.top_bar.Visibility = Visibility.Collapsed;
					chart_widget.core_chart.top_panel.Visibility = Visibility.Collapsed;
					// Tick panes use the tickIndex y-axis area layout.
					chart_widget.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.tickIndex;
					gather.all_other_serise.Add(chart_widget.series_pack);
					IconToggleButton toggle_button = this.AddMainChart(key, chart_widget, true, true, false);
					this.list_toggle.Add(toggle_button);
				}
				else if (key == indictorskeys.TickPositionPack)
				{
					ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
					chart_widget.set_mask(this.grid_mask);
					chart_widget.set_series_pack(key, this._family, false, this.group_id, BasicChartType.index);
					chart_widget.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.tickIndex;
					gather.all_other_serise.Add(chart_widget.series_pack);
					IconToggleButton toggle_button = this.AddMainChart(key, chart_widget, true, true, false);
					this.list_toggle.Add(toggle_button);
				}
				else if (!system_variable_instance.instance.list_system_packname.Contains(key))
				{
					try
					{
						// Assigning to a WPF Name throws for strings that are not valid element
						// names, such as ones starting with a digit or containing spaces; such
						// keys are dropped here.
						new Label().Name = key;
					}
					catch (Exception)
					{
						return;
					}
					// Only the key as given is validated above; the converted name, such as the
					// fixed name for the RZRQ key, is not.
					key = this.ConvertOldNameToNewName(key);
					// IndexOf(...) == 0 tests for a leading prefix; "UMAIN_" keys do not match
					// "MAIN_" at index 0, so they reach the next branch.
					if (key.IndexOf("MAIN_") == 0)
					{
						// Strips the 5-character prefix, so "MAIN_ABC" yields "ABC", used as both
						// name and title.
						string text = key.Substring(5);
						// The third argument is true for MAIN_ names and false for the user UMAIN_
						// names below.
						IconToggleButton toggle_button = this.add_funcpack_to_main_chart(text, text, true, gather, this._candle_navi, this._family, false, false, false, this.group_id, this.is_in_quotation);
						this.list_toggle.Add(toggle_button);
					}
					else if (key.IndexOf("UMAIN_") == 0)
					{
						string user_main_indicator = key.Substring(6);
						// User indicators whose Python code is not found are skipped without
						// adding anything.
						if (!this.CheckManulAddPythonIndicatorsExist(user_main_indicator))
						{
							return;
						}
						IconToggleButton toggle_button = this.add_funcpack_to_main_chart(user_main_indicator, user_main_indicator, false, gather, this._candle_navi, this._family, false, false, false, this.group_id, this.is_in_quotation);
						this.list_toggle.Add(toggle_button);
					}
					else if (key.IndexOf("UFUTU_") == 0)
					{
						string user_sub_indicator = key.Substring(6);
						if (!this.CheckManulAddPythonIndicatorsExist(user_sub_indicator))
						{
							return;
						}
						ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
						chart_widget.set_mask(this.grid_mask);
						this.SetFunctionSeriesPack(chart_widget, user_sub_indicator, this._family, false, false, false, this.group_id, BasicChartType.index);
						chart_widget.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
						// Python code is loaded only when requested and the pack is a
						// CandleFormulaPack.
						if (need_load_python_code && chart_widget.series_pack is CandleFormulaPack)
						{
							(chart_widget.series_pack as CandleFormulaPack).LoadPythonCode();
						}
						IconToggleButton toggle_button = this.AddFuncChart(user_sub_indicator, chart_widget, gather, false, false, true, false);
						this.list_toggle.Add(toggle_button);
					}
					else
					{
						// Any other name becomes a function sub-pane.
						ChartWidget chart_widget = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
						chart_widget.set_mask(this.grid_mask);
						this.SetFunctionSeriesPack(chart_widget, key, this._family, true, false, false, this.group_id, BasicChartType.index);
						if (need_load_python_code && chart_widget.series_pack is CandleFormulaPack)
						{
							(chart_widget.series_pack as CandleFormulaPack).LoadPythonCode();
						}
						chart_widget.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
						IconToggleButton toggle_button = this.AddFuncChart(key, chart_widget, gather, true, false, true, false);
						this.list_toggle.Add(toggle_button);
					}
				}
				else
				{
					// The position is set only for the Normal style: MultiPeriodChart yields
					// false, and every other style keeps the initial false.
					bool need_set_position3 = false;
					if (this._chart_style_type == ChartGroupType.Normal || this._chart_style_type == ChartGroupType.MultiPeriodChart)
					{
						need_set_position3 = this._chart_style_type != ChartGroupType.MultiPeriodChart;
					}
					IconToggleButton button = this.AddIndexChart(key, gather, false, true, need_set_position3);
					// These two keys get a fixed label, and the button width is refit to that
					// text.
					if (key == indictorskeys.CandleCapitalWarehousePack || key == indictorskeys.CandleFundBarginHuntingPack)
					{
						button.Text = ((key == indictorskeys.CandleCapitalWarehousePack) ? "L2-资金仓位" : "L2-资金抄底");
						this.SetToggleButtonWidth(button, button.Text);
					}
					if (key == indictorskeys.CandleSCQXPack)
					{
						// The adorner is shown while the button is visible and removed when it is
						// hidden.
						button.IsVisibleChanged += delegate(object s1, DependencyPropertyChangedEventArgs e1)
						{
							if ((bool)e1.NewValue)
							{
								this.set_adorner("市场情绪", button);
								return;
							}
							this.set_has_adorner(button, false);
						};
					}
					this.list_toggle.Add(button);
				}
			}
		}

		/// <summary>
		/// Finds the first stored toggle whose Text or Tag string equals index and raises the
		/// Checked routed event on it directly, which runs Checked handlers without setting
		/// IsChecked. Any exception from the lookup or the handlers is swallowed.
		/// </summary>
		public void CheckedBtn(string index)
		{
			try
			{
				IconToggleButton iconToggleButton = this.list_toggle.FirstOrDefault((IconToggleButton it) => it.Text.ToString().Equals(index) || it.Tag.ToString().Equals(index));
				if (iconToggleButton != null)
				{
					RoutedEventArgs args = new RoutedEventArgs(ToggleButton.CheckedEvent, iconToggleButton);
					iconToggleButton.RaiseEvent(args);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same lookup as CheckedBtn, raising Unchecked instead, but exceptions here propagate to
		/// the caller.
		/// </summary>
		public void UnCheckedBtn(string index)
		{
			IconToggleButton iconToggleButton = this.list_toggle.FirstOrDefault((IconToggleButton it) => it.Text.ToString().Equals(index) || it.Tag.ToString().Equals(index));
			if (iconToggleButton != null)
			{
				RoutedEventArgs args = new RoutedEventArgs(ToggleButton.UncheckedEvent, iconToggleButton);
				iconToggleButton.RaiseEvent(args);
			}
		}

		/// <summary>
		/// The RZRQ key maps to a fixed name. Other keys are looked up in the manager's old-to-new
		/// dictionary, and keys with no entry are returned unchanged.
		/// </summary>
		private string ConvertOldNameToNewName(string old_key)
		{
			string result = old_key;
			if (old_key == indictorskeys.CandleRZRQPack)
			{
				result = "融资融券";
			}
			else
			{
				string result2;
				if (ChartGroupManager.get_instance().DicOldKeyToNewKey.TryGetValue(old_key, out result2))
				{
					result = result2;
				}
			}
			return result;
		}

		/// <summary>
		/// True once the count of open toggle buttons reaches or exceeds the maximum.
		/// </summary>
		public bool IsFullIndicators
		{
			get
			{
				return this.get_cur_open_toggle_button_count() >= this.max_open_toggle_button_count;
			}
		}
	}
}
