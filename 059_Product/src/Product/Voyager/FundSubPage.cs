/*
 * Shows quotes for a fund, handling keyboard-elf results the same way as the other quotation
 * sub-pages and offering news and vote tabs at the bottom. The right-hand column (column 2 of
 * middle_right_layouter's grid) can collapse and reopen. Its last width is persisted under
 * "rightActualWidth" in WeldalioFunctionManager and kept in _actialWith as a fallback. As a
 * week-event listener the page always reports itself open and switches the chart to the trend page
 * when the event arrives.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;

namespace Product.Voyager
{
    public class FundSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventListenerNode
    {
        RecursiveLayouter middle_right_layouter;
        private bool IsFirstVisible = true;
        /// <summary>
        /// Fallback pixel width for the right column, used when no stored width exists; it is
        /// refreshed on every collapse with a nonzero width.
        /// </summary>
        public double _actialWith = 257;

        WidgetContainer bid_ask_container;
        Widget bid_ask_board;
        private KeyboardElfResultCastArgs pre_args;
        private Widget brief_board;
        /// <summary>
        /// Reopens the right column, clamping it to 252–800 pixels. A stored string such as "300"
        /// becomes a 300-pixel width. Without a stored value, the tape and right grids are made
        /// visible and _actialWith is used. In the stored-value branch the visibility of those
        /// grids is not changed here.
        /// </summary>
        private void RightVisible()
        {
            var _width = WeldalioFunctionManager.instance.GetValue("rightActualWidth");
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 252;
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;// 防止窗口过宽导致3,4列重合;
            
            if (!string.IsNullOrEmpty(_width))
            {
                double w;
                double.TryParse(_width, out w);
                middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(w, GridUnitType.Pixel);
            }
            else
            {
                tape_grid.Visibility = Visibility.Visible;
                right_grid.Visibility = Visibility.Visible;
                middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(_actialWith, GridUnitType.Pixel);
            }
            

        }
        /// <summary>
        /// Collapses the right column after saving its current width.
        /// </summary>
        private void RightColsplse()
        {
            if (middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != double.NaN && middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
            {
                // The width is saved rounded with "F0", so 263.6 is stored as "264", while
                // _actialWith keeps the unrounded 263.6.
                WeldalioFunctionManager.instance.SetValue("rightActualWidth", middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                _actialWith = middle_right_layouter.ActualGrid.ColumnDefinitions[2].ActualWidth;
            }
            // The 252 minimum set in RightVisible is removed first; otherwise a zero width would
            // still be held at 252 pixels.
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
            middle_right_layouter.ActualGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);

        }

        /// <summary>
        /// Builds the bottom tab strip with a news tab and a vote-grid tab.
        /// </summary>
        WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer(false);

            var info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
            info_box.CastGroup = WidgetGroups.InLayout;
            var tab_item1 = new TabItemAnimation("Product.Info", null, appendix_tab) { Content = info_box, Name = "资讯" };
            appendix_tab.Items.Add(tab_item1);

            AwkwardnessVoteGridWidget voteWidget = new AwkwardnessVoteGridWidget();
            var tab_item2 = new TabItemAnimation("Product.AwkwardnessVote", voteWidget, appendix_tab);

            appendix_tab.Items.Add(tab_item2);

            // Each tab recomputes the strip's height on mouse press, before the selection change
            // that the click causes.
            tab_item1.PreviewMouseDown += (sender, e) =>
            {
                set_tag_height(appendix_tab);
            };

            tab_item2.PreviewMouseDown += (sender, e) =>
            {
                set_tag_height(appendix_tab);
            };

            appendix_tab.SelectionChanged += (sender, e) => {
                // Only mouse-driven selections raised by this TabControl itself are reported. The
                // tab caption text is sent to both the Bratenor and the WeldalioBratenor channels.
                if (appendix_tab.SelectedItem is TabItem tab && tab.Header != null && tab.IsMouseOver && tab.Header is Border border)
                {
                    if (e.Source is TabControl)
                    {
                        if (Helpers.find_visual_children<TextBlock>(border).FirstOrDefault() is TextBlock tb)
                        {
                            Bratenor.Current.SendAction("", "", "资讯标签.content", Weldalio.Sdk.Bratenor.input_mode_type.单击, tb.Text);
                            WeldalioBratenor.Current.SendActionInPage(
                                BratenorInputDevice.mouse, BratenorUserInput.single_click, default(BratenorBurying),
                                new string[] { tb.Text });
                        }
                    }
                }
            };
            tab_item1.IsVisibleChanged += (sender, e) =>
            {
                // Becoming visible re-shows the news widget; becoming hidden resets tab_index to
                // 0.
                if ((bool)e.NewValue)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else 
                {
                    tab_index = 0;
                }
            };
            return appendix_tab;
        }

        /// <summary>
        /// Creates the brief quote board, keeps it in brief_board, and wraps it as the single
        /// widget of a new container.
        /// </summary>
        WidgetContainer create_status_board()
        {
            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;
            var board_container = new WidgetContainer(true);
            board_container.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口");
            return board_container;
        }

        /// <summary>
        /// A bad security returns early and keeps the previous pre_args. Otherwise the security is
        /// propagated, a bottom tab is selected (first visible, else index 0) unless the content is
        /// hidden at height 26, and the chart resets to trend for window, search, grid or
        /// gallery_cross sources while the page is hidden.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (security.IsBad) { return; }
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = security;
            StockWarn.GetInstance.security = security;
            if (BottomContainer.SelectedIndex < 0)
            {
                // if selection failed, select the first visible item
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }

            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
            if ((pre_args.from_type == where_from_type.window) || (pre_args.from_type == where_from_type.search) || (pre_args.from_type == where_from_type.grid) || (pre_args.from_type == where_from_type.gallery_cross))
            {
                if (this.IsVisible == false)
                {
                    (ChartGridModule as IQuotationChartSet).change_page(ChartLayoutPages.TREND);
                }
            }
            ShowBottomContainer = true;
        }

        /// <summary>
        /// Always reports the week event as open for this page.
        /// </summary>
        public bool GetWeekChaOpenStatus()
        {
            return true;
        }

        /// <summary>
        /// Each incoming week event switches the chart grid back to the trend page.
        /// </summary>
        public void OnWeekChaComming()
        {
            (ChartGridModule as IQuotationChartSet).change_page(ChartLayoutPages.TREND);
        }
    }
}
