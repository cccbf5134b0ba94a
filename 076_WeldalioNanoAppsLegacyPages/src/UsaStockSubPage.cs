/*
 * Builds the US stock quotation page with the same left/right split as the UK page: charts over a
 * collapsible news strip, and a 352-wide right column. The header cell holds only the page header.
 * The tag row, the US board and the brief board are stacked together in the status board. Chart
 * and menu type properties return fixed flags. handled_keyboard_event switches to a valid
 * keyboard-elf security and keeps a bottom tab selected. Each time the page becomes visible, an
 * operations switch is checked, and when it is on an operations web page is opened.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Operations.Defines;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core.Common;

namespace Weldalio.NanoApps.LegacyPages
{
    public class UsaStockSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// Last accepted cast args; starts as an empty instance.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        /// <summary>
        /// Assigned in MakeStatusBoard.
        /// </summary>
        private Widget brief_board;

        public UsaStockSubPage(string Key)
        {
            page_name = Key;
            var rootLayouter = MakeRootLayouter();
            // The first cell takes the remaining width and the second starts content-sized before
            // its width is fixed to 352 below.
            rootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var topLayouter = rootLayouter.ChildCell_0;
            right_layouter = rootLayouter.ChildCell_1;
            // Chart area takes the remaining height above a content-sized bottom strip.
            topLayouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var middle_layouter = topLayouter.ChildCell_0;
            bottom_layouter = topLayouter.ChildCell_1;
            // page_name must be set first because MakeChargroup reads indicator config by it.
            middle_layouter.SetContent(MakeChargroup());

            // Assigned before btn_lgt is attached to it.
            BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            BottomContainer.AddRightControl(btn_lgt);

            // Header row sizes to content; the rest is split again into status board (auto) and
            // trade details (star).
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var Header_Cell = right_layouter.ChildCell_0;
            var Right_below_cell = right_layouter.ChildCell_1;
            Right_below_cell.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            // 头部
            Header_Cell.SetContent(MakeHeader(Key));

            // 美股右部
            // 状态信息面板
            Right_below_cell.ChildCell_0.SetContent(MakeStatusBoard());
            // 成交明细
            Right_below_cell.ChildCell_1.SetContent(MakeRightBottomWidget());

            // Fixed width replaces the Auto sizing of the right column.
            right_layouter.Width = 352;
            // Subscribed once for the page's lifetime; it triggers the operations check on every
            // show.
            this.IsVisibleChanged += HandleVisibleChanged;

            this.Child = rootLayouter;
        }
        #region 图标指标、视图类型相关
        /// <summary>
        /// 分时、叠加专用
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get
            {
                // Reads always return DrawLine plus Title, whatever the setter passed to the base.
                return TrendComponentTypes.DrawLine
                    | TrendComponentTypes.Title;
            }

            set
            {
                base.TrendComponentTypes = value;
            }
        }

        /// <summary>
        /// K线范围内专用
        /// </summary>
        public override CandleComponentTypes CandleComponentTypes
        {
            get
            {
                // Reads always return DrawLine plus Title for the candle chart, independent of the
                // base value.
                return CandleComponentTypes.DrawLine
                        | CandleComponentTypes.Title;
            }

            set
            {
                base.CandleComponentTypes = value;
            }
        }


        /// <summary>
        /// 分时或叠加右键菜单
        /// </summary>
        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get
            {
                // XOR removes MEb, MSignature, M1 and M2 from Full, provided each is set in Full;
                // a flag absent from Full would be switched on instead.
                return TrendMenuItemsTypes.Full
                    ^ TrendMenuItemsTypes.MEb
                    ^ TrendMenuItemsTypes.MSignature
                    ^ TrendMenuItemsTypes.M1
                    ^ TrendMenuItemsTypes.M2;

            }
            set
            {
                base.TrendMenuItemsTypes = value;
            }
        }

        /// <summary>
        /// K线右键菜单
        /// </summary>
        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get
            {
                // Full with the Weizheng, Yijiu and Huoli items cleared by XOR, given each is in
                // Full.
                return CandleMenuItemsTypes.Full
                    ^ CandleMenuItemsTypes.Weizheng
                    ^ CandleMenuItemsTypes.Yijiu
                    ^ CandleMenuItemsTypes.Huoli;
            }
            set
            {
                base.CandleMenuItemsTypes = value;
            }
        }
        #endregion

        #region 窗口控件部分
        /// <summary>
        /// 初始化图表widget
        /// </summary>
        /// <returns></returns>
        private Widget MakeChargroup()
        {
            // Both indicator lists are keyed by page_name and must exist before MakeChartContainer
            // uses them.
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            return MakeChartContainer();
        }

        /// <summary>
        /// 底部多tab页
        /// 资讯
        /// </summary>
        /// <returns></returns>
        private WidgetContainer MakeBottomContainer()
        {
            // The -1 top margin overlaps the strip's top edge with the chart area by one pixel.
            var appendix_tab = new WidgetContainer()
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0),
            };
            // Adds the inherited collapse behaviour to this strip.
            AddCollapseBottomBehavor(appendix_tab);

            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            var info_box_tab = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            info_box_tab.Content = info_box;
            info_box_tab.Name = "资讯";
            appendix_tab.Items.Add(info_box_tab);
            // Height is adjusted via set_tag_height before the tab handles the click.
            info_box_tab.PreviewMouseDown += (sender, e) =>
            {
                set_tag_height(appendix_tab);
            };
            // Showing the tab makes the news box visible; hiding it resets tab_index to 0.
            info_box_tab.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                    info_box.Visibility = Visibility.Visible;
                else
                    tab_index = 0;
            };
            return appendix_tab;
        }

        /// <summary>
        /// 美股状态信息面板
        /// </summary>
        /// <returns></returns>
        private WidgetContainer MakeStatusBoard()
        {
            // DockPanel stacks the three parts top to bottom in the order they are added.
            var rootContainer = new DockPanel();
            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;
            var usa_board = ModuleHost.CreateWidget(WidgetKeys.UsaBoard);
            usa_board.CastGroup = WidgetGroups.InLayout;
            // Bottom border of 1 separates the US board from the brief board under it.
            usa_board.BorderThickness = new Thickness(0, 0, 0, 1);
            var result = new WidgetContainer();
            // Added first, so the tag row sits at the top of the panel, above the US board.
            rootContainer.AddChild(Makeothertags(page_name), Dock.Top);
            rootContainer.AddChild(usa_board, Dock.Top);
            rootContainer.AddChild(brief_board, Dock.Top);
            // Unlike the UK page, which uses SetSingleWidget, the whole panel is added with
            // AddWidget_Animation under the quotation board title.
            result.AddWidget_Animation(rootContainer, "Common.Func.QuotationBoard", "行情盘口");
            return result;
        }

        /// <summary>
        /// 右部成交明细
        /// </summary>
        /// <returns></returns>
        private WidgetContainer MakeRightBottomWidget()
        {
            // Trade details widget, titled with the "Common.Brief" key.
            var result = new WidgetContainer();
            var TradingHistory = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            TradingHistory.CastGroup = WidgetGroups.InLayout;
            result.SetSingleWidget(TradingHistory, "Common.Brief", "明细");
            return result;
        }

        #endregion

        #region 快捷指令
        public void handled_keyboard_event(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var new_security = (e.Parameter as KeyboardElfResultCastArgs).new_security;

            // Null or bad securities return before pre_args, security or the page change.
            if (Security.IsNullOrBad(new_security))
                return;
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            // Stored before ChangePage so the switch uses the new security.
            security = new_security;
            ChangePage(pre_args);
            Weldalio.Sdk.StockWarn.WarnController.Instance.Security = new_security;

            // If nothing is selected, selects the first visible tab, else falls back to index 0.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (TabItem item in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    item.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }
            //处理当快捷键创建tab页回弹23价位下
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                // At height 26 with content hidden, the selection made above is cleared again.
                BottomContainer.SelectedIndex = -1;
            }
        }
        #endregion

        #region 运营页面
        // 美股页面显示时，按运营开关打开运营页面
        private async void HandleVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // Checks only when the page is shown. Because the method is async void, a quick hide
            // can land before the await completes, so visibility is checked again after it.
            if ((bool)e.NewValue)
            {
                // The switch is looked up by the US operations string and the US sub-page id.
                if (await OperationSwitches.Instance.IsOpen(OperationSwitches.USAOperationString, OperationDefines.UsaStockSubID, false) && this.IsVisible)
                {
                    // Opens the operations web page for the same US operations key.
                    OperationSwitches.Instance.OpenOperationWeb(OperationSwitches.USAOperationString);
                }
            }
        }
        #endregion
    }
}
