/*
 * Drives a Level-2 bond quotation subpage whose right side holds right_grid and two tape panels,
 * tape_grid and tape_grid2. The right-panel button cycles these panels through full, single-tape
 * and collapsed states, passes the new right_grid visibility to the chart title bar command and
 * stores a collapsed flag through personal_center. RightColsplse and RightVisible save and restore
 * the width of column 2 of middle_right_layouter's grid, using the shared "rightActualWidth" value
 * and _actialWith. handled_keyboard_event applies a security chosen through the keyboard elf and
 * fixes up the bottom tab selection.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;

namespace Product.Voyager
{
    public partial class Level2BondsSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventListenerNode
    {
        RecursiveLayouter middle_right_layouter;
        private Widget bid_ask_board;
        private TabItemAnimation ChipsItem;
        public Widget transaction_history_nav;
        private WidgetContainer transaction_container;
        private WidgetContainer bid_ask_container;
        private WidgetContainer right_container;//右侧区域，承载搜索框和加权指数等等
        private TabItemAnimation bid_ask_rank_tag;

        private Widget brief_board;

        private List<Field> RealTimeBondFields;
        private List<LabelConfig> RealTimeBondConfig;

        private KeyboardElfResultCastArgs pre_args;//预先保存一个中转，此刻前页面是否可显示取决于该页面的展示状态

        /// <summary>
        /// Holds the width cached by RightColsplse, scaled up to the two-tape width. RightVisible
        /// reads it only when no width string is stored.
        /// </summary>
        public double _actialWith;
        private bool IsFirstVisible;

        private static double label_height = 20d;

        public ISecurityCastable default_castor { get; set; }

        Level2RightBottomWidget MakeGrid2RightBottomWidget()
        {
            return new Level2RightBottomWidget() { CastGroup = WidgetGroups.InLayout };
        }

        //向右收起按钮
        public override Label MakeControlButton_RightPanel()
        {
            Label button;
            // The two theme keys are ordered by the right panel's visibility when the label is
            // created, so the initial label state matches the current layout.
            if (right_grid.Visibility == Visibility.Visible)
            {
                button = Theme.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");
            }
            else
            {
                button = Theme.MakeBoolStatusLabel("DrawingGroup.LeftPanel", "DrawingGroup.RightPanel");
            }
            // Each click advances one step. If right_grid is collapsed, all three panels are
            // shown; if both tapes are shown, tape_grid2 is hidden; if one tape is shown,
            // tape_grid and right_grid are hidden; otherwise all are shown. For example, starting
            // from the full view, three clicks give single tape, then collapsed, then full again.
            button.MouseLeftButtonDown += (sender2, e2) =>
            {
                NotifyRightButtonChanged();

                if (right_grid.Visibility == Visibility.Collapsed)
                {
                    tape_grid2.Visibility = Visibility.Visible;
                    tape_grid.Visibility = Visibility.Visible;
                    right_grid.Visibility = Visibility.Visible;
                }
                else if (tape_grid2.Visibility == Visibility.Visible)
                {
                    tape_grid2.Visibility = Visibility.Collapsed;
                    // On entering single-tape mode, the label content is replaced by whatever its
                    // Tag holds.
                    button.Content = button.Tag;
                }
                else if (tape_grid.Visibility == Visibility.Visible)
                {
                    tape_grid.Visibility = Visibility.Collapsed;
                    right_grid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tape_grid.Visibility = Visibility.Visible;
                    tape_grid2.Visibility = Visibility.Visible;
                    right_grid.Visibility = Visibility.Visible;
                }

                ((Weldalio.Sdk.ConsoleCommand)(ConsoleCommands.chart_titile_bar_command)).command.Execute(right_grid.Visibility, Application.Current.MainWindow);
                Bratenor.Current.SendAction("", "", "右侧收缩.content", Bratenor.input_mode_type.by_value, "");
                // The stored flag is the inverse of visibility: after a collapse it writes "true",
                // and after showing the panel it writes "false".
                bool visibility = right_grid.Visibility == Visibility.Visible ? false : true;
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", visibility.ToString().ToLower());


            };
            button.Name = "ShowHideRight";
            return button;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // e.Parameter is expected to be a KeyboardElfResultCastArgs. A bad security returns
            // before any page state changes.
            Security s = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (s.IsBad) return;//此为后加代码，修复个股页面（文件型行情页自定义快捷键弹出窗口内敲键盘精灵，刚弹出一个瞬间将security属性值置空，导致此页面自动刷新上次最后页面等等）bug,屏蔽侧页面的快精刷新
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = s;
            StockWarn.GetInstance.security = s;

            foreach (TabItem item in this.BottomContainer.Items)
            {
                if (item.Header is Border)
                {
                    FrameworkElement fe = item as FrameworkElement;
                    string str = (fe as TabItemAnimation).tb.Text;
                }
                else
                {
                    FrameworkElement fe = item.Header as FrameworkElement;
                    string str = item.Header.ToString();
                }
            }
            // The bid/ask rank tab is made visible on each accepted security change, before the
            // selection fix-up, so it can count as a visible tab.
            this.bid_ask_rank_tag.Visibility = Visibility.Visible;

            // With no selection, the first visible tab is chosen, falling back to index 0.
            if (this.BottomContainer.SelectedIndex < 0)
            {
                foreach (var item1 in ((from nextitem in BottomContainer.Items.Cast<TabItem>()
                                        where nextitem.IsVisible
                                        select nextitem)))
                {
                    item1.IsSelected = true;
                    break;
                }
                if (this.BottomContainer.SelectedIndex < 0)
                {
                    this.BottomContainer.SelectedIndex = 0;
                }
            }

            // A bottom container collapsed to its 26-pixel strip with hidden content is left with
            // no selection.
            if (BottomContainer.IsTagContentVisible() == false && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }

            // For title, slide-bar and scroll sources, a hidden page's chart switches to "TREND".
            // ShowBottomContainer is not changed by this handler.
            if (pre_args.from_type == where_from_type.instrument_title || pre_args.from_type == where_from_type.quoto_slide_bar
                || pre_args.from_type == where_from_type.mouse_scroll || pre_args.from_type == where_from_type.quoto_slide_bar_next_drop_down_list)
            {
                if (this.IsVisible == false)
                {
                    //触发切换图形
                    (ChartGridModule as IQuotationChartSet).change_page("TREND");
                }
            }
        }

        #region 向右收缩按钮大小切换问题
        private void RightVisible()
        {
            var rightActualWidth = WeldalioFunctionManager.instance.GetValue("rightActualWidth");
            // The restored minimum is 502 pixels and the maximum 800. A stored "600" becomes 600
            // pixels, while an unparsable string gives 0, which the minimum lifts to 502.
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 502;
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            if (!string.IsNullOrEmpty(rightActualWidth))
            {
                double num;
                double.TryParse(rightActualWidth, out num);
                middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(num, GridUnitType.Pixel);
            }
            else
            {
                // Without a stored width, every panel is shown, right_grid's second column is
                // reset to a 50-star share, and the cached _actialWith is applied.
                tape_grid2.Visibility = Visibility.Visible;
                tape_grid.Visibility = Visibility.Visible;
                right_grid.Visibility = Visibility.Visible;
                right_grid.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);
                middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(_actialWith, GridUnitType.Pixel);
            }
        }

        private void RightColsplse()
        {
            if (middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != Double.NaN
                && middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
            {
                // The stored string is the unscaled width rounded by "F0". RightVisible prefers
                // this string over _actialWith.
                WeldalioFunctionManager.instance.SetValue("rightActualWidth", middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                // In single-tape mode the cache is doubled, so a 300-pixel column caches 600,
                // matching the two-tape width.
                if (tape_grid2.Visibility == Visibility.Collapsed)
                {
                    _actialWith = middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth*2;//单侧右侧为原版2倍宽度
                }
                else
                {
                    _actialWith = middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth;
                }
            }
            // MinWidth is cleared first so the zero Width is not clamped back up.
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);


        }
        #endregion
    }
}
