/*
 * Lays out an index-futures quotation page: a root split with charts above a news container on the
 * left and, on the right, a tape grid holding a toolbar, the brief quote board and a
 * trading-detail widget. The constructor fills indicator lists, builds the chart container,
 * registers it in the shared draw-line tool instance under page_name, then builds the bottom and
 * right-hand areas and sets the root as the page content. handled_keyboard_event switches the page
 * to a newly chosen security, fixing the bottom tab selection and, for certain keyboard sources,
 * the chart page. pre_args starts as default arguments and is replaced by each accepted keyboard
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Input;
using System.Windows.Automation;
using Weldalio.Sdk.Controls;

namespace Product.Voyager
{
    public class IndexFutureSubPage : QuotationSubPage, ISubPageHandlers
    {
        Widget brief_board;

        WidgetContainer bid_ask_container = new WidgetContainer(true);
        /// <summary>
        /// Default arguments keep pre_args non-null before the first keyboard event arrives.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        public IndexFutureSubPage(string Key):base()
        {
            page_name = Key; 
            // 主层（左右）
            var recmain = MakeRootLayouter();
            // The left column takes all width not used by the right column, which sizes to its
            // content.
            recmain.DivideToChilds(
                Dock.Left,
                new GridLength(100, GridUnitType.Star), GridLength.Auto);
            // 左侧（上下）
            var recleft = recmain.Child_0;
            // The chart row takes the remaining height; the bottom row sizes to its content, the
            // 180-high news container set below.
            recleft.DivideToChilds(
                Dock.Top,
                new GridLength(100, GridUnitType.Star), GridLength.Auto);
            // 右侧
            right_layouter = recmain.Child_1;


            var rectop = recleft.Child_0;
            var recbottom = recleft.Child_1;
            //第一行   
            trendindicator =  new List<string> { indictorskeys.TrendAndMaPack, indictorskeys.PositionPack, indictorskeys.VolumePack, indictorskeys.MacdPack, indictorskeys.KdjPack, indictorskeys.RsiPack};//分时指标
            candleindicator = new List<string> { indictorskeys.CandlePack, indictorskeys.CandlePositionPack, indictorskeys.candle_volume_pack, indictorskeys.CandleMaPack, indictorskeys.CandleMacdPack, indictorskeys.CandleKdjPack, indictorskeys.CandleBollPack, indictorskeys.CandleBbiPack, indictorskeys.Candle9ZhuanPack, indictorskeys.CandleDkxPack, indictorskeys.CandleRsiPack, indictorskeys.CandleBiasPack, indictorskeys.CandleExpmaPack, indictorskeys.CandleWrPack, indictorskeys.CandleAsiPack, indictorskeys.CandleVrPack, indictorskeys.CandleCciPack, indictorskeys.CandleEnePack, indictorskeys.CandleDmiPack };//K线指标
             //K线走势
            ChartGridModule = MakeChartContainer();
            // Registers the chart container under page_name in the shared draw-line tool
            // dictionary, tying line drawing for this page to it.
            Weldalio.Sdk.DrawLineTools_instance.instance.dic_pagename_to_chartgroup_widget.Add(page_name, ChartGridModule);

            rectop.SetContent(ChartGridModule);
            //第二行
            BottomContainer = MakeBottomContainer();
            BottomContainer.Height = 180;
            recbottom.SetContent(BottomContainer);
            ShowBottomContainer = true;
            //右边第三行
            //行情盘口
            right_grid.AddColumn(new GridLength(100, GridUnitType.Star));
            right_grid.AddColumn(GridLength.Auto);
            right_grid.AddColumn(GridLength.Auto);

            // Rows 0 to 2 size to their content and row 3 takes the rest; the status board goes in
            // row 2 and the trading detail in row 3.
            tape_grid.AddRows(
                   new GridLength(GridLength.Auto.Value, GridUnitType.Auto),
                   new GridLength(GridLength.Auto.Value, GridUnitType.Auto),
                   new GridLength(GridLength.Auto.Value, GridUnitType.Auto),
                   new GridLength(100, GridUnitType.Star));
            Grid.SetColumn(tape_grid, 0);
            right_grid.Children.Add(tape_grid);

            right_layouter.SetContent(right_grid);
            // Keeps the tape area at least 264 wide however narrow the right column becomes.
            tape_grid.MinWidth = 264;


            create_tape_toolbar(Key);//创建工具条

            WidgetContainer statusboard = create_status_board();
            // A one-unit bottom margin separates the status board from the trading-detail tab in
            // the next row.
            statusboard.Margin = new Thickness(0, 0, 0, 1);
            Grid.SetRow(statusboard, 2);
            tape_grid.Children.Add(statusboard);

            WidgetContainer brief_tab = new WidgetContainer(true);
            var brief = ModuleHost.GetViewableModule(InternalKeys.IndexFutrueTradingHistory).CreateWidget();
            brief.CastGroup = WidgetGroups.InLayout;
            brief_tab.SetSingleWidget(brief, "Common.Brief",
                "明细", Visibility.Visible);
            Grid.SetRow(brief_tab, 3);
            tape_grid.Children.Add(brief_tab);
            this.Content = recmain;

            // The btn_lgt button is collapsed on this page.
            this.btn_lgt.Visibility = Visibility.Collapsed;            
        }
        //最下面的资讯
        WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer(false);
            var info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
            info_box.CastGroup = WidgetGroups.InLayout;

            var info = new TabItemAnimation("Product.Info", null, appendix_tab)
            {
                Content = info_box,
                Name = "资讯",
            };

            appendix_tab.Items.Add(info);
            // ThiThickness_select is set to zero for this tab only.
            info.ThiThickness_select = new Thickness(0);
            info.PreviewMouseDown += (sender, e) =>
            {
                // Pressing the news tab recalculates the container's tag height via
                // set_tag_height.
                set_tag_height(appendix_tab);
            };
            info.IsVisibleChanged += (sender, e) =>
            {
                //只是在InfoBox存在的时候，才刷新内容
                if ((bool) e.NewValue)
                {
                    info_box.Visibility = Visibility.Visible; //解决F8切换时，InfoBox不能及时收到显示事件的问题。
                }
                else
                {
                    // When the news tab becomes hidden, tab_index goes back to 0.
                    tab_index = 0;
                }
            };
            return appendix_tab;
        }
        //状态栏
        WidgetContainer create_status_board()
        {
            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            var statusboard = new WidgetContainer(true);
            statusboard.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return statusboard;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security sec = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            // A bad security ends handling before pre_args, security or the StockWarn instance
            // change.
            if (sec.IsBad) return;
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = sec;
            StockWarn.GetInstance.security = sec;
            // If no tab is selected, the first visible one is chosen, with index 0 as the fallback
            // when none is visible.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (this.BottomContainer.SelectedIndex < 0)
                {
                    this.BottomContainer.SelectedIndex = 0;
                }
            }
            // At height 26 with tag content hidden, the selection is cleared even if it was just
            // set above.
            if (!BottomContainer.IsTagContentVisible() && this.BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
            //全面屏主站快速按键特殊处理，如果在分时下直接是新股发生了切换，还是选中分时图
            if (pre_args.from_type == where_from_type.WFT_KEYBOARD_ELF_MAIN_QUICK_KEY
                || pre_args.from_type == where_from_type.WFT_KEYBOARD_ELF_MAIN_JUMP_BUTTON
                || pre_args.from_type == where_from_type.WFT_KEYBOARD_ELF_MODULE_QUICK_KEY
                || pre_args.from_type == where_from_type.WFT_KEYBOARD_ELF_MAIN_KEEP_MODULE)
            {
                // The TREND chart page is forced only when the page is hidden and the search came
                // from one of the four listed sources.
                if (this.IsVisible == false)
                {
                    (this.ChartGridModule as IQuotationChartSet).change_page("TREND");
                }
            }
            ShowBottomContainer = true;
        }

         
    }
}
