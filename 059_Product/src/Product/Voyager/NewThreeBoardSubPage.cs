/*
 * Builds a simpler quotation sub-page: its bottom container holds only a news tab, and its status
 * board holds the brief board. handled_keyboard_event stores each valid search result, passes the
 * security to the warning singleton and settles the bottom tab selection. When the page is not
 * visible and the result comes from search, self, self-history or repeat, it switches the chart to
 * "TREND".
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Product.Voyager {
	public class NewThreeBoardSubPage : QuotationSubPage, ISubPageHandlers {
		WidgetContainer bid_ask_container;

		#region 创建工具栏
		/// <summary>
		/// Clicking the news tab calls set_tag_height; hiding the tab resets tab_index to 0, and
		/// showing it makes the news widget visible again.
		/// </summary>
		WidgetContainer MakeBottomContainer() {
			var appendix_tab = new WidgetContainer(false);            //底部信息小窗口Tab


			var info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
			info_box.CastGroup = WidgetGroups.InLayout;
			var tab_info = new TabItemAnimation("Product.Info", null, appendix_tab) { Content = info_box, Name = "资讯" };
			appendix_tab.Items.Add(tab_info);

			tab_info.PreviewMouseDown += (sender, e) => {
				set_tag_height(appendix_tab);
			};

			tab_info.IsVisibleChanged += (sender, e) => {
				if ((bool) e.NewValue) {
					info_box.Visibility = System.Windows.Visibility.Visible;
				} else {
					tab_index = 0;
				}
			};

			return appendix_tab;
		}
		#endregion

		#region 创建状态列表
		WidgetContainer create_status_board() {
			brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
			brief_board.CastGroup = WidgetGroups.InLayout;
			var board_show = new WidgetContainer(true);
			board_show.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", System.Windows.Visibility.Visible);

			return board_show;
		}
		#endregion

		#region 快捷键搜索响应函数
		KeyboardElfResultCastArgs pre_args;
		/// <summary>
		/// Results whose security IsBad are dropped before any state changes; unlike the index
		/// page, no block or chips widget is updated.
		/// </summary>
		public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e) {
			var new_sec = (e.Parameter as KeyboardElfResultCastArgs).new_security;
			if (new_sec.IsBad)
				return;
			pre_args = e.Parameter as KeyboardElfResultCastArgs;
			security = new_sec;

			StockWarn.GetInstance.security = new_sec;

			// Selects the first visible bottom tab when none is selected, or index 0 if no tab is
			// visible.
			if (BottomContainer.SelectedIndex < 0) {
				foreach (var nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible)) {
					nextitem.IsSelected = true;
					break;
				}

				if (BottomContainer.SelectedIndex < 0)
					BottomContainer.SelectedIndex = 0;
			}
			// Can clear the selection just made when the content is hidden and the container's
			// height is exactly 26.
			if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
				BottomContainer.SelectedIndex = -1;         //每次搜索新的产品时清除选中的子标签

			if (pre_args.from_type == where_from_type.SEARCH || pre_args.from_type == where_from_type.Self || pre_args.from_type == where_from_type.SelfHistory || pre_args.from_type == where_from_type.REPEAT) {                                 //如果是 来自 搜索 ，添加，F10，重复 行情子菜单不显示，则分时显示时间K线
				if (!IsVisible) {
					(ChartGridModule as IQuotationChartSet).change_page("TREND");
				}
			}
		}
		#endregion

		#region 事件
		Widget brief_board;
		TabItem info_tag;
		#endregion
	}
}
