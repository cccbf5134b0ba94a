/*
 * Drives a bond quotation subpage: it restores and toggles the right column (index 2) of
 * middle_right_layouter's grid, and it applies a security chosen through the keyboard elf. Before
 * zeroing the column, RightColsplse saves its width in WeldalioFunctionManager under
 * "rightActualWidth" and in _actialWith. RightVisible reads those values back, so a collapse must
 * come before a restore for the old width to return. IsFirstVisible makes the saved layout state
 * apply only once.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Product.Voyager
{
    /// <summary>
    /// 人民币债券-个股页面
    /// </summary>
    public partial class BondsSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventListenerNode
    {
        private WidgetContainer bid_ask_container;//盘口
        private KeyboardElfResultCastArgs pre_args;//预先保存一个中转，此刻前页面是否可显示取决于该页面的展示状态

        private Widget brief_board;

        #region 布局

        RecursiveLayouter middle_right_layouter;

        private bool IsFirstVisible = true;
        /// <summary>
        /// Holds the right column width captured at the last collapse. RightVisible uses it only
        /// when no width string is stored.
        /// </summary>
        public double _actialWith;

        #endregion

        #region 预编译
        void ChinaMarketStockSubPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only on the first change to visible. Later visibility changes leave the column
            // as the user last set it.
            if ((bool)e.NewValue == true && IsFirstVisible == true)
            {
                var left_right = (personal_center.instance.GetLayoutValue(page_name, "collapsed_button"));//预编译
                // This is a substring test on the stored layout value. When the value mentions the
                // right-button key, the column is pinned to zero width; otherwise it may range
                // from 252 to 800 pixels.
                if (left_right.Contains("quotation_page_right_button"))
                {
                    middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                    middle_right_layouter.ActualGrid.ColumnDefinitions[2].MaxWidth = 0;
                }
                else
                {
                    middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 252;
                    middle_right_layouter.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
                }
                IsFirstVisible = false;
            }



        }


        private void Full_screen_button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FullOrNotFull();
        }

        /// <summary>
        /// 预编译
        /// </summary>
        void FullOrNotFull()
        {
            if (this.IsFullScreen)
            {
                RightColsplse();
            }
            else
            {
                RightVisible();
            }
        }

        /// <summary>
        /// 预编译
        /// </summary>
        private void RightVisible()
        {
            var rightActualWidth = WeldalioFunctionManager.instance.GetValue("rightActualWidth");

            // The limits are reset first because RightColsplse left MinWidth at 0. A stored "316"
            // becomes a 316-pixel width; if parsing fails, num is 0, which the 252 minimum lifts
            // to 252.
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 252;
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            if (!string.IsNullOrEmpty(rightActualWidth))
            {
                double num;
                double.TryParse(rightActualWidth, out num);
                middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(num, GridUnitType.Pixel);
            }
            else
            {
                // With no stored width, the tape and right grids are made visible and the width
                // cached in _actialWith is used.
                tape_grid.Visibility = Visibility.Visible;
                right_grid.Visibility = Visibility.Visible;
                middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(_actialWith, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// 预编译
        /// </summary>
        private void RightColsplse()
        {
            if (middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != Double.NaN
                && middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
            {
                // The width is stored rounded by "F0" before the column is zeroed, so RightVisible
                // can restore it. For example, 315.6 becomes "316".
                WeldalioFunctionManager.instance.SetValue("rightActualWidth", middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                _actialWith = middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth;
            }
            // MinWidth must drop to 0 first, or the zero Width would be clamped back up to the old
            // minimum.
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
        }



        WidgetContainer MakeBottomContainer()
        {
            return new WidgetContainer(false);
        }

        WidgetContainer create_status_board()
        {
            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            WidgetContainer tab = new WidgetContainer(true);
            tab.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return tab;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security s = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            // A bad security returns before pre_args or the security is touched, so the page keeps
            // its previous state.
            if (s.IsBad) return;//此为后加代码，修复个股页面（文件型行情页自定义快捷键弹出窗口内敲键盘精灵，刚弹出一个瞬间将security属性值置空，导致此页面自动刷新上次最后页面等等）bug,屏蔽侧页面的快精刷新
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = s;
            StockWarn.GetInstance.security = s;


            // When no tab is selected, the first visible tab is selected. If none is visible,
            // index 0 is forced.
            if (this.BottomContainer.SelectedIndex < 0)
            {
                var visibleTab = from nextitem in BottomContainer.Items.Cast<TabItem>()
                                 where nextitem.IsVisible
                                 select nextitem;

                foreach (var item in visibleTab)
                {
                    item.IsSelected = true;
                    break;
                }

                if (this.BottomContainer.SelectedIndex < 0)
                {
                    this.BottomContainer.SelectedIndex = 0;
                }
            }
            // A container reduced to its 26-pixel header strip with hidden content is left with no
            // selection, which undoes the choice above.
            if (BottomContainer.IsTagContentVisible() == false && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }


            // For title, scroll and slide-bar sources, a page that is not yet visible has its
            // chart switched to "TREND" before the bottom container is shown.
            if (pre_args.from_type == where_from_type.instrument_title || pre_args.from_type == where_from_type.mouse_scroll
                || pre_args.from_type == where_from_type.quoto_slide_bar_next_drop_down_list || pre_args.from_type == where_from_type.quoto_slide_bar)
            {
                if (this.IsVisible == false)
                {
                    //触发切换图形
                    (ChartGridModule as IQuotationChartSet).change_page("TREND");
                }
            }


            ShowBottomContainer = true;
        }
    }
    #endregion
}
