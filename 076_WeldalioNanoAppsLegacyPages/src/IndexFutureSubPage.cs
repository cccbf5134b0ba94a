/*
 * Builds an index-futures quotation sub-page with a chart group over a collapsible news tab
 * container. A right column holds a header over a bid/ask board, followed by a position widget and
 * a trading-history widget. The constructor fills the base-class fields right_layouter,
 * bottom_layouter and BottomContainer, which the keyboard and font handlers reuse. A keyboard pick
 * updates the security, changes the page, updates the warning controller and repairs the bottom
 * tab selection. ShowSecurityTip chooses at most one operation tip for CME realtime markets. The
 * choice depends on the account's realtime rights, the trial state and boolean flags stored in
 * personal_center, which are re-armed when the due time changes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.CMEBusiness;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.NanoApps.LegacyPages
{
    public class IndexFutureSubPage : QuotationSubPage, ISubPageHandlers, IWeekEventFont
    {
        Widget brief_board;

        /// <summary>The chart grid the CME tips point at.</summary>
        private Widget _mainChartGroup => ChartGridModule;

        public IndexFutureSubPage(string Key)
        {
            this.page_name = Key;
            FuturesLayout layout = MakeRootLayouter();
            layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout child_0 = layout.ChildCell_0;
            this.right_layouter = layout.ChildCell_1;
            // This value is replaced at once by InitRightWidh at the end of the constructor, which
            // sets 350 or 402.
            right_layouter.Width = 252;

            child_0.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout child_0_0 = child_0.ChildCell_0;
            this.bottom_layouter = child_0.ChildCell_1;
            child_0_0.SetContent(MakeChargroup());
            this.BottomContainer = MakeBottomContainer();
            this.bottom_layouter.SetContent(BottomContainer);
            // Places the inherited btn_lgt control on the right side of the bottom container's tab
            // strip.
            BottomContainer.AddRightControl(btn_lgt);

            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            FuturesLayout child_1_0 = right_layouter.ChildCell_0;
            FuturesLayout child_1_1 = right_layouter.ChildCell_1;

            // The top-right cell is not split further, and the header and bid/ask board share one
            // DockPanel.
            child_1_0.SetContent(GetIndexRightTopBoard(Key));

            child_1_1.SetContent(MakeRightBottomWidget());
            this.Child = layout;

            InitRightWidh();
        }

        private DockPanel GetIndexRightTopBoard(string key)
        {
            DockPanel panel = new DockPanel();
            
            // The bid/ask board is added first, docked to the bottom, and the header is added
            // after it, docked to the top.
            var univrsal_view = MakeBidAskBoard(key);

            panel.AddChild(univrsal_view, Dock.Bottom);

            var secheader = MakeHeader(key);
            panel.AddChild(secheader, Dock.Top);

            return panel;
        }

        private Widget MakeBidAskBoard(string key)
        {
            Widget univrsal_view = ModuleHost.CreateWidget(WidgetKeys.BidAskBoard);
            (univrsal_view as ISetFields).SetFields(key);
            univrsal_view.CastGroup = WidgetGroups.InLayout;

            return univrsal_view;
        }
        //图形指标
        public override TrendComponentTypes TrendComponentTypes
        {
            get { return TrendComponentTypes.VarietyWithoutLine; }
            set { base.TrendComponentTypes = value; }
        }

        public override CandleComponentTypes CandleComponentTypes
        {
            get { return CandleComponentTypes.VarietyWithoutLine; }
            set { base.CandleComponentTypes = value; }
        }
        private Widget MakeChargroup()
        {
            // The indicators are read for page_name, so the constructor must set page_name before
            // calling this.
            this.TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            this.CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            var chart_control =MakeChartContainer();
            return chart_control;
        }
        private WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer()
            {
                Height = 179,
                TabItemMinWidth = 50,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0),
            };

            // The collapse behaviour is attached before the news tab is added.
            AddCollapseBottomBehavor(appendix_tab);

            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            info_box.CastGroup = WidgetGroups.InLayout;

            TabItem tab_item = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            tab_item.Content = info_box;
            tab_item.Name = "资讯";
            appendix_tab.AddItem(tab_item);

            
            tab_item.PreviewMouseDown += (sender, e) =>
            {
                // Runs on preview, before the tab handles the click, so set_tag_height acts before
                // the selection changes.
                set_tag_height(appendix_tab);
            };

            tab_item.IsVisibleChanged += (sender, e) =>
            {
                // Hiding the tab resets the inherited tab_index to 0, and showing it makes the
                // news box visible again.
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

        private DockPanel MakeRightBottomWidget()
        {
            DockPanel panel = new DockPanel();

            // brief_board holds the position widget here.
            brief_board = ModuleHost.CreateWidget(WidgetKeys.FuturePosition);
            brief_board.CastGroup = WidgetGroups.InLayout;

            var child_1 = ModuleHost.CreateWidget(WidgetKeys.IndexFutrueTradingHistory);
            child_1.CastGroup = WidgetGroups.InLayout;
            // Only a top border is drawn, which separates the history from the position widget
            // above it.
            child_1.BorderThickness = new Thickness(0, 1, 0, 0);

            // Both widgets dock to the top in order, so the position widget sits above the trading
            // history.
            panel.AddChild(brief_board, Dock.Top);
            panel.AddChild(child_1, Dock.Top);

            return panel;
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var ret_value = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            // A null or bad security leaves the page, the security and pre_args unchanged.
            if (Security.IsNullOrBad(ret_value))
            {
                return;
            }
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            security = ret_value;
            ChangePage(pre_args);
            //更新预警和预警列表的证券信息
            WarnController.Instance.Security = ret_value;
            // When no tab is selected, the first visible tab is chosen. If none is visible, index
            // 0 is forced.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (var nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }

                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }
            // When the tab content is not visible and the height is exactly 26, the selection made
            // above is undone to -1.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
        }

        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            InitRightWidh();
        }

        void InitRightWidh()
        {
            if (right_layouter != null)
            {
                // IsBiggest gives 402, and every other font setting gives 350.
                right_layouter.Width = Theme.Fonts.IsBiggest ? 402 : 350;
            }
        }

        protected override async Task ShowSecurityTip()
        {
            // Any current tip is hidden first, so a tip from an earlier security does not stay up
            // when the conditions below fail.
            CMEOperationTip.HideTip();
            if (!Security.IsNullOrBad(_security)
                && _security.Market.IsCMERealtimeMarket()
                && this.IsVisible)
            {
                // Each market is mapped to its own rights check: UCTF uses IsCBOTRealtime, UNXF
                // uses IsNYMEXRealtime, UCXF uses IsCOMEXRealtime and UMEF uses IsCMERealtime. Any
                // other market counts as not realtime.
                var isCMERealTimeUser = security.Market.Equals(Markets.UCTF) ? AuthTokenExtension.IsCBOTRealtime(NewProtocol.CurrentToken.AuthPassport) :
                                       security.Market.Equals(Markets.UNXF) ? AuthTokenExtension.IsNYMEXRealtime(NewProtocol.CurrentToken.AuthPassport) :
                                       security.Market.Equals(Markets.UCXF) ? AuthTokenExtension.IsCOMEXRealtime(NewProtocol.CurrentToken.AuthPassport) :
                                       (security.Market.Equals(Markets.UMEF) ? NewProtocol.CurrentToken.AuthPassport.IsCMERealtime() : false);
                if (isCMERealTimeUser)
                {
                    // The left time is refreshed before the left days and due time are read, so
                    // both values come from the same update.
                    await CMEAccess.Instance.UpdateCMELeftTime();
                    var leftdays = CMEAccess.Instance.GetLeftDays(_security.Market);
                    var due_time = CMEAccess.Instance.GetDueTime(_security.Market);
                    if (!string.IsNullOrEmpty(due_time))
                    {
                        var localdue = personal_center.instance.GetValue(CMEAccess.Instance.CME_DUE_TIME_CONFIGKEY_DIC[security.Market]);
                        // When the server's due time differs from the stored one, the due flag and
                        // the 7-day flag are set back to "true" and the new due time is stored. A
                        // changed due time therefore lets these tips show again.
                        if (localdue != due_time)
                        {
                            personal_center.instance.SetValue(CMEAccess.Instance.CME_DUE_CONFIGKEY_DIC[security.Market], "true");
                            personal_center.instance.SetValue(CMEAccess.Instance.CME_LEFT7DAYS_CONFIGKEY_DIC[security.Market], "true");
                            personal_center.instance.SetValue(CMEAccess.Instance.CME_DUE_TIME_CONFIGKEY_DIC[security.Market], due_time);
                        }
                    }
                    // leftdays is nullable. A null value makes the lifted comparison false, so no
                    // reminder is shown.
                    if (leftdays < 8)
                    {
                        if (personal_center.instance.GetBoolValue(CMEAccess.Instance.CME_LEFT7DAYS_CONFIGKEY_DIC[security.Market]))
                        {
                            // Negative days are clamped to 0. For example, -2 gives the text "0天",
                            // and 3 stays 3. The same key that gates the tip is also passed to it.
                            leftdays = Math.Max(0 ,leftdays.Value);
                            CMEOperationTip.StockPageOperationTip(_mainChartGroup,security, "WeldalioPCXufei", "CME.ImmediateRenewal",
                              null, Languages.GetCurrentLanguageText($"实时行情权限，仅剩{(int)leftdays.Value}天到期！"),
                              $"芝商所权益仅剩{(int)leftdays.Value}天到期",
                              "立即续费",
                              CMEAccess.Instance.CME_LEFT7DAYS_CONFIGKEY_DIC[security.Market], TipIconType.Important);
                        }
                    }
                }
                else
                {
                    // Users without realtime rights get a tip based on their trial state. Any
                    // state other than the two handled below shows nothing.
                    var trialed_type = await CMEAccess.Instance.IsTrialedFreeCMEAccessAsync();
                    if (trialed_type == CMETrialType.NotTrialedYet)
                    {
                        // The free-trial tip uses a fixed flag key that is shared by all markets.
                        if (personal_center.instance.GetBoolValue("CME/CME_TRIAL_STOCK"))
                        {
                            CMEOperationTip.StockPageOperationTip(_mainChartGroup,security, "WeldalioPCfree", "CME.TrialClaimImmediate",
                                "CME.TrialTip", null,
                                "芝商所权益免费领取",
                                "立即领取",
                                "CME/CME_TRIAL_STOCK", TipIconType.Gift);
                        }
                    }
                    else if (trialed_type == CMETrialType.AlreadyTrialedAndInValid)
                    {
                        // The expiry tip is gated by the per-market due flag, which the realtime
                        // branch above re-arms when the due time changes.
                        if (personal_center.instance.GetBoolValue(CMEAccess.Instance.CME_DUE_CONFIGKEY_DIC[security.Market]))
                        {
                            CMEOperationTip.StockPageOperationTip(_mainChartGroup,security, "WeldalioPCfree", "CME.ImmediateRenewal",
                                "CME.Expire", null,
                                "芝商所权益已到期",
                                "立即续费",
                                CMEAccess.Instance.CME_DUE_CONFIGKEY_DIC[security.Market]
                                , TipIconType.Important);
                        }
                    }
                }
            }
        }
    }
}
