/*
 * Builds a bottom news tab and a brief-board status container for a quotation sub page, and reacts
 * to a security picked through the keyboard elf command. The handler stores the pick and passes
 * the security to the StockWarn singleton. It then settles the bottom tab selection, may switch
 * the chart set to its TREND page, and finally sets ShowBottomContainer. The news tab feeds back
 * into the page through set_tag_height on a mouse press and through tab_index when it is hidden.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Product.Voyager
{
    public class GoldFutureSubPage : QuotationSubPage, ISubPageHandlers
    {
        WidgetContainer bid_ask_container;

        /// <summary>
        /// 键盘精灵的参数
        /// </summary>
        KeyboardElfResultCastArgs pre_args;

        Widget brief_board;

        /// <summary>
        /// 创建底部资讯标签容器
        /// </summary>
        /// <returns></returns>
        WidgetContainer MakeBottomContainer()
        {
            // This container is built with false, unlike the title-bar container in
            // create_status_board. It holds a single tab whose content is the news box widget.
            var appendix_tab = new WidgetContainer(false);
            Widget info_box = ModuleHost.GetViewableModule(InternalKeys.SHGoldNewsBox).CreateWidget();
            info_box.CastGroup = WidgetGroups.InLayout;

            TabItemAnimation toolbox_tab = new TabItemAnimation("Product.Info", null, appendix_tab)
            {
                Content = info_box,
                Name = "资讯"
            };
            appendix_tab.Items.Add(toolbox_tab);

            // PreviewMouseDown tunnels, so set_tag_height receives the container before the tab
            // itself handles the press.
            toolbox_tab.PreviewMouseDown += (sender, e) =>
            {
                set_tag_height(appendix_tab);
            };

            // Showing the tab makes the news box visible again; hiding it resets tab_index to 0.
            toolbox_tab.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    this.tab_index = 0;
                }
            };

            return appendix_tab;
        }


        /// <summary>
        /// 仅创建widget
        /// </summary>
        /// <returns></returns>
        WidgetContainer create_status_board()
        {
            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            WidgetContainer container = new WidgetContainer(is_title_bar: true);
            container.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return container;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // A security marked IsBad returns before pre_args, the security or the bottom tabs
            // change.
            Security security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (security.IsBad)
            {
                return;
            }
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            this.security = security;


            StockWarn.GetInstance.security = security;
            
            // With no tab selected, the first visible tab is chosen, or index 0 when none is
            // visible.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (var item in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    item.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)//都不可见
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }
            // This clears the selection made just above when no tab content shows and the
            // container is 26 high.
            if (!BottomContainer.IsTagContentVisible()
                && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
            if (pre_args.from_type == where_from_type.typed_all ||
                pre_args.from_type == where_from_type.email_js ||
                pre_args.from_type == where_from_type.shortcut ||
                pre_args.from_type == where_from_type.web)
            {
                // The chart set changes page only for the four listed sources and only while this
                // page is not visible.
                if (!IsVisible) { (ChartGridModule as IQuotationChartSet).change_page("TREND"); }
            }

            // This is set on every accepted pick, even when the selection was cleared above.
            ShowBottomContainer = true;
        }
    }

}
