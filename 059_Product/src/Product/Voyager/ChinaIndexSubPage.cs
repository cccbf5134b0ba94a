/*
 * Assembles the quotation sub-page for an index: a bottom tab container with a news tab and a
 * market-analysis tab, a single-widget status board holding the brief board, and handlers for
 * search results and button clicks. When a search result is cast, handled_keyboard_event stores
 * the args and security, points the sub-security grid at a block chosen by market and code, and
 * passes the security to the warning singleton and the chips widget. It then settles the bottom
 * tab selection and may switch the chart to "TREND", depending on the result's from_type.
 * on_index_stocks_click reads brief_board, so create_status_board must run before it.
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
	public class ChinaIndexSubPage : QuotationSubPage, ISubPageHandlers {
		Widget sub_security_grid_widget;
		TabItemAnimation ChipsItem;
		WidgetContainer sub_security_grid_container;
		WidgetContainer right_container;
		TabItemAnimation MarketAnalysisTag;
		WidgetContainer Right;
		Widget ChipsDistribution_Widget;

		#region 创建工具栏
		/// <summary>
		/// The news tab is added first and the analysis tab second, so index 1 below starts the
		/// container on the analysis tab; clicking either tab calls set_tag_height before the
		/// selection changes.
		/// </summary>
		WidgetContainer MakeBottomContainer() {
			var appendix_tab = new WidgetContainer(true);            //底部信息小窗口Tab

			var info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
			info_box.CastGroup = WidgetGroups.InLayout;
			var tab_info = new TabItemAnimation("Product.Info", null, appendix_tab) { Content = info_box, Name = "资讯" };
			appendix_tab.Items.Add(tab_info);

			var tapeWidget = ModuleHost.GetViewableModule(InternalKeys.TapeAnalysis).CreateWidget();
			tapeWidget.CastGroup = WidgetGroups.InLayout;
			MarketAnalysisTag = new TabItemAnimation("Product.MarketAnalysis", tapeWidget, appendix_tab);
			appendix_tab.Items.Add(MarketAnalysisTag);

			// A cast sub-page path whose primary_key is "盘面分析" selects the analysis tab, so a link
			// can open that tab directly.
			ConsoleCommands.quotation_active_sub_page_tabitem.command_binding.Executed += (sender, e) => {
				if ((e.Parameter as sub_page_path_args).primary_key == "盘面分析") {            //根据链接地址,点击分析子标签
					MarketAnalysisTag.IsSelected = true;
				};
			};

			tab_info.PreviewMouseDown += (sender, e) => {
				set_tag_height(appendix_tab);
			};

			MarketAnalysisTag.PreviewMouseDown += (sender, e) => {
				set_tag_height(appendix_tab);
			};

			appendix_tab.SelectedIndex = 1;
			appendix_tab.SelectionChanged += (sender, e) => {
				var tabitem = appendix_tab.SelectedItem as TabItem;
				// Only logs changes made with the mouse over a tab whose header is a Border and
				// raised by this TabControl itself, so code-driven switches and selection events
				// bubbling from nested selectors are not reported.
				if (tabitem?.Header != null && tabitem.IsMouseOver && tabitem.Header is Border && e.Source is TabControl) {
					var header_string = (tabitem.Header as Border).find_visual_children<TextBlock>().FirstOrDefault();
					if (header_string != null) {
						// The text of the header's first TextBlock is the label sent to both
						// action trackers.
						Bratenor.Current.SendAction("", "", "资讯标签.content", Bratenor.input_mode_type.sys_act, header_string.Text);
						WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.click, header_string.Text);
					}
				}
			};

			// Showing the news tab re-shows its widget; hiding it resets tab_index to 0.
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
		/// <summary>
		/// Keeps the created widget in brief_board, the source of the security that
		/// on_index_stocks_click reads.
		/// </summary>
		WidgetContainer create_status_board() {
			brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
			brief_board.CastGroup = WidgetGroups.InLayout;
			var board_show = new WidgetContainer(true);
			board_show.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", System.Windows.Visibility.Visible);
			// Leaves only a bottom border line under the board's tab strip.
			board_show.InnerTab.BorderThickness = new Thickness(0, 0, 0, 1);

			return board_show;
		}
		#endregion

		#region 快捷键搜索响应函数
		KeyboardElfResultCastArgs pre_args;
		/// <summary>
		/// Ignores results whose security IsBad, so pre_args and security keep the last good
		/// values.
		/// </summary>
		public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e) {
			var new_sec = (e.Parameter as KeyboardElfResultCastArgs).new_security;
			if (new_sec.IsBad)
				return;
			pre_args = e.Parameter as KeyboardElfResultCastArgs;
			security = new_sec;

			// Shanghai index maps to sh_a; in Shenzhen, code "399006" maps to cyb and any other
			// code to sz_a; securities in other markets leave the grid's block unchanged.
			if (security.market.IsOneOf(Markets.ShanghaiIndex)) {
				(sub_security_grid_widget as IBlockSettable).block = Blocks.sh_a;
			}
			if (security.market.IsOneOf(Markets.ShenzhenIndex)) {
				if (security.code == "399006") {
					(sub_security_grid_widget as IBlockSettable).block = Blocks.cyb;
				} else {
					(sub_security_grid_widget as IBlockSettable).block = Blocks.sz_a;
				}

			}

			StockWarn.GetInstance.security = new_sec;
			(ChipsDistribution_Widget as ISecuritySettable).security = new_sec;

			// With no bottom tab selected, the first visible tab is chosen, falling back to index
			// 0 when none is visible.
			if (BottomContainer.SelectedIndex < 0) {
				foreach (var nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible)) {
					nextitem.IsSelected = true;
					break;
				}
				if (BottomContainer.SelectedIndex < 0)
					BottomContainer.SelectedIndex = 0;
			}
			// This runs after the fallback above, so it can undo that selection when the
			// container's content is hidden and its height is exactly 26.
			if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
				BottomContainer.SelectedIndex = -1;         //每次搜索新的产品时清除选中的子标签

			// OTHER_SEARCH switches the chart unconditionally, while the sources below do so only
			// when this page is not visible.
			if (pre_args.from_type == where_from_type.OTHER_SEARCH) {                               //如果是 切换指数成分股 则分时显示时间K线
				(ChartGridModule as IQuotationChartSet).change_page("TREND");
			}

			if (pre_args.from_type == where_from_type.SEARCH || pre_args.from_type == where_from_type.Self || pre_args.from_type == where_from_type.SelfHistory || pre_args.from_type == where_from_type.REPEAT) {                                 //如果是 来自 搜索 ，添加，F10，重复 行情子菜单不显示，则分时显示时间K线
				if (!IsVisible) {
					(ChartGridModule as IQuotationChartSet).change_page("TREND");
				}
			}

			// For BLOCK_STOCK, ShowBottomContainer keeps its current value.
			if (pre_args.from_type != where_from_type.BLOCK_STOCK) {                                //右边不改变行情页面的tab切换
				ShowBottomContainer = true;
			}
		}
		#endregion

		#region 事件
		/// <summary>
		/// When the flag turns false, the right container moves to its first tab so the selection
		/// does not stay on the hidden chips tab.
		/// </summary>
		private void on_a_share_changed(object sender, DependencyPropertyChangedEventArgs e) {                       //是否为A股 切换右侧筹码标签的显示
			if (!(bool)e.NewValue) {
				ChipsItem.Visibility = System.Windows.Visibility.Collapsed;          //A股右侧切换第一个内容
				right_container.SelectedIndex = 0;
			} else {
				ChipsItem.Visibility = System.Windows.Visibility.Visible;
			}
		}

		Widget brief_board;
		private void on_index_stocks_click(object sender, RoutedEventArgs e) {                                         //指数成分股按钮
			// The block is searched by StockID, matched to the brief board's code ignoring case,
			// in four lists in order: index, Idea, region, Industry. A later list is consulted
			// only while the current block's name is null or empty.
			var cashe_item = new KeyboardElfResultCastArgs {        //切换到 A股成分股
				new_security = new Security((brief_board as ISecuritySettable).security.market, (brief_board as ISecuritySettable).security.code),
				block = Blocks.index_stocks_list.FirstOrDefault(nextitem => nextitem.StockID.Equals((brief_board as ISecuritySettable).security.code.ToString(), StringComparison.OrdinalIgnoreCase))
			};
			cashe_item.block = string.IsNullOrEmpty(cashe_item.block.name) ? Blocks.Idea_stocks_list.FirstOrDefault(nextitem => nextitem.StockID.Equals((brief_board as ISecuritySettable).security.code.ToString(), StringComparison.OrdinalIgnoreCase)) : cashe_item.block;
			cashe_item.block = string.IsNullOrEmpty(cashe_item.block.name) ? Blocks.region_stocks_list.FirstOrDefault(nextitem => nextitem.StockID.Equals((brief_board as ISecuritySettable).security.code.ToString(), StringComparison.OrdinalIgnoreCase)) : cashe_item.block;
			cashe_item.block = string.IsNullOrEmpty(cashe_item.block.name) ? Blocks.Industry_stocks_list.FirstOrDefault(nextitem => nextitem.StockID.Equals((brief_board as ISecuritySettable).security.code.ToString(), StringComparison.OrdinalIgnoreCase)) : cashe_item.block;
			// Navigates to the Chinese market page with the new args, then executes the search
			// command with the same args against the main window, so keyboard handlers such as
			// handled_keyboard_event receive them.
			BratenorData.add_cur_to_module_op("goto_page");
			ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, cashe_item);
			ConsoleCommands.keyboard_elf_result_cast.command.Execute(cashe_item, Application.Current.MainWindow);
		}
		#endregion
	}
}
