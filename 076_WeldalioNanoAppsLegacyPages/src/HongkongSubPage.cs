/*
 * Builds the Hong Kong quotation page. The left column has a chart area over a 179-pixel bottom
 * strip with a news tab. The right column has a header over a stack of other tabs, a brief board
 * and a delayed-quote notice. The right column width is set from the current font size at
 * construction and again on every font-size change. Each change in page visibility hides the
 * notice once the Hong Kong level-2 flag is set. handled_keyboard_event moves the page to a newly
 * picked security and repairs the bottom tab selection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using StockWarn = Weldalio.Sdk.StockWarn;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Hong Kong quotation sub-page; it implements IWeekEventFont to receive font-size change
    /// callbacks.
    /// </summary>
    public class HongkongSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventFont
    {
        /// <summary>
        /// Notice border shown under the brief board; derived pages can reach it because it is
        /// protected.
        /// </summary>
        protected Border yunyingborder;
        protected Widget brief_board;
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        public HongkongSubPage(string Key)
        {
            this.page_name = Key;

            #region 设置布局管理器

            //设置布局层级,分为左右两部分，左边分为上下两个，上方为图形区，下方为附加区，
            //右边也再次分为上下，上方为报价区，下方为其他标签页和盘口
            FuturesLayout net_layouter = MakeRootLayouter();

            // Left cell takes the remaining width as star; the right cell is Auto, so its explicit
            // Width decides the column size.
            net_layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout left_layouter = net_layouter.ChildCell_0;
            this.right_layouter = net_layouter.ChildCell_1;
            // This 252 is replaced right away by InitRightWidh later in the constructor.
            this.right_layouter.Width = 252;

            // Chart area on top takes the remaining height; the bottom strip sizes to
            // BottomContainer's fixed height.
            left_layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout middle_layouter = left_layouter.ChildCell_0;
            this.bottom_layouter = left_layouter.ChildCell_1;

            middle_layouter.SetContent(this.MakeChargroup());
            this.BottomContainer = this.MakeBottomContainer();
            this.bottom_layouter.SetContent(this.BottomContainer);
            // The btn_lgt control is placed at the right end of the bottom container's header row.
            this.BottomContainer.AddRightControl(this.btn_lgt);

            this.right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            FuturesLayout right_top_layouter = this.right_layouter.ChildCell_0;
            FuturesLayout right_bottom_layouter = this.right_layouter.ChildCell_1;

            right_top_layouter.SetContent(this.MakeHeader(Key));
            right_bottom_layouter.SetContent(this.MakeRightBottomWidget());

            #endregion

            // Runs after right_layouter is assigned, because InitRightWidh does nothing while it
            // is null.
            InitRightWidh();
            this.IsVisibleChanged += HongkongSubPage_IsVisibleChanged;

            this.Child = net_layouter;
        }

        private Widget MakeChargroup()
        {
            //恢复上次的技术指标
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(this.page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(this.page_name);
            return this.MakeChartContainer();
        }

        /// <summary>
        /// Virtual so derived pages can supply a different right-bottom area. Docking everything to
        /// Top stacks the other tabs, the brief board and the notice in that order.
        /// </summary>
        protected virtual DockPanel MakeRightBottomWidget()
        {
            DockPanel base_panel = new DockPanel();
            base_panel.SetBackgroundKey(BrushKeys.Transparent);

            // Extra tag pages are built for this page name.
            var right_bottom_container = this.Makeothertags(this.page_name);
            base_panel.AddChild(right_bottom_container, Dock.Top);

            this.brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            this.brief_board.CastGroup = WidgetGroups.InLayout;
            this.brief_board.BorderThickness = new Thickness(0, 1, 0, 0);

            this.yunyingborder = MakeYunYingBorder();
            this.yunyingborder.BorderThickness = new Thickness(0, 1, 0, 0);

            base_panel.AddChild(this.brief_board, Dock.Top);
            base_panel.AddChild(this.yunyingborder, Dock.Top);
            return base_panel;
        }

        /// <summary>
        /// Collapses the notice on any visibility change once the level-2 flag is set. Nothing in
        /// this class makes it visible again.
        /// </summary>
        private void HongkongSubPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Helpers.IsSetHKLevel2Flag && this.yunyingborder != null && this.yunyingborder.Visibility != Visibility.Collapsed)
            {
                this.yunyingborder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 趋势图所包含的业务类型
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get { return TrendComponentTypes.CommoditySpot; }
            set { base.TrendComponentTypes = value; }
        }

        /// <summary>
        /// K线图所包含的业务类型
        /// </summary>
        public override CandleComponentTypes CandleComponentTypes
        {
            get { return CandleComponentTypes.CommoditySpot; }
            set { base.CandleComponentTypes = value; }
        }

        /// <summary>
        /// K线菜单所包含的业务类型
        /// </summary>
        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get { return CandleMenuItemsTypes.CommoditySpot; }
            set { base.CandleMenuItemsTypes = value; }
        }

        /// <summary>
        /// 趋势菜单所包含的业务类型
        /// </summary>
        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get { return TrendMenuItemsTypes.CommoditySpot; }
            set { base.TrendMenuItemsTypes = value; }
        }

        /// <summary>
        /// The default text says Hong Kong quotes are delayed 15 minutes and real-time data needs
        /// level-2 permission. A HK_TIP special-config entry replaces it, with "" as the lookup
        /// default.
        /// </summary>
        protected Border MakeYunYingBorder()
        {
            Border border = new Border();
            border.SetBorderBrushKey(BrushKeys.L2);
            TextBlock content = new TextBlock() { Text = "温馨提示：您所看到的港股行情延迟15min，实时行情需要港股level2权限。", TextWrapping = System.Windows.TextWrapping.Wrap };

            if (Helpers.SpecialConfigMapContains(Functions.HK_TIP))
            {
                content.Text = Helpers.GetSpecialConfig(Functions.HK_TIP, "");
            }

            content.SetForegroundKey(BrushKeys.C2);
            border.Child = content;

            return border;
        }

        private WidgetContainer MakeBottomContainer()
        {
            // Fixed 179 px height; the -1 top margin overlaps its border with the chart area
            // above.
            var appendix_tab = new WidgetContainer()
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0)
            };
            this.AddCollapseBottomBehavor(appendix_tab);

            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;
            var tab_info = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            tab_info.Content = info_box;
            tab_info.Name = "资讯";
            appendix_tab.Items.Add(tab_info);
            // Clicking the news tab recalculates the container's tab height through
            // set_tag_height.
            tab_info.PreviewMouseDown += (object sender, MouseButtonEventArgs e) => {
                this.set_tag_height(appendix_tab);
            };
            // Showing the tab makes the news widget visible; hiding it resets tab_index to 0.
            tab_info.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) => {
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
        /// Same flow as other sub-pages: null or bad securities are ignored; otherwise the page
        /// switches and the warning controller follows the new security.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security sec = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(sec))
            {
                return;
            }
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            this.security = sec;
            this.ChangePage(pre_args);

            StockWarn.WarnController.Instance.Security = sec;
            // With no tab selected, the first visible tab is chosen; if none is visible, index 0
            // is used.
            if (this.BottomContainer.SelectedIndex < 0)	//没有选中，说明第一次加载
            {
                foreach (TabItem tab_item in this.BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible == true))
                {
                    tab_item.IsSelected = true;
                    break;
                }
                if (this.BottomContainer.SelectedIndex < 0)	//如果还是=-1，就选第一个
                {
                    this.BottomContainer.SelectedIndex = 0;
                }
            }
            // Height 26 with hidden content is treated as the collapsed header-only strip, so the
            // selection is cleared to keep it collapsed.
            if (!this.BottomContainer.IsTagContentVisible() && this.BottomContainer.Height == 26)
            {
                this.BottomContainer.SelectedIndex = -1;
            }
        }

        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            InitRightWidh();
        }
        /// <summary>
        /// Width includes the scrollbar. IsBigger is tested before IsBiggest, so when both are true
        /// the width is 320, not 340; normal fonts give 262.
        /// </summary>
        private void InitRightWidh()
        {
            if (this.right_layouter != null)
                this.right_layouter.Width = Theme.Fonts.IsBigger ? 320 : (Theme.Fonts.IsBiggest ? 340 : 262);//包括滚动条宽度
        }
    }
}
