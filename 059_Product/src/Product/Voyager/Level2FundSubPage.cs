/*
 * Drives a fund quotation sub page. It holds per-kind field lists for the brief board, builds the
 * brief-board status container and a right-bottom quote widget, and supplies the button that steps
 * the right-hand panels through their states. When the keyboard elf picks a new security, the
 * handler skips bad and repeated picks and refreshes the fund fields. It also relabels the
 * industry news tab from an industry lookup and settles the bottom tab selection. Each click on
 * the right-panel button also reaches the chart title bar command, an action record and the saved
 * layout state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using static Weldalio.Sdk.FieldIds;

namespace Product.Voyager
{
    public partial class Level2FundSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventListenerNode
    {
        static double label_height = 20;

        RecursiveLayouter middle_right_layouter;
        Widget bid_ask_board;
        public Widget transaction_history_nav;
        WidgetContainer transaction_container;
        WidgetContainer bid_ask_container;

        WidgetContainer right_container;
        readonly releted_page stub_relative_label;

        TabItemAnimation bid_ask_rank_tag;
        TabItemAnimation awkwardness_vote_tag;
        TabItemAnimation info_tag;
        /// <summary>
        /// Created in create_status_board from SecurityBrief, not from the board module the other
        /// sub pages use.
        /// </summary>
        Widget brief_board;


        /// <summary>
        /// This is the widest field set: it holds every field of the EFT list plus CircleType,
        /// TyperNum, ServiceCode, Sharedate, Sharedpr, the three LatePureDate fields and Turn.
        /// </summary>
        private readonly List<Field> RealTimeFundFields = new List<Field>()
            {
                UploadState,
                Website,
                Fcode,
                FDurTypeDesc,
                ManName,
                NAV,
                FcodeDesc,
                FDurType,
                OperationTime,
                ManID,
                Sigdat,
                Instrtor,
                InvestVar,
                RiskDegree,
                FIStype,
                Coordagent,
                Comcode,
                RtInAmount,
                CircleType,
                TyperNum,
                ServiceCode,
                Shcode,
                InvestAdvImages,
                Sharedate,
                Sharedpr,
                LatePureDate180 ,
                LatePureDate360 , 
                LatePureDate90 ,
                BnchMark ,
                InvestScope ,
                RealTimePrice, PriceChgRatio, Turn,  Volume, Amount, BuyPrice, BuyAmount, SellPrice, SellAmount
        };
        /// <summary>
        /// Thirty fields in their own order; the Lofs list below repeats them and adds Turn,
        /// Synstatus and ReleInd.
        /// </summary>
        List<Field> RealTimeFundEFTFields = new List<Field>()
            {
                UploadState,
                Website,
                FIStype,
                ManName,
                NAV,
                ManID,
                Sigdat,
                RiskDegree,
                InvestVar,
                Coordagent,
                Comcode,
                FDurType,
                RtInAmount,
                OperationTime,
                Instrtor,
                InvestScope,
                Shcode,
                InvestAdvImages,
                FDurTypeDesc,
                BnchMark,
                Volume,
                Fcode,
                FcodeDesc,
                RealTimePrice,
                PriceChgRatio,
                Amount,
                BuyPrice,
                BuyAmount,
                SellPrice,
                SellAmount};
        List<Field> RealTimeFundLofsFields = new List<Field>()
            {
                UploadState,
                Website,
                FIStype,
                ManName,
                NAV,
                ManID,
                Sigdat,
                RiskDegree,
                InvestVar,
                Coordagent,
                Comcode,
                FDurType,
                RtInAmount,
                OperationTime,
                Instrtor,
                InvestScope,
                Shcode,
                InvestAdvImages,
                FDurTypeDesc,
                BnchMark,
                Fcode,
                FcodeDesc,
                RealTimePrice,
                PriceChgRatio,
                Turn,
                Synstatus,
                ReleInd,
                Volume,
                Amount,
                BuyPrice,
                BuyAmount,
                SellPrice,
                SellAmount
        };

        List<LabelConfig> RealTimeFundConfig;
        List<LabelConfig> RealTimeFundEFTConfig;
        List<LabelConfig> RealTimeFundLofsConfig;

        /// <summary>
        /// 键盘精灵的参数
        /// </summary>
        KeyboardElfResultCastArgs pre_args;

        /// <summary>
        /// 上一次切换到的证券，用于避免重复处理同一证券
        /// </summary>
        Security oldSecurity;

        public ISecurityCastable default_castor { get; set; }


        /// <summary>
        /// 创建右下方的报价组件
        /// </summary>
        /// <returns></returns>
        private Level2RightBottomWidget MakeGrid2RightBottomWidget()
        {
            // The widget joins the InLayout cast group, the same group the status board widgets
            // use.
            var test = new Level2RightBottomWidget
            {
                CastGroup = WidgetGroups.InLayout
            };

            return test;
         
        }

        /// <summary>
        /// 信息快约收缩按钮
        /// </summary>
        /// <returns></returns>
        public override Label MakeControlButton_RightPanel()
        {
            Label button;
            // The two theme keys are passed in swapped order depending on whether right_grid is
            // visible when the button is built.
            if (right_grid.Visibility == Visibility.Visible)
            {
                button = Theme.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");
            }
            else
            {
                button = Theme.MakeBoolStatusLabel("DrawingGroup.LeftPanel", "DrawingGroup.RightPanel");
            }
            button.MouseLeftButtonDown += (sender2, e2) =>
                  {
                      // Listeners are notified before any of the visibility changes below.
                      NotifyRightButtonChanged();

                      // Each click moves one step. From all visible, the first click hides
                      // tape_grid2 and the second hides tape_grid together with right_grid. The
                      // third finds right_grid collapsed and shows all three again.
                      if (right_grid.Visibility == Visibility.Collapsed)
                      {
                          tape_grid2.Visibility = Visibility.Visible;
                          tape_grid.Visibility = Visibility.Visible;
                          right_grid.Visibility = Visibility.Visible;

                      }
                      else if (tape_grid2.Visibility == Visibility.Visible)
                      {
                          tape_grid2.Visibility = Visibility.Collapsed;
                          // Only this step changes the label content, taking it from the label's
                          // Tag.
                          button.Content = button.Tag;
                      }
                      else if (tape_grid.Visibility == Visibility.Visible)
                      {
                          tape_grid.Visibility = Visibility.Collapsed;
                          right_grid.Visibility = Visibility.Collapsed;
                      }
                      else//上述状态都不满足则复位
                      {
                          // This is reached when right_grid shows but both tape grids are hidden;
                          // all three are made visible.
                          tape_grid.Visibility = Visibility.Visible;
                          tape_grid2.Visibility = Visibility.Visible;
                          right_grid.Visibility = Visibility.Visible;
                      }
                      // This runs after the visibility change, so the command receives the new
                      // right_grid state, with the main window as target.
                      ConsoleCommands.chart_titile_bar_command.command.Execute(right_grid.Visibility, Application.Current.MainWindow);

                      Bratenor.Current.SendAction("", "", "右侧收缩.content", Bratenor.input_mode_type.mouse, "");

                      // Saved as lowercase "true" or "false" under a path keyed by page_name,
                      // recording whether right_grid is visible after the click.
                      bool Rightmode_speical = right_grid.Visibility == Visibility.Visible ? true : false;
                      personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", Rightmode_speical.ToString().ToLower());

                  };
            button.Name = "ShowHideRight";
            return button;
        }

        /// <summary>
        /// 仅创建widget
        /// </summary>
        /// <returns></returns>
        WidgetContainer create_status_board()
        {

            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();
            brief_board.Padding = new Thickness(4, 0, 4, 0);

            // SetFundFields runs once brief_board exists; handled_keyboard_event calls it again
            // for each new security.
            SetFundFields();
            brief_board.CastGroup = WidgetGroups.InLayout;

            WidgetContainer container = new WidgetContainer(is_title_bar: true);
            container.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return container;
        }

        /// <summary>
        /// pre_args is stored before the repeat check. A repeated pick still updates it, but then
        /// returns before the TREND switch at the end.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)//防止信息快约重复访问历史证券
        {
            Security security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (security.IsBad)
            {
                return;
            }
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            // A pick equal to oldSecurity under == ends here and leaves the fields, tabs and
            // StockWarn untouched.
            if (oldSecurity == security)
            {
                return;
            }
            oldSecurity = security;
            this.security = security;
            SetFundFields();


            StockWarn.GetInstance.security = security;

            // A tab's name comes from the TabItemAnimation text block when its header is a Border,
            // else from the header's string form. Only names containing the industry-news label
            // are handled.
            foreach (var item in BottomContainer.Items)
            {
                var tab = item as TabItem;
                        string tabI_Name = "";
                        if (tab.Header is Border)
                        {
                    tabI_Name = (tab as TabItemAnimation).tb.Text;
                    }
                else
                {
                    tabI_Name = tab.Header.ToString();
                }
                // Contains, rather than equality, lets a header already renamed to the bracketed
                // form match again on later picks.
                if (tabI_Name.Contains("行业资讯"))
                {
                    bool isindustry = security.market.IsOneOf(
                        Markets.ShanghaiStockA,
                        Markets.ShenzhenStockA,
                        Markets.ShanghaiRisk,
                        Markets.QuitArrange);

                    // For securities outside the four listed markets the tab is deselected. That
                    // can leave SelectedIndex at -1, which the selection step below then fills.
                    if (!isindustry)
                    {
                        tab.IsSelected = false;
                    }
                    if (isindustry)//是沪深股市才设置行业号
                    {
                        var SecuArgs = new BlockServerRequestReleatedBlockIdArgs(new List<Security>
                        { security }, BlockServerFuncType.GetSecurityIndustry);
                        // The header text is set in the completion callback rather than in this
                        // handler, and sender1 is handed to GC_Timer_Instance at the start of that
                        // callback.
                        DataService.Current.Provider.SendRequest(SecuArgs).DoneUI(((sender1, e1) =>
                        {
                            string industry_header = ((dynamic)e1)._data;
                            GC_Timer_Instance.GetInstance().AddNewRequest(sender1);
                            if (!string.IsNullOrEmpty(industry_header))
                            {
                                // Industry names longer than six characters are cut to six, so an
                                // eight-character name keeps its first six inside the brackets. An
                                // empty or null result restores the plain label.
                                if (industry_header.Length > 6)
                                {
                                    industry_header = industry_header.Substring(0, 6);
                                }
                                (tab as TabItemAnimation).tb.Text = "行业资讯[" + industry_header + "]";
                            }
                            else
                            {
                                (tab as TabItemAnimation).tb.Text = "行业资讯";
                            }
                        }));
                    }
                }
            }
            // The bid-ask rank tab is made visible for every accepted pick.
            bid_ask_rank_tag.Visibility = Visibility.Visible;

            // With no tab selected, the first visible tab is chosen, or index 0 when none is
            // visible; for tabs [hidden, visible, visible] the second is picked.
            if (BottomContainer.SelectedIndex < 0)//从非基金页面切换过来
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
            // This runs after the selection step, so a container 26 high with no tab content shown
            // ends with no selection.
            if (!BottomContainer.IsTagContentVisible()
                && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
            // The chart set switches to TREND only for picks from these four sources, and only
            // while the page itself is not visible.
            if (pre_args.from_type == where_from_type.typed_all ||
               pre_args.from_type == where_from_type.email_js ||
               pre_args.from_type == where_from_type.shortcut ||
               pre_args.from_type == where_from_type.web)
            {
                if (!IsVisible) { (ChartGridModule as IQuotationChartSet).change_page("TREND"); }
            }
        }
    }

}
