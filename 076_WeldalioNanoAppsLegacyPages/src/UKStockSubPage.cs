/*
 * Builds the UK stock quotation page. The left area holds charts over a collapsible bottom tab
 * strip. The right column is 352 wide and holds a header, tags, a quotation status board and trade
 * details. State lives mostly in inherited QuotationSubPage members such as page_name, the
 * layouters, BottomContainer and security. The chart and menu type properties return fixed flag
 * sets. handled_keyboard_event validates a keyboard-elf security, switches the page to it, updates
 * the warn controller and then makes sure a bottom tab is selected.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Core.DataModel;

namespace Weldalio.NanoApps.LegacyPages
{
    public class UKStockSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// Keeps the last accepted cast args; starts as an empty instance until a valid security
        /// arrives.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        /// <summary>
        /// Assigned when the status board is built.
        /// </summary>
        private Widget brief_board;

        public UKStockSubPage(string Key)
        {
            page_name = Key;
            var rootLayouter = MakeRootLayouter();
            // Splits left/right. The first cell takes all remaining width (star) and the second
            // sizes to content until its width is fixed below.
            rootLayouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var topLayouter = rootLayouter.ChildCell_0;
            this.right_layouter = rootLayouter.ChildCell_1;
            // Chart area takes the remaining height and the bottom tab strip sizes to its own
            // height.
            topLayouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var middle_layouter = topLayouter.ChildCell_0;
            this.bottom_layouter = topLayouter.ChildCell_1;
            // page_name must already be set here because MakeChargroup reads indicator config
            // keyed by it.
            middle_layouter.SetContent(MakeChargroup());

            // BottomContainer is assigned before it is placed and before btn_lgt is attached to
            // its right side.
            this.BottomContainer = MakeBottomContainer();
            this.bottom_layouter.SetContent(BottomContainer);
            this.BottomContainer.AddRightControl(btn_lgt);

            // Right column: the header sizes to content and the cell below gets the rest, which is
            // split again the same way.
            this.right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var Header_Cell = this.right_layouter.ChildCell_0;
            var Right_below_cell = this.right_layouter.ChildCell_1;
            Right_below_cell.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            // 英股头部
            var Header = new DockPanel();
            Header.AddChild(MakeHeader(page_name), Dock.Top);
            // The 1-pixel top border separates the tag row from the header above it.
            Header.AddChild(new Border
            {
                Child = Makeothertags(page_name),
                BorderThickness = new Thickness(0, 1, 0, 0),
            }.SetBorderBrushKey(BrushKeys.L2), Dock.Top);

            Header_Cell.SetContent(Header);

            // 英股右部
            // 状态信息面板
            Right_below_cell.ChildCell_0.SetContent(MakeStatusBoard());
            // 成交明细
            Right_below_cell.ChildCell_1.SetContent(MakeTradeDetial());
            // Pins the right column at 352, overriding the Auto size the split gave it.
            this.right_layouter.Width = 352;
            this.Child = rootLayouter;
        }

        /// <summary>
        /// 初始化图表
        /// </summary>
        /// <returns></returns>
        private Widget MakeChargroup()
        {
            // Both indicator sets must be loaded before MakeChartContainer builds the charts from
            // them.
            this.TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(this.page_name);
            this.CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(this.page_name);
            return this.MakeChartContainer();
        }

        /// <summary>
        /// 创建底部区域
        /// </summary>
        /// <returns></returns>
        private WidgetContainer MakeBottomContainer()
        {
            // The -1 top margin pulls the strip up one pixel so its edge overlaps the chart area's
            // edge.
            var appendix_tab = new WidgetContainer()
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0)
            };
            this.AddCollapseBottomBehavor(appendix_tab);

            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            var info_box_tab = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            info_box_tab.Content = info_box;
            info_box_tab.Name = "资讯";
            appendix_tab.Items.Add(info_box_tab);
            // Adjusts the strip height through set_tag_height before the tab processes the click.
            info_box_tab.PreviewMouseDown += (sender, e) =>
            {
                this.set_tag_height(appendix_tab);
            };
            // On show the news box is made visible; on hide tab_index is reset to 0.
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
        /// 状态信息板
        /// </summary>
        /// <returns></returns>
        private WidgetContainer MakeStatusBoard()
        {
            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;
            var result = new WidgetContainer();
            result.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口");
            return result;
        }

        /// <summary>
        /// 成交明细
        /// </summary>
        /// <returns></returns>
        private WidgetContainer MakeTradeDetial()
        {
            var result = new WidgetContainer();
            var TradingHistory = ModuleHost.CreateWidget(WidgetKeys.TradingHistory);
            TradingHistory.CastGroup = WidgetGroups.InLayout;
            result.SetSingleWidget(TradingHistory, "Common.Brief", "明细");
            return result;
        }

        public override TrendComponentTypes TrendComponentTypes
        {
            get
            {
                // The getter ignores what the setter passes to the base, so reads always give
                // DrawLine.
                return TrendComponentTypes.DrawLine;
            }

            set
            {
                base.TrendComponentTypes = value;
            }
        }

        public override CandleComponentTypes CandleComponentTypes
        {
            get
            {
                // Reads always return DrawLine plus Signature, whatever was last assigned.
                return CandleComponentTypes.DrawLine | CandleComponentTypes.Signature;
            }

            set
            {
                base.CandleComponentTypes = value;
            }
        }
        #region 分时图右键菜单
        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get
            {
                // XOR clears each listed item from Full, assuming Full contains it; an item not in
                // Full would be added instead.
                return TrendMenuItemsTypes.Full
                    ^ TrendMenuItemsTypes.M3
                    ^ TrendMenuItemsTypes.MCJ
                    ^ TrendMenuItemsTypes.M1
                    ^ TrendMenuItemsTypes.M2
                    ^ TrendMenuItemsTypes.MSignature;
            }
            set
            {
                base.TrendMenuItemsTypes = value;
            }
        }
        #endregion
        #region K线右键菜单
        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get
            {
                // Same XOR pattern: Full minus Huoli, Yijiu, Weizheng and the TML header item,
                // given each is set in Full.
                return CandleMenuItemsTypes.Full
                    ^ CandleMenuItemsTypes.Huoli
                    ^ CandleMenuItemsTypes.Yijiu
                    ^ CandleMenuItemsTypes.Weizheng
                    ^ CandleMenuItemsTypes.TMLHeader;
            }
            set
            {
                base.CandleMenuItemsTypes = value;
            }
        }
        #endregion

        #region 快捷键相关事件
        public void handled_keyboard_event(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var new_security = (e.Parameter as KeyboardElfResultCastArgs).new_security;

            // A null or bad security is dropped before any state changes, so pre_args and security
            // keep their previous values.
            if (Security.IsNullOrBad(new_security))
                return;
            this.pre_args = e.Parameter as KeyboardElfResultCastArgs;
            // security is stored before ChangePage so the page switch sees the new value.
            this.security = new_security;
            this.ChangePage(this.pre_args);
            Weldalio.Sdk.StockWarn.WarnController.Instance.Security = new_security;

            // With no tab selected, picks the first visible tab; if none is visible, falls back to
            // index 0.
            if (this.BottomContainer.SelectedIndex < 0)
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
                // When the strip sits at height 26 with its content hidden, the selection made
                // above is undone again.
                BottomContainer.SelectedIndex = -1;
            }
        }
        #endregion
    }
}
