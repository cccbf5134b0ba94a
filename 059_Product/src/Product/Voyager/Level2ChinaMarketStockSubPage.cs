/*
 * Manages a Level 2 stock quotation sub-page: a bottom tab strip, a right-hand tab container and a
 * right panel that can be collapsed. The tab, size and visibility handlers show or hide the info
 * box, the related-quotation lists and the AI-similarity lists, so each overlay is visible only
 * while its tab is selected and the strip is open. handled_keyboard_event takes a newly chosen
 * security and pushes it to the page, the warning singleton and the chips widget. It then shows or
 * hides tabs by market and sends a block request whose reply, DoReplyIndustryTab, writes a count
 * into the industry tab header. pre_args and blcok_requestor are shared across these handlers: the
 * last accepted arguments, and the request still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Product.Voyager;
using Weldalio.Sdk.Quotes;
using Weldalio.UI.Controls;
namespace Product.Voyager
{
    public class Level2ChinaMarketStockSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventListenerNode
    {
        /// <summary>
        /// AI-similarity panel. The panel and its stock_list and block_list are shown only while
        /// AI_similarity_tag is selected.
        /// </summary>
        AiSimilarityPage aiSillarity = null;
        TabItemAnimation AI_similarity_tag;
        #region 初始化布颈
        Widget bid_ask_board = null;

        RecursiveLayouter middle_right_layouter = null;
        WidgetContainer transaction_container = null;
        WidgetContainer bid_ask_container = null;
        WidgetContainer right_container = null;
        /// <summary>
        /// Related-quotation panel. Its block_list and stock_list follow the selection state of
        /// relative_quotation_tag.
        /// </summary>
        releted_page stub_relative_label = null;
        /// <summary>
        /// Content of the info tab. It is visible only while info_tag is selected, and it is hidden
        /// when the bottom strip shrinks below 30 high.
        /// </summary>
        Widget info_box = null;
        TabItemAnimation info_YanBao = null;
        TabItemAnimation info_industry_tag = null;
        TabItemAnimation relative_quotation_tag = null;
        TabItemAnimation bid_ask_rank_tag = null;//盘口排名
        TabItemAnimation info_tag = null;//资讯
        Widget brief_board;

        /// <summary>
        /// Runs on every selection change. The three overlays are handled independently, and each
        /// one is skipped while its field is still null. Hidden is used instead of Collapsed, so
        /// each overlay keeps its layout slot.
        /// </summary>
        private void OnAppendixTtabSSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (info_tag != null && info_tag.IsSelected)
            {
                if (info_box != null)
                {
                    info_box.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (info_box != null)
                {
                    info_box.Visibility = Visibility.Hidden;
                }
            }
            if (relative_quotation_tag != null && relative_quotation_tag.IsSelected)
            {
                if (stub_relative_label != null)
                {
                    stub_relative_label.block_list.Visibility = Visibility.Visible;
                    stub_relative_label.stock_list.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (stub_relative_label != null)
                {
                    stub_relative_label.block_list.Visibility = Visibility.Hidden;
                    stub_relative_label.stock_list.Visibility = Visibility.Hidden;
                }
            }

            if (AI_similarity_tag != null && AI_similarity_tag.IsSelected)
            {
                if (aiSillarity != null)
                {
                    // When showing, the inner lists are made visible before the panel itself; when
                    // hiding, the panel goes first.
                    aiSillarity.stock_list.Visibility = Visibility.Visible;
                    aiSillarity.block_list.Visibility = Visibility.Visible;
                    aiSillarity.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (aiSillarity != null)
                {
                    aiSillarity.Visibility = Visibility.Hidden;
                    aiSillarity.stock_list.Visibility = Visibility.Hidden;
                    aiSillarity.block_list.Visibility = Visibility.Hidden;
                }
            }

            // Any exception from the cast of sender, the header lookup, the reporting calls or the
            // ChartGridModule cast is swallowed. The visibility changes above have already been
            // applied by then. If one of these steps throws, the flag that returns focus to the
            // chart group is not set.
            try
            {
                TabControl tabControl = sender as TabControl;
                TabItem item = (tabControl).SelectedItem as TabItem;
                // The click is reported only when the selected item is under the mouse and the
                // event was raised by the TabControl itself. This leaves out programmatic
                // selection and SelectionChanged events bubbled up from nested lists or combo
                // boxes.
                if ((item != null) && (item.Header != null) && (item.IsMouseOver)
                    && (item.Header is Border) && (e.Source is TabControl))
                {
                    // The reported text is the first TextBlock found in the Border header's visual
                    // tree. If none is found, nothing is sent.
                    TextBlock mtb = Helpers.find_visual_children<TextBlock>(item.Header as Border).FirstOrDefault();
                    if (mtb != null)
                    {
                        Bratenor.Current.SendAction("", "", "资讯标签.content", Bratenor.input_mode_type.mouse, mtb.Text);
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.clicked, BratenorBurying.default_type, mtb.Text);
                    }
                }
                (ChartGridModule as Weldalio.Sdk.IQuotationChartSet).foucs_return_to_chart_group = true;
            }
            catch (Exception)
            {
            }
        }
        //相似度tips控件
        Label MakeAiSimilartyTips(string text,string refrence)
        {
            // Builds the AI-similarity tip: the text on the left and a 12x12 icon, created from
            // refrence, on the right. The fixed explanatory tooltip sits on the icon, not on the
            // text.
            Label tipcontainer = new Label() { Padding = new Thickness(5, 0, 5, 0) };
            Label tiptxt = new Label() { Padding = new Thickness(0), Content = text, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            WeldalioIcon weldalioIcon = new WeldalioIcon(refrence) { Width = 12, Height = 12 };
            Label tipcenter = new Label() { Content = weldalioIcon, VerticalContentAlignment = VerticalAlignment.Center,VerticalAlignment = VerticalAlignment.Center };
            // Explicit CRLF breaks split the tooltip into short lines, since a plain string
            // tooltip does not wrap by itself.
            tipcenter.ToolTip = "AI关联度指标依据个股历史走势和" + "\r\n" + "所属板块,基于云帆人工智能计算" + "\r\n" + "出与当前个股走势相似度高于50%" + "\r\n" + "的股票。有助于快速寻找同热点的" + "\r\n" + "领涨标的股,也可参照相关走势辅" + "\r\n" + "助交易决策。";

            DockPanel dockPanel = new DockPanel();
            dockPanel.Children.Add(tiptxt);
            dockPanel.Children.Add(tipcenter);
            DockPanel.SetDock(tiptxt, Dock.Left);
            DockPanel.SetDock(tipcenter, Dock.Right);
            tipcontainer.Content = dockPanel;
            return tipcontainer;
        }
        public ISecurityCastable default_castor { get; set; }
        TabItemAnimation ChipsItem;
        public Widget transaction_history_nav = null;
        List<Field> RealTimeFields = new List<Field>();
        List<LabelConfig> RealTimeConfig = new List<LabelConfig>();
        #endregion

        #region 键盘精灵
        Widget ChipsDistribution_Widget = null;

        /// <summary>
        /// Arguments of the last keyboard event whose security was not bad. It stays null until the
        /// first such event, and OnInfoTabMouseDown reads it without a null check.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = null;
        #endregion

        #region 注入控件
        //筹码右方  现价 切换版块
        Level2RightBottomWidget MakeGrid2RightBottomWidget()
        {
            return new Level2RightBottomWidget()
            {
                CastGroup = WidgetGroups.InLayout
            };
        }

        /// <summary>
        /// The initial status pair of the label is swapped depending on whether right_grid is
        /// visible when the button is built.
        /// </summary>
        public override Label MakeControlButton_RightPanel()
        {
            Label button;
            if (right_grid.Visibility == Visibility.Visible)
            {
                button = Theme.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");
            }
            else
            {
                button = Theme.MakeBoolStatusLabel("DrawingGroup.LeftPanel", "DrawingGroup.RightPanel");
            }

            // Each click steps through a cycle. Starting with everything visible: the first click
            // hides tape_grid2, the second hides tape_grid and right_grid, and the third shows all
            // three again. Branch 1 only runs when right_grid was Collapsed by other code. The
            // cycle itself uses Hidden, so it lands in branch 4, not branch 1.
            button.MouseLeftButtonDown += (sender2, e2) =>
            {
                NotifyRightButtonChanged();

                if (right_grid.Visibility == Visibility.Collapsed)
                {//1
                    tape_grid2.Visibility = Visibility.Visible;
                    tape_grid.Visibility = Visibility.Visible;
                    right_grid.Visibility = Visibility.Visible;
                }
                else
                {
                    if (tape_grid2.Visibility == Visibility.Visible)
                    {//2
                        tape_grid2.Visibility = Visibility.Hidden;
                        // Only this branch replaces the label content, with whatever object is
                        // stored in its Tag.
                        button.Content = button.Tag;
                    }
                    else if (tape_grid.Visibility == Visibility.Visible)
                    {//3
                        tape_grid.Visibility = Visibility.Hidden;
                        right_grid.Visibility = Visibility.Hidden;
                    }
                    else
                    {//4
                        tape_grid.Visibility = Visibility.Visible;
                        tape_grid2.Visibility = Visibility.Visible;
                        right_grid.Visibility = Visibility.Visible;
                    }
                }
                (ConsoleCommands.chart_titile_bar_command).command.Execute(right_grid.Visibility, Application.Current.MainWindow);

                // Reports the collapse button click with empty page and module arguments.
                Bratenor.Current.SendAction("", "", "右侧收缩.content",
                    Bratenor.input_mode_type.button, "");
                // Saves the panel state as lowercase "true" or "false" under a key that includes
                // page_name, so each page keeps its own setting.
                bool is_show = right_grid.Visibility == Visibility.Visible ? true : false;
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", is_show.ToString().ToLower());
            };

            button.Name = "ShowHideRight";
            return button;
        }
        #endregion
        #region 响应请求
        //请求后的响应

        public void DoReplyIndustryTab(Requestor o, ReplyData e1)
        {
            // The reply is read dynamically: _data must be a string, or the assignment throws at
            // runtime.
            dynamic reply = e1;
            string count = reply._data;
            // Every item is assumed to be a TabItem, and a Border header is assumed to belong to a
            // TabItemAnimation. The label text comes from tb for Border headers and from
            // Header.ToString() otherwise.
            foreach(var v in BottomContainer.Items)
            {
                TabItem item = v as TabItem;
                string temp = "";
                if (item.Header is Border)
                {
                    temp = (item as TabItemAnimation).tb.Text;
                }
                else
                {
                    temp = item.Header.ToString();
                }
                // Contains is used, so a header that already shows a count, such as "行业资讯[12]",
                // still matches and gets overwritten.
                if (temp.Contains("行业资讯"))
                {
                    if (!string.IsNullOrEmpty(count))
                    {
                        // Counts longer than six characters are cut. For example, "1234567"
                        // becomes "123456", which gives "行业资讯[123456]".
                        if (count.Length > 6)
                        {
                            count = count.Substring(0,6);
                        }
                        (item as TabItemAnimation).tb.Text = "行业资讯[" + count + "]";
                    }
                    else
                    {
                        (item as TabItemAnimation).tb.Text = "行业资讯";
                    }
                    // Only the first matching tab is updated.
                    break;
                }
            }

            // The finished requestor is cancelled and cleared, so the next security change starts
            // from null.
            blcok_requestor?.Cancel();
            blcok_requestor = null;
        }
        /// <summary>
        /// The block request still pending, if any. handled_keyboard_event cancels it before
        /// sending a new one.
        /// </summary>
        public Requestor blcok_requestor = null;
        #endregion
        #region 键盘精灵,初始化得到默认代码
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is assumed to be a KeyboardElfResultCastArgs. A bad security returns
            // at once and leaves pre_args and all tab state unchanged.
            var _security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (_security.IsBad)
            {
                return;
            }
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);

            // Tabs and the request are updated only when the security actually changes. Choosing
            // the same security again skips straight to the selection checks below.
            if (!security.Equals(_security))
            {
                this.security = _security;
                StockWarn.GetInstance.security = _security;
                (ChipsDistribution_Widget as ISecuritySettable).security = _security;
                   //更新行业题材数量
                foreach (var v in BottomContainer.Items)
                {
                    TabItem item = v as TabItem;
                    string temp = "";
                    if (item.Header is Border)
                    {
                        temp = (item as TabItemAnimation).tb.Text;
                    }
                    else
                    {
                        temp = item.Header.ToString();
                    }

                    if (temp.Contains("行业资讯"))
                    {
                        // Only these four markets request an industry count. For any other market,
                        // the industry tab is deselected and its header text is left as it was.
                        if ((_security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk,Markets.QuitArrange)))
                        {
                            //更新数量
                            BlockServerRequestReleatedBlockIdArgs request = new BlockServerRequestReleatedBlockIdArgs(new List<Security>() { _security }, BlockServerFuncType.block_request);
                            blcok_requestor?.Cancel();
                            blcok_requestor = DataService.Current.Provider.SendRequest(request);
                            blcok_requestor.DoneUI(DoReplyIndustryTab);
                        }
                        else 
                        {
                            item.IsSelected = false;
                        }
                    }
                }
                
                // For B shares, the research, industry, related and AI tabs are collapsed. If one
                // of them was selected, selection and focus move to the bid-ask rank tab, so no
                // hidden tab stays active. The else branch does not change bid_ask_rank_tag.
                if (_security.market == Markets.ShanghaiStockB || _security.market == Markets.ShenzhenStockB)
                {
                    info_YanBao.Visibility = Visibility.Collapsed;
                    info_industry_tag.Visibility = Visibility.Collapsed;
                    relative_quotation_tag.Visibility = Visibility.Collapsed;
                    if (stub_relative_label != null) stub_relative_label.Visibility = Visibility.Collapsed;
                    info_tag.Visibility = Visibility.Visible;
                    AI_similarity_tag.Visibility = Visibility.Collapsed;
                    bid_ask_rank_tag.Visibility = Visibility.Visible;
                    if (info_YanBao.IsSelected || AI_similarity_tag.IsSelected || info_industry_tag.IsSelected || relative_quotation_tag.IsSelected)
                    {
                        bid_ask_rank_tag.IsSelected = true;
                        bid_ask_rank_tag.Focus();
                    }
                }
                else
                {
                    info_YanBao.Visibility = Visibility.Visible;
                    info_industry_tag.Visibility = Visibility.Visible;
                    relative_quotation_tag.Visibility = Visibility.Visible;
                    info_tag.Visibility = Visibility.Visible;
                    AI_similarity_tag.Visibility = Visibility.Visible;
                }
            }

            // When nothing is selected, the first visible tab is chosen. If no tab is visible,
            // index 0 is forced.
            if (BottomContainer.SelectedIndex < 0)
            {
                //遍历默认显示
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
            // A strip exactly 26 high with no visible tag content counts as collapsed, so the
            // selection is cleared again, even right after the fallback above.
            if (!this.BottomContainer.IsTagContentVisible() && this.BottomContainer.Height == 26)
            {
                this.BottomContainer.SelectedIndex = -1;
            }

            // Only these four sources switch the chart group to the "TREND" page, and only while
            // this page is not visible.
            if (pre_args.from_type == where_from_type.keyboard_elf || pre_args.from_type == where_from_type.form_column ||
                pre_args.from_type == where_from_type.up_arrow || pre_args.from_type == where_from_type.down_arrow)
            {
                if (!this.IsVisible)
                {
                    (ChartGridModule as Weldalio.Sdk.IQuotationChartSet).change_page("TREND");
                }
            }
        }
        #endregion

        static double label_height = 20;
        /// <summary>
        /// The selected item is assumed to be a TabItemAnimation when the header name is checked.
        /// </summary>
        void OnBottomTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            TabItem item = tc.SelectedItem as TabItem;
            if (tc.SelectedItem != null && tc.SelectedItem is TabItem)
            {
                // When the chips tab is selected and visible, the chips widget is shown and its
                // width is set to the current width of tape_grid.
                if ((item as TabItemAnimation).GetHeaderName() == "筹码" && ChipsItem.Visibility == Visibility.Visible)
                {
                    ChipsDistribution_Widget.Visibility = Visibility.Visible;
                    ChipsDistribution_Widget.Width = tape_grid.ActualWidth;
                }
                // The same mouse-over and source checks as in the appendix handler keep
                // programmatic changes out of the click counts.
                if ((item != null) && (item.IsMouseOver)
                    && (e.Source is TabControl))
                {
                    //统计点击量
                    string str = string.Empty;
                    if (item.Header is DependencyObject)
                    {
                        // The null-conditional means a header without a TextBlock yields null, and
                        // nothing is reported.
                        str = Helpers.find_visual_children<TextBlock>(item.Header as DependencyObject).FirstOrDefault()?.Text;
                    }
                    if (!string.IsNullOrEmpty(str))
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.clicked, BratenorBurying.default_type, str);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the visibility change it is attached to onto the chips tab. When that becomes
        /// hidden, right_container goes back to its first item.
        /// </summary>
        private void OnChipsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)(e.NewValue))
            {
                ChipsItem.SetValue(UIElement.VisibilityProperty, System.Windows.Visibility.Visible);
            }
            else
            {
                ChipsItem.SetValue(UIElement.VisibilityProperty, System.Windows.Visibility.Collapsed);

                right_container.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Only acts when the research, industry and related tabs are all collapsed and the last
        /// accepted security is a bond or a fund. It then focuses the info tab and forces both the
        /// tab and its Widget content visible.
        /// </summary>
        private void OnInfoTabMouseDown(object s, MouseButtonEventArgs e)
        {
            if (info_YanBao.Visibility == Visibility.Collapsed && info_industry_tag.Visibility == Visibility.Collapsed
                && relative_quotation_tag.Visibility == Visibility.Collapsed)
            {
                if (pre_args.new_security.market.IsOneofBonds || pre_args.new_security.market.IsOneOfFund)
                {
                    info_tag.Focus();
                    info_tag.Visibility = Visibility.Visible;
                    (info_tag.Content as Widget).Visibility = Visibility.Visible;
                }
            }
        }
        private void OnBottomContainerSizeChanged(object sender2, SizeChangedEventArgs e2)
        {
            // Compares the assigned Height, not ActualHeight. It acts only when the height changed
            // and the strip is below 30, hiding every overlay so none floats over the shrunken
            // strip.
            if (BottomContainer.Height < 30 && e2.HeightChanged)
            {
                if (info_box != null)
                {
                    info_box.Visibility = Visibility.Hidden;
                }
                if (stub_relative_label != null)
                {
                    stub_relative_label.block_list.Visibility = Visibility.Hidden;
                    stub_relative_label.stock_list.Visibility = Visibility.Hidden;
                }
                if (aiSillarity != null)
                {
                    aiSillarity.Visibility = Visibility.Hidden;
                    aiSillarity.stock_list.Visibility = Visibility.Hidden;
                    aiSillarity.block_list.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// When the tag becomes visible, info_box is shown again. When it becomes hidden, tab_index
        /// is reset to 0.
        /// </summary>
        private void OnInfoTagVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)(e.NewValue))
            {
                if (info_box != null)
                {
                    info_box.Visibility = Visibility.Visible;
                }
            }
            else
            {
                tab_index = 0;
            }
        }

        /// <summary>
        /// Same pattern as the info tag: the related panel is shown when the tag becomes visible,
        /// and tab_index is reset to 0 when it hides.
        /// </summary>
        private void OnRelativeTagVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)(e.NewValue))
            {
                if (stub_relative_label != null)
                {
                    stub_relative_label.Visibility = Visibility.Visible;
                }
            }
            else
            {
                tab_index = 0;
            }
        } 
    }

}
