/*
 * Draws futures position, resting-order and stop-order lines with label boxes over the chart
 * group, and computes range statistics for a rectangle selected on a candle or trend chart. The
 * three Move*Line methods share one flow: check a special-config gate, clear the previous overlay,
 * keep only items whose code matches the chart's security (or its resolved main contract), turn
 * prices into y pixels through quamevikPosMask on whichever navigator exists, and place PosShowBox
 * labels. For statistics, the rectangle is clamped to the plotted data and its x edges are mapped
 * to data indices before the statistic helpers run. The file also sets up the limit tags and
 * fetches a breaking-news XML file for the tag that shows it.
 */
using Weldalio.DataModel.Business;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using Weldalio.Common;

using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;


using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;

using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;



namespace Weldalio.Widgets
{
	/// <summary>
	/// Interaction logic for ChartGroupWidget.xaml
	/// </summary>
	public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, Weldalio.Sdk.ModuleModel.IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable,IBTSDateReplyed , ICancelDrawWarnLine, INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable, ITempChartGroupForMultiPeriod
	{
		/// <summary>
		/// Expects a List&lt;FuturePosition&gt;; any other argument becomes null and the call only
		/// clears. Only the two fixed boxes exist, so when several matching positions share a side,
		/// the last one in the list sets that box and its line.
		/// </summary>
		private void MovePositionLine(object arg)
		{
			// When the gate is off, the method returns before clearing, so lines drawn earlier
			// stay on screen.
			if (!Helpers.GetSpecialConfig(Functions.期货期权, false)) return;
			List<FuturePosition> positions = arg as List<FuturePosition>;
			// Clearing comes before the visibility and empty-list checks, so a null or empty list
			// still removes the old cost line and hides both boxes.
			quamevikPosMask.HideCostPosLine();
			this.longPositionBox.Visibility = Visibility.Hidden;
			this.shortPositionBox.Visibility = Visibility.Hidden;
			if (IsVisible == false || positions == null || positions.Count == 0) return;

			Security curSecurity;
			// A null or bad security, or one for which FutureHelper.IsForbidQuamevikOrder returns
			// true, ends the call with the overlay already cleared.
			if (Security.IsNullOrBad(Security) || FutureHelper.IsForbidQuamevikOrder(Security, out curSecurity)) return;
			// The price-to-pixel conversion needs a canvas from one of the two navigators, so
			// nothing can be placed without one.
			if (_trend_navi == null && _candle_navi == null) return;
			foreach (FuturePosition position in positions)
			{
				// If the chart's code contains "9999", positions are matched against the main
				// contract from MainContractClass rather than against the chart's own code.
				if (Security.Code.ToString().Contains("9999") == false)
				{
					if (position.Code.Equals(Security.Code.ToString()) == false) continue;
				}
				else
				{
					var mainSecurity = MainContractClass.Getinstance().GetMainSecurity(Security);
					if (position.Code.Equals(mainSecurity.Code.ToString()) == false) continue;
				}
				double y;
				// The trend navigator's canvas is preferred when both navigators exist.
				if (_trend_navi != null) y = quamevikPosMask.GetCurMouseYbyValue(_trend_navi.core_chart.canvas, position.Cost);
			else y = quamevikPosMask.GetCurMouseYbyValue(_candle_navi.core_chart.canvas, position.Cost);
				// A negative y means the price could not be placed on the canvas, so the position
				// is skipped.
				if (y < 0) continue;
				// Only PosSide "L" is drawn as long. Every other value is drawn as short, both for
				// the line and for the box chosen below.
				quamevikPosMask.MoveCostPosLine(y, position.PosSide.Equals("L"));
				if (position.PosSide.Equals("L"))
				{
					longPositionBox.InitPosition(position, this);
					this.longPositionBox.Visibility = Visibility.Visible;
					// The left margin depends on the widget's current width and chart family. The
					// top margin puts the box level with the cost line.
					longPositionBox.SetShowBoxLeftMargin(this.ActualWidth, family);
					longPositionBox.SetTopMargin(y);
				}
				else
				{
					shortPositionBox.InitPosition(position, this);
					this.shortPositionBox.Visibility = Visibility.Visible;
					shortPositionBox.SetShowBoxLeftMargin(this.ActualWidth, family);
					shortPositionBox.SetTopMargin(y);
				}
			}
		}
		/// <summary>
		/// Builds one new PosShowBox for each matching resting order and tracks it in
		/// restingBoxList, so the next call can take all of them off root_grid.
		/// </summary>
		void MoveRestingLine(object arg)
		{
			if (!Helpers.GetSpecialConfig(Functions.期货期权, false)) return;
			List<FutureRestingOrder> restingOrders = arg as List<FutureRestingOrder>;
			quamevikPosMask.ClearRestingLine();
			// Boxes are removed from root_grid before the list is cleared. Clearing the list alone
			// would leave them shown with nothing left to find them.
			foreach (PosShowBox box in restingBoxList)
			{
				root_grid.Children.Remove(box);
			}
			restingBoxList.Clear();
			if (IsVisible == false || restingOrders == null || restingOrders.Count == 0) return;
			Security curSecurity;
			if (Security.IsNullOrBad(Security) || FutureHelper.IsForbidQuamevikOrder(Security, out curSecurity)) return;
			if (_trend_navi == null && _candle_navi == null) return;
			foreach (FutureRestingOrder order in restingOrders)
			{
				if (Security.Code.ToString().Contains("9999") == false)
				{
					if (order.Code.Equals(Security.Code.ToString()) == false) continue;
				}
				else
				{
					var mainSecurity = MainContractClass.Getinstance().GetMainSecurity(Security);
					if (order.Code.Equals(mainSecurity.Code.ToString()) == false) continue;
				}
				double y;
				if (_trend_navi != null) y = quamevikPosMask.GetCurMouseYbyValue(_trend_navi.core_chart.canvas, order.Price);
				else y = quamevikPosMask.GetCurMouseYbyValue(_candle_navi.core_chart.canvas, order.Price);
				if (y < 0) continue;
				// The line is added before the box, and only for orders that passed the code
				// filter and have a non-negative y.
				quamevikPosMask.AddRestingLine(y);
				PosShowBox box = new PosShowBox();
				// The left margin depends on the box's own size, so it is computed again through
				// ShowBox_SizeChanged once layout measures the box.
				box.SizeChanged += new SizeChangedEventHandler(ShowBox_SizeChanged);
				// With hit testing off, the label does not catch mouse input meant for the chart
				// underneath.
				box.IsHitTestVisible = false;
				box.InitResting(order, this);
				box.Visibility = Visibility.Visible;
				root_grid.Children.Add(box);
				// ZIndex 80 puts the box above any root_grid children with a lower ZIndex.
				Panel.SetZIndex(box, 80);
				restingBoxList.Add(box);
				box.SetShowBoxLeftMargin(this.ActualWidth, family);
				box.SetTopMargin(y);
			}
		}
		/// <summary>
		/// Works like MoveRestingLine, but for stop orders, using stopBoxList, AddStopLine and
		/// InitStop. The two overlays are kept apart, so clearing one leaves the other in place.
		/// </summary>
		void MoveStopLine(object arg)
		{
			if (!Helpers.GetSpecialConfig(Functions.期货期权, false)) return;
			List<FutureStopOrder> stopOrders = arg as List<FutureStopOrder>;
			quamevikPosMask.ClearStopLine();
			foreach (PosShowBox box in stopBoxList)
			{
				root_grid.Children.Remove(box);
			}
			stopBoxList.Clear();
			if (IsVisible == false || stopOrders == null || stopOrders.Count == 0) return;
			Security curSecurity;
			if (Security.IsNullOrBad(Security) || FutureHelper.IsForbidQuamevikOrder(Security, out curSecurity)) return;
			if (_trend_navi == null && _candle_navi == null) return;
			foreach (FutureStopOrder order in stopOrders)
			{
				if (Security.Code.ToString().Contains("9999") == false)
				{
					if (order.Code.Equals(this.Security.Code.ToString()) == false) continue;
				}
				else
				{
					var mainSecurity = MainContractClass.Getinstance().GetMainSecurity(Security);
					if (order.Code.Equals(mainSecurity.Code.ToString()) == false) continue;
				}
				double y;
				if (_trend_navi != null) y = quamevikPosMask.GetCurMouseYbyValue(_trend_navi.core_chart.canvas, order.Price);
			else y = quamevikPosMask.GetCurMouseYbyValue(_candle_navi.core_chart.canvas, order.Price);
				if (y < 0) continue;
				quamevikPosMask.AddStopLine(y);
				PosShowBox box = new PosShowBox();
				box.SizeChanged += new SizeChangedEventHandler(ShowBox_SizeChanged);
				box.IsHitTestVisible = false;
				box.InitStop(order, this);
				box.Visibility = Visibility.Visible;
				root_grid.Children.Add(box);
				Panel.SetZIndex(box, 80);
				stopBoxList.Add(box);
				box.SetShowBoxLeftMargin(this.ActualWidth, family);
				box.SetTopMargin(y);
			}
		}
		/// <summary>
		/// Only PosShowBox instances subscribe to this handler in this file. It keeps the box's
		/// horizontal position right once its size is known or changes.
		/// </summary>
		private void ShowBox_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			(sender as PosShowBox).SetShowBoxLeftMargin(this.ActualWidth, family);
		}

		public string page_name
	{
		get { return _page_name; }
		set { _page_name = value; }
	}
		public bool IsDataFromSuperTradeCache
		{
			get { return _IsDataFromSuperTradeCache; }
			set
			{
				_IsDataFromSuperTradeCache = value;
			}
		}
		/// <summary>
		/// The setter does nothing unless IsDataFromSuperTradeCache is already true, so that flag
		/// must be set first. Otherwise the new time is dropped and _CurTime keeps its old value.
		/// </summary>
		public DateTime CurTime
		{
			get { return _CurTime; }
			set {
				if (!_IsDataFromSuperTradeCache) return;
				// When a trend navigator exists, its series pack is cast to TradeTrendAndMaPack,
				// and the help line and top bar are moved to the new time before the value is
				// stored.
				if (_trend_navi != null)
				{
					(this._trend_navi.series_pack as TradeTrendAndMaPack).SetTradeHelpLine(value);
					(this._trend_navi.series_pack as TradeTrendAndMaPack).UpdateTopBarInfo(value);
				}
				_CurTime = value;
			}
		}

		//开启新窗口是否显示右键菜单
		public bool is_show_context_menu {
			get { return _is_show_context_menu; }
			set { _is_show_context_menu = value; }
		}
		public bool is_ban_simpleF10
		{
			get { return _is_ban_simpleF10; }
			set { _is_ban_simpleF10 = value; }
		}

		public bool IsFuturesSmallWindow { get; set; } = false;

		#region 广撒网热键对焦方法
		/// <summary>
		/// 1.注册键对应到路由
		/// 2.找出在显示状态的子容器
		/// 3.聚焦到该子容器
		/// </summary>
		public void app_set_focus_cast_command()
		{
			// Each call with is_can_be_foucs set adds another handler to the shared command
			// binding, so calling it twice means the focus code runs twice for each command.
			if (is_can_be_foucs)
			{
				ConsoleCommands.app_set_foucs_command.command_binding.Executed += (sender, e) =>
				{
					// The handler only acts on the "search_function" parameter while this widget
					// is visible. It focuses each visible chart in turn, so the last visible chart
					// in chart_grid ends up with focus.
					if (e.Parameter.ToString() == "search_function")
					{
						if (this.IsVisible == false) return;
						foreach (ChartWidget iter_chart in this.chart_grid.Children)
						{
							if (iter_chart == null || iter_chart.IsVisible == false) continue;
							iter_chart.Focusable = true;
							iter_chart.Focus();
						}
					}
				};
			}
		}
		
		#endregion


		#region 当前波浪价方法
		/// <param name="currentsecurity">当前证券代码</param>
		public void init_upperlim_btn(Security currentsecurity, RealtimeReplyDataWithCache replay , string codename)
		{
			// Both feeds are stopped first, so updates for the previous security no longer reach
			// the tags. Both tags then share one new StockRecord.
			if (_trend_navi == null) return;
			_trend_navi.core_chart.LimitUpTag.StopDataFeed();
			_trend_navi.core_chart.LimitLowTag.StopDataFeed();
			StockRecord record = new StockRecord(currentsecurity, codename, false, false, "");
			_trend_navi.core_chart.LimitUpTag.cur_record = record;
			// For B-share or CDR securities, only the limit-up tag is collapsed. Setup of the
			// limit-low tag goes on as usual.
			if (currentsecurity.Market.IsOneOfStockB() || SecurityToBlock.instance.IsCdrSecurity(currentsecurity))
			{
				_trend_navi.core_chart.LimitUpTag.Visibility = System.Windows.Visibility.Collapsed;
			}
			_trend_navi.core_chart.LimitLowTag.cur_record = record;
			//BJ只能实时网络通讯得到数据，不能通过接受回调
			if (currentsecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk)==false)
				return;
			// replay.Data is read as a dictionary keyed by Security. The indexer needs
			// currentsecurity to be present, or it throws.
			Dictionary<Field, object> curSecuritytocode = ((Dictionary<Security, Dictionary<Field, object>>)replay.Data)[currentsecurity];
			_trend_navi.core_chart.LimitUpTag.change_status_self(curSecuritytocode);
			_trend_navi.core_chart.LimitUpTag.ParentModule = this.ParentModule;
			_trend_navi.core_chart.LimitUpTag.StartDataFeed();
			_trend_navi.core_chart.LimitLowTag.change_status_self(curSecuritytocode);
			_trend_navi.core_chart.LimitLowTag.ParentModule = this.ParentModule;
			_trend_navi.core_chart.LimitLowTag.StartDataFeed();
		}

		/// <summary>
		/// Sets a fresh record and hides the tag before awaiting. After the await, the tag's
		/// current record is compared by reference with the local one. If another call replaced it
		/// in the meantime, this older response is dropped.
		/// </summary>
		public async void do_important_request(Security currentsecurity, string codename )
		{
			if (this._trend_navi == null) return;
			var record = new StockRecord(currentsecurity, codename, false , false, "");
			_trend_navi.core_chart.BreakingNewsTag.cur_record = record;
			_trend_navi.core_chart.BreakingNewsTag.Visibility = System.Windows.Visibility.Collapsed;
			if (currentsecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) == false) return;
			// The request path is built from the security code plus ".xml" under the review
			// folder.
			var url = "Base/client/review/" + currentsecurity.Code.ToString() + ".xml";
			var rsp = await DataCenterExtension.RequestInfoServerFileV2(NewProtocol.DataCenter, url);
			if (this._trend_navi == null || _trend_navi.core_chart.BreakingNewsTag.cur_record != record) return;
			var importantData = new ImportantData { security = currentsecurity, CodeName = codename };
			init_important_btn(importantData.security, rsp,importantData.CodeName);

		}

		/// <summary>
		/// Puts yet another fresh record on the tag and hides it. A bad response, a parse failure,
		/// or no usable item leaves the tag hidden.
		/// </summary>
		public void init_important_btn(Security currentsecurity, DataResponseV2 rsp_v2, string codename)
		{
			if (this._trend_navi == null)  return;
			var record = new StockRecord(currentsecurity, codename, false, false, "");
			_trend_navi.core_chart.BreakingNewsTag.cur_record = record;
			_trend_navi.core_chart.BreakingNewsTag.Visibility = System.Windows.Visibility.Collapsed;
			if (rsp_v2.IsBad)
			{
				return;
			}
			var infoFile = new InfoServerFileReplyData(rsp_v2);
			string url = string.Empty;
			string title = string.Empty;
			try
			{
				var xml = infoFile.data;
				XmlDocument xmlDocument = new XmlDocument();
				// With XmlResolver set to null, LoadXml does not fetch any external resources that
				// the document refers to.
				xmlDocument.XmlResolver = null;
				xmlDocument.LoadXml(xml);
				var xmlPath = "/review/item";
				var nodesList = xmlDocument.SelectNodes(xmlPath);
				// Each /review/item overwrites title and url, so only the last item's first-child
				// and last-child text are kept.
				foreach (XmlNode item in nodesList)
				{
					title = item.FirstChild.InnerText;
					url = item.LastChild.InnerText;
				}
			}
			catch (Exception)
			{
				return;
			}
			// The tag is shown only when both strings are non-empty and is_show is true.
			// need_visible and url are stored on the record before the is_show check.
			if (url.Length > 0 && title.Length > 0)
			{
				record.need_visible = true;
				record.url = url;
				if (this._trend_navi.core_chart.BreakingNewsTag.is_show == false) return;
				// Looks for an entry for this security in limit_record_list. A match with
				// close_flag set keeps the tag hidden. A match otherwise gets background T3, and
				// no match gets T2.
				var searchList = this._trend_navi.core_chart.BreakingNewsTag.limit_record_list.Where(item => {
					return item.this_security == currentsecurity;
				}).ToList();
				if (searchList.Count > 0)
				{
					var item = searchList.First();
					if (item.close_flag) return;
					_trend_navi.core_chart.BreakingNewsTag.SetBackgroundKey(BrushKeys.T3);
					this._trend_navi.core_chart.BreakingNewsTag.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					_trend_navi.core_chart.BreakingNewsTag.SetBackgroundKey(BrushKeys.T2);
					this._trend_navi.core_chart.BreakingNewsTag.Visibility = System.Windows.Visibility.Visible;
				}
			}
		}

		#endregion

		public bool is_can_zoom_in()
		{
			// Returns false only when the interval width and the point width both equal the first
			// entries of Misc.point_intervals and Misc.point_widths. Any other pair allows zooming
			// in.
			candle_info ev = candle_instance.get_instance().get_candle_info(group_id);
			if (ev.interval_width == Misc.point_intervals[0] && ev.point_width == Misc.point_widths[0])
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public void zoom_in(Rect rect)
		{
			// Passes the same rectangle to each i_zoominable that find_visual_children returns
			// under this widget.
			foreach (i_zoominable item in Helpers.find_visual_children<i_zoominable>(this))
			{
				item.zoom_in(rect);
			}
		}

		public bool is_can_selected(Rect rect)
		{
			// Candle and trend charts test only the rectangle's left x against grid_mask. Every
			// other family accepts any rectangle.
			if (family == chart_family.candle)
			{
				return grid_mask.is_in_of_series(rect.TopLeft.X);
			}
			else if (family == chart_family.trend)
			{
				return grid_mask.is_in_of_series(rect.TopLeft.X);
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Scans the top bar's DockPanel for the first Label whose string content contains type1 or
		/// type2. Returns null if the top bar content is not a DockPanel or nothing matches.
		/// </summary>
		private Label get_title_label(ChartWidget iter_chart, string type1, string type2)
		{
			DockPanel dock_panel = iter_chart.core_chart.top_bar.Content as DockPanel;
			if (dock_panel != null)
			{
				foreach (var iter_item in dock_panel.Children)
				{
					if (iter_item is Label)
					{
						string value = (iter_item as Label).Content as string;
						if (value != null) if (value.IndexOf(type1) >= 0 || value.IndexOf(type2) >= 0) return iter_item as Label;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Clamps the rectangle while it is being drawn. A left edge inside the axis area is moved
		/// right, and the width shrinks to match. A right edge past the last visible candle is cut
		/// back. This differs from get_statistic_data, which shifts a box and keeps its width.
		/// </summary>
		public base_statistic_data get_start_statistic_data(ref Rect rect)
		{
			if (family == chart_family.candle)
			{
				candle_info candle_info = candle_instance.get_instance().get_candle_info(group_id);

				CandlePack candle_pack = this._candle_navi._series_pack as CandlePack;
				var data = candle_pack.group_main_series_cache_dic;
				// Right end of the plotted candles. Example: axis width 60, margin 5, and 100
				// visible candles each 2 + 6 wide give 60 + 5 + 100 * 8 = 865 px.
				double max_width = candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x + candle_info.m_visble_kline_count * (candle_info.interval_width + candle_info.point_width);

				double r_topleft_x = rect.TopLeft.X;
				double r_topright_x = rect.TopRight.X;
				if (r_topleft_x < candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x)  //行情区域
				{
					r_topleft_x = candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x;
					rect.X = r_topleft_x;  //保证左边界不能超过行情区域的右边界，重新确定左边距X的位置
					rect.Width = Math.Max(0, r_topright_x - r_topleft_x);
				}
				if (r_topright_x > max_width)
				{
					// When the left edge is already at or past the last candle, there is nothing
					// to measure. The rectangle becomes Rect.Empty so the caller can drop the
					// selection.
					if (max_width <= r_topleft_x)
					{
						rect = Rect.Empty;
						return (null);
					}
                    rect.Width = max_width - r_topleft_x; //实时更改选区框大小
					r_topright_x = max_width;
				}
				// These indices count from the first visible candle. Adding m_plot_start_index
				// turns them into positions in the cached series.
				int spot_position1 = get_candle_cur_mouse_x_to_index(candle_pack, r_topleft_x - 0.5);
				int spot_position2 = get_candle_cur_mouse_x_to_index(candle_pack, r_topright_x - 0.5);
				var ret = get_candle_statistic_data(data, spot_position1 + candle_info.m_plot_start_index, spot_position2 + candle_info.m_plot_start_index);
				ret.period = candle_pack.candle_period;
				return ret;

			}
			else if (family == chart_family.trend)
			{				
				// A missing cache returns null and leaves the rectangle as it was. Only the
				// no-data case below empties it.
				var trend_pack = this._trend_navi._series_pack as TrendAndMaPack;
				TrendReplyData data = trend_pack.group_trend_data_cache_dic;
				if (data == null) return (null);
				double r_topleft_x = rect.TopLeft.X;
				double r_topright_x = rect.TopRight.X;

				if (r_topleft_x < trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width)  //这句话可能外面调用的时候过期了
				{
					r_topleft_x = trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width;
					rect.X = r_topleft_x;  //保证不能超过右边界，重新确定右边距X的位置
					rect.Width = Math.Max(0, r_topright_x - r_topleft_x);
				}

				if (data.data.Count <= 0) //分时图暂无数据情况
				{
					rect = Rect.Empty;
					return (null);
				}


				// 分时红绿柱与K线不一致（分时每屏120，K线是100）导致PlotAreaW > maxW时需要防止宽度框最右赋值Rect.Empty的情况，因为超出图形的可显示范围
				double ratio = (r_topright_x - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width;
				// ratio is how far along the plot width the right edge sits, and PlotAreaRatio is
				// the share of axis slots that hold data. Example: 120 points on a 240-slot axis
				// give 0.5. A right edge at 0.7 of the width is pulled back to 0.5, and
				// mouse2Index becomes 119.
				double PlotAreaRatio = (double) data.data.Count / (double) trend_pack.parent_canvas.axis_x.get_count();
				// Rounding to four decimals only removes float noise, for example 71.99999 becomes
				// 72, before the int cast truncates. Example: a ratio of 0.3021 on 240 slots gives
				// 72.504, which becomes index 72.
				var mouse2Index = (int)Math.Round((r_topright_x - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width * trend_pack.parent_canvas.axis_x.get_count(), 4);
				if (ratio > PlotAreaRatio) // 这种情况下是极限末尾
				{
                    r_topright_x = PlotAreaRatio * trend_pack.parent_canvas.plot_area.Width + trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width;
					// When the left edge is at or past the end of the data, the rectangle is
					// emptied and no statistics are returned.
					if (r_topleft_x >= r_topright_x)
					{
						rect = Rect.Empty;
						return (null);
					}

                    rect.Width = r_topright_x - r_topleft_x;
					mouse2Index = data.data.Count - 1;
				}
				int mouse1Index = (int)Math.Round((r_topleft_x - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width * trend_pack.parent_canvas.axis_x.get_count(), 4);
				return get_trend_statistic_data(data, mouse1Index, mouse2Index);
			}
			else
			{
				return new base_statistic_data();
			}
		}

		/// <summary>
		/// Used for a box that already exists. When the right edge runs past the data, the box is
		/// moved left with its width kept. After that, a left edge inside the axis area is clamped,
		/// which can shrink the box. The candle result also carries right_opt from the pack.
		/// </summary>
		public base_statistic_data get_statistic_data(ref Rect rect)
		{
			if (family == chart_family.candle)
			{
				candle_info candle_info = candle_instance.get_instance().get_candle_info(group_id);

				CandlePack candle_pack = this._candle_navi._series_pack as CandlePack;
				var data = candle_pack.group_main_series_cache_dic;

					double max_width = candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x + candle_info.m_visble_kline_count * (candle_info.interval_width + candle_info.point_width);
				double r_topleft_x = rect.TopLeft.X;
				double r_topright_x = rect.TopRight.X;
				double r_width = r_topright_x - r_topleft_x;
				// The right edge is handled before the left, so a box wider than the plotted
				// candles ends up starting at the plot's left edge and shrinks to fit.
				if (r_topright_x > max_width)
				{
					r_topright_x = max_width;
					// 特别重要角落赋值,重构宽度框,放心修改本人,不改已经完美状态
					rect.X = r_topright_x - r_width;
					rect.Width = r_width;
					r_topleft_x = rect.X;
				}
				if (r_topleft_x < candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x)
				{
					r_topleft_x = candle_pack.parent_canvas.axis_y_area.Width + candle_pack.parent_canvas.default_margin_x;
					// 特别重要角落赋值,重构宽度框,放心修改本人,不改已经完美状态
					rect.X = r_topleft_x;
					rect.Width = Math.Max(0, r_topright_x - r_topleft_x);
				}
				

				int spot_position1 = get_candle_cur_mouse_x_to_index(candle_pack,r_topleft_x - 0.5);
				int spot_position2 = get_candle_cur_mouse_x_to_index(candle_pack, r_topright_x - 0.5);
				var ret = get_candle_statistic_data(data, spot_position1 + candle_info.m_plot_start_index, spot_position2 + candle_info.m_plot_start_index);
				ret.period = candle_pack.candle_period;
				ret.right_opt = candle_pack.right_opt;
				return ret;

			}
			else if (family == chart_family.trend)
			{
				var iter = this._trend_navi;
				var trend_pack = iter._series_pack as TrendAndMaPack;
				TrendReplyData data = trend_pack.group_trend_data_cache_dic;
				double r_topleft_x = rect.TopLeft.X;
				double r_topright_x = rect.TopRight.X;
				double r_width = r_topright_x - r_topleft_x;
				// Unlike the start variant, this checks for missing or empty trend data before
				// touching the rectangle's edges.
				if (data == null || data.data.Count <= 0) //分时图暂无数据情况
				{
					rect = Rect.Empty;
					return (null);
				}

	

				// 分时红绿柱与K线不一致（分时每屏120，K线是100）导致PlotAreaW > maxW时需要防止宽度框最右赋值Rect.Empty的情况，因为超出图形的可显示范围
				double ratio = (r_topright_x - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width;
				double PlotAreaRatio = (double) data.data.Count / (double) trend_pack.parent_canvas.axis_x.get_count();
				var mouse2Index = (int)Math.Round((r_topright_x - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width * trend_pack.parent_canvas.axis_x.get_count(), 4);
				// The box moves left by the overflow with its width kept, and the end index is
				// fixed to the last data point. The left clamp below then deals with a box wider
				// than the data.
				if (ratio > PlotAreaRatio) // 这种情况下是极限末尾
				{
					r_topright_x = PlotAreaRatio * trend_pack.parent_canvas.plot_area.Width + trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width;
					rect.X = r_topright_x - r_width;
					rect.Width = r_width;
					r_topleft_x = rect.X;
					mouse2Index = data.data.Count - 1;
				}
				if (r_topleft_x < trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width)
				{
					r_topleft_x = trend_pack.parent_canvas.axis_y_area.Width + trend_pack.parent_canvas.jihe_area.Width;
					rect.X = r_topleft_x;
					rect.Width = Math.Max(0, r_topright_x - r_topleft_x);
				}
				int mouse1Index = (int)Math.Round((r_topleft_x - trend_pack.parent_canvas.axis_y_area.Width - trend_pack.parent_canvas.jihe_area.Width) / trend_pack.parent_canvas.plot_area.Width * trend_pack.parent_canvas.axis_x.get_count(), 4);
				return get_trend_statistic_data(data, mouse1Index, mouse2Index);
			}
			else
			{
				return new base_statistic_data();
			}
		}

		/// <summary>
		/// Turns an x pixel into a candle slot counted from the visible start. Example: axis 60,
		/// margin 5, and slot width 8 put x 79.5 at ceil(14.5 / 8) - 1 = 1. Results at or below 0
		/// become 0, except that x left of the axis width gives the last slot. Results at or past
		/// the axis count give the last slot.
		/// </summary>
		public virtual int get_candle_cur_mouse_x_to_index(CandlePack pack, double mouse_x)
		{
			candle_info candle_info = candle_instance.get_instance().get_candle_info(this.group_id);
			int num_row = (int)Math.Ceiling((mouse_x - pack.parent_canvas.default_margin_x - pack.parent_canvas.axis_y_area.Width) / (candle_info.interval_width + candle_info.point_width)) - 1;
			//处理最开始边界
			if(num_row <= 0)
			{
				num_row = 0;

				if ( mouse_x < pack.parent_canvas.axis_y_area.Width)//在左侧Y轴外部时统计最开始
				{
					return (pack.parent_canvas.axis_x.get_count() - 1);
				}
			}
			//处理最后边界
			else if (num_row >= pack.parent_canvas.axis_x.get_count())
			{
				return (pack.parent_canvas.axis_x.get_count() - 1);
			}

			return num_row;
		}

		/// <summary>
		/// Returns just type, code and name when the cache is empty. Otherwise the start index is
		/// clamped to 0 and the end index to the last item before prices are scanned.
		/// </summary>
		private base_statistic_data get_stock_trend_statistic_data(TrendReplyData cache_data, int Startindex,int endindex)
		{
			stock_trend_statisticdata ret = new stock_trend_statisticdata();
			ret.type = statistic_type.trend;
			ret.code = this.Security;
			ret.name = this.security_name;
			// high starts at 0, so it never goes below 0. low starts as NaN and takes the first
			// non-NaN latest price. NaN prices are skipped for high and low, but can still become
			// the start or end price.
			double high = 0;
			double low = double.NaN;
			if(Startindex < 0)
			{
				Startindex = 0;
			}
			if (cache_data.data.Count <= 0)
			{
				return ret;
			}
			if(cache_data.data.Count > 0 && endindex >= cache_data.data.Count)
			{
				endindex = cache_data.data.Count-1;
			}
			for (int i = Startindex; i <= endindex;i++)
			{
				if(i < cache_data.data.Count)
				{
					var iter = cache_data.data[i];
					FieldValue cur;
					iter.field_values.TryGetValue(QuoteFields.latest, out cur);
					double item = cur.ValueAsDouble();
					if (double.IsNaN(item) == false)
					{
						high = Math.Max(item, high);
						low = double.IsNaN(low) ? item : Math.Min(item, low);
					}
					if (i == Startindex)
					{
						ret.start_timer = iter.date_time;
						ret.start_price = item;
					}

					if (i == endindex)
					{
						ret.end_timer = iter.date_time;
						ret.end_price = item;
					}
				}
				
			}
			// Volume and amount are read as running totals. The range figures are the totals at
			// the end minus those just before the start. Example: 5000 at the end and 3000 before
			// the start give a range volume of 2000.
			TrendReplyDataItem reply_item = cache_data.data[endindex];
			FieldValue volume;
			reply_item.field_values.TryGetValue(QuoteFields.transaction_volume, out volume);
			double total_volume = volume.ValueAsDouble();
			FieldValue turnover;
			reply_item.field_values.TryGetValue(QuoteFields.transaction_amount,out turnover);
			double total_turnover = turnover.ValueAsDouble();
			if (Startindex == 0)
			{
				ret.volume = total_volume;
				ret.money = total_turnover;
				ret.average = total_volume > 0 ? (total_turnover / total_volume) : double.NaN;
			}
			else
			{
				TrendReplyDataItem reply_item1 = cache_data.data[Startindex-1];
				FieldValue pre_volume;
				reply_item1.field_values.TryGetValue(QuoteFields.transaction_volume, out pre_volume);
				double pre_totalvolume = pre_volume.ValueAsDouble();
				FieldValue pro_turnover;
				reply_item1.field_values.TryGetValue(QuoteFields.transaction_amount, out pro_turnover);
				double pre_turnover = pro_turnover.ValueAsDouble();
				ret.volume = total_volume - pre_totalvolume;
				ret.money = total_turnover - pre_turnover;
				ret.average = ret.volume > 0 ? (ret.money / ret.volume) : double.NaN;
			}

			//期货和现货不计算均价
			if (this.Security.Market.IsFutureOrSpot())
			{
				ret.average = double.NaN;
			}
			ret.count = endindex - Startindex + 1;
			ret.period = Periods.trend;
			ret.rise_amount = ret.end_price - ret.start_price;
			// Example: start 10, end 10.5, high 10.8 and low 9.9 give a rise of 0.5, which is 5
			// percent, and an amplitude of 9 percent. A start price of 0 or less makes both
			// percentages NaN.
			ret.rise_percentage = ret.start_price > 0 ? (ret.rise_amount / ret.start_price * 100) : double.NaN;
			ret.hight = high;
			ret.low = low;
			ret.amplitude = ret.start_price > 0 ? ((ret.hight - ret.low) / ret.start_price * 100) : double.NaN;//振幅，最高价和最低价差与起始价之比
			return ret;
		}
		
	}   
}
