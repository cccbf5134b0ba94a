using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.Widgets.BidAskBoard;
using operaType = Module.BidAskBoard.operaType;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The new bid/ask board's members that its other parts call: its constructor (the
    /// parts that its fields name, the analysis rows' controls, the timers, the menus' states), the limit state
    /// of the levels (change_status_self, after 108's NewBidAskBoardWidget, on this board's analysis rows), the
    /// commission bar and the level changes (as 108's NewBidAskBoardWidget draws them), and what the full-speed
    /// side hands on from a level's marker.
    /// </summary>
    public partial class NewBidAskBoardMTPlugin : IFullSpeedBoardOwner
    {
        public NewBidAskBoardMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "")
            : base(pluginDirector, pluginGuid)
        {
            main_panel = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Stretch };
            ask_panel = new DockPanel { Name = "AskPanel", Visibility = Visibility.Visible };
            bid_panel = new DockPanel { Name = "bidPanel", Visibility = Visibility.Visible };
            ShirinkPanel = new DockPanel { Name = "ShirinkPanel", Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center };
            BidShirinkPanel = new DockPanel { Name = "BidShirinkPanel", Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center };
            Shrink_LeftImage = new Label();
            BidShrink_LeftImage = new Label();
            ask_LeftImage = new Label { Visibility = Visibility.Collapsed };
            bid_LeftImage = new Label { Visibility = Visibility.Collapsed };
            commission_line = new DockPanel { LastChildFill = false };
            ask_line = new Polygon();
            bid_line = new Polygon();
            Level2CountLab = new Label();
            Level2Dock = new DockPanel();
            WTMXBtn = new Button();
            map_id_to_label_struct = new Dictionary<Field, new_label_with_layout>();
            map_id_to_sign_panel = new Dictionary<Field, BidAskSignPanel>();
            map_id_to_rectanges = new Dictionary<Field, Label>();
            _shrinkLabels = new List<Label>();

            // The limit-up queue rows: the order ahead of the user's own, the queue drawn from its orders, the unit.
            _delegateInfoModel = new DelegateInfoViewModel();
            _delegateInfo = new DelegateInfo();
            _delegateInfo.BindViewModel(_delegateInfoModel);
            _queueModel = new QueueDisplayModel();
            _queue = new QueueDisplay();
            _queue.BindViewModel(_queueModel);
            _tip = new TextBlock { Text = "单位：手" };
            _tip.SetForegroundKey(BrushKeys.Gray6);
            _tip.SetFontSizeKey(FontKeys.Smaller);

            QuickTip = new BidQuickTip();
            fullSpeedAsk.BidAskBoard = this;
            fullSpeedAsk.IndexSorting = Index_sorting.discending;
            fullSpeedBid.BidAskBoard = this;
            fullSpeedBid.IndexSorting = Index_sorting.ascending;

            // The folded sides as the user left them ("TRUE" saved by the setters); set on the fields so that
            // no request goes out before a security is set.
            _isAskShinkPanelVisible = personal_center.instance.GetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey").ToUpper() == "TRUE";
            _isBidShinkPanelVisible = personal_center.instance.GetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey").ToUpper() == "TRUE";

            _iwencai_timer.Interval = 2000;
            _iwencai_timer.Elapsed += TimerIwencaiDoTryEventHandler;
            _timer.Interval = 8000;
            _timer.Elapsed += _timer_elapsed;
            _timer_Result.Interval = 30000;
            _timer_Result.Elapsed += _timer_Result_elapsed;
            _timer_delegate.Interval = 5000;
            _timer_delegate.Elapsed += _timer_delegate_Elapsed;

            DetailMenuItem.IsChecked = ShowQueueDetailsKey;
            show_money_item.IsChecked = ShowMoney;
            ShowDelegateQueueItem.IsChecked = ShowDelegateQueue;
            five_count_item.IsChecked = ShowCount == ShowCountMode.Five;
            ten_count_item.IsChecked = ShowCount == ShowCountMode.Ten;
            n_count_item.IsChecked = ShowCount == ShowCountMode.Full;
            UpdateOrAddLimitupQueue(PluginGuid, ShowDelegateQueue);

            MTPluginContent = CreateDefaultLayout();
            Unloaded += NewBidAskBoardMTPlugin_Unloaded;
        }

        #region full-speed markers

        /// <summary>A full-speed level's marker was pressed (its queue detail is to show).</summary>
        public bool IfShowEllipse { get; set; }

        /// <summary>Where the marker was pressed, in the board's window: the detail opens there.</summary>
        public double MouselocateX { get; set; }

        public double MouselocateY { get; set; }

        private Security _markerSecurity;

        /// <summary>The security whose level the next marker detail shows.</summary>
        public void TransferTitleEvent(Security security)
        {
            _markerSecurity = security;
        }

        /// <summary>A full-speed level's marker: its orders show at the pressed point (FullSpeedBoard.ShowMarkerDetail).</summary>
        public void TransferEvent(object[] context)
        {
            if (IfShowEllipse && FullSpeedBoard.ShowMarkerDetail(this, fullSpeedAsk, _markerSecurity ?? Security, context, new Point(MouselocateX, MouselocateY)))
            {
                IfShowEllipse = false;
            }
        }

        IFullSpeedQuickTip IFullSpeedBoardOwner.GetQuickTip() => GetQuickTip();

        #endregion

        /// <summary>
        /// The limit state of the levels (Shanghai and Shenzhen A shares): at the upper limit with no ask, the
        /// limit-up rows (the bid's sealed order, its money, its share of the day's volume and of the outstanding
        /// shares, what traded at the limit, the limit state and its reason); at the lower limit with no bid, the
        /// limit-down rows from the ask. A security marked "H" shows none. Otherwise both sides show unfolded.
        /// </summary>
        private async Task change_status_self(Dictionary<Field, object> dic)
        {
            dic.TryGetValue(QuoteFields.latest, out object latest);
            dic.TryGetValue(QuoteFields.upperlim, out object limtUpper);
            dic.TryGetValue(QuoteFields.lowerlim, out object limtLower);
            dic.TryGetValue(QuoteFields.ask_count_1, out object ask_count_1);
            dic.TryGetValue(QuoteFields.ask_price_1, out object ask_price_1);
            dic.TryGetValue(QuoteFields.bid_price_1, out object bid_price_1);
            dic.TryGetValue(QuoteFields.bid_count_1, out object bid_count_1);
            dic.TryGetValue(QuoteFields.outstanding_shares, out object outstanding_shares);
            dic.TryGetValue(QuoteFields.transaction_volume, out object transaction_volume);

            if (!latest.IsBad() && !limtUpper.IsBad() && !limtLower.IsBad() && Security.Market.IsOneOfShanghaiShenzhenStockA())
            {
                string brand = StopBrandStr ?? string.Empty;
                string trend = brand.Length >= 2 ? brand.Substring(0, 1) : string.Empty;
                if (trend != "H")
                {
                    if (latest.ValueAsDouble() >= limtUpper.ValueAsDouble() && (ask_price_1.IsBad() || ask_price_1.ValueAsDouble() == 0))
                    {
                        await fill_limit_analysis(LimitUpAnalysis, bid_count_1, limtUpper, transaction_volume, outstanding_shares, IsAskShinkPanelVisible, "涨停原因类别");
                        await Dispatcher.BeginInvoke(new Action(() => UpdateAskShinkPanelVisibility(true)));
                        return;
                    }
                    if (latest.ValueAsDouble() <= limtLower.ValueAsDouble() && (bid_price_1.IsBad() || bid_price_1.ValueAsDouble() == 0))
                    {
                        await fill_limit_analysis(LimitDownAnalysis, ask_count_1, limtLower, transaction_volume, outstanding_shares, IsBidShinkPanelVisible, "跌停原因类型");
                        await Dispatcher.BeginInvoke(new Action(() => UpdateAskShinkPanelVisibility(false)));
                        return;
                    }
                }
            }
            await Dispatcher.BeginInvoke(new Action(ControlPanelVisible));
        }

        private async Task fill_limit_analysis(Dictionary<LimitAnalysisType, TradingAnalysis> rows, object sealed_count, object limit_price,
            object transaction_volume, object outstanding_shares, bool folded, string reason_text)
        {
            string traded_at_limit = null;
            // What traded at the limit price is asked only while is_in_trade is set (the 8 s timer sets it) and
            // the side is folded to its analysis.
            if (is_in_trade && folded)
            {
                var reply = new PriceVolumeStatusReplyData(await NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(_security,
                    new QuoteField[] { QuoteFields.date_time, QuoteFields.transaction_volume, QuoteFields.out_volume, QuoteFields.transaction_count }));
                var at_limit = QueryRealyVolumeData(reply, QuoteFields.latest, limit_price);
                traded_at_limit = at_limit != null && at_limit.TryGetValue(QuoteFields.transaction_volume, out var volume)
                    ? money_text(CalSpecificValue(volume, limit_price, operaType.times)) : "--";
                is_in_trade = false;
            }
            string sealed_money = money_text(CalSpecificValue(sealed_count, limit_price, operaType.times));
            string by_volume = percent_text(CalSpecificValue(sealed_count, transaction_volume, operaType.divide));
            string by_outstanding = percent_text(CalSpecificValue(sealed_count, outstanding_shares, operaType.divide));
            string state = rows.ContainsKey(LimitAnalysisType.LimitState) ? await GetLimitUpState(_security) : null;
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                rows[LimitAnalysisType.LimitBlockAmount].Content = sealed_money;
                rows[LimitAnalysisType.LimitTradingVolume].Content = by_volume;
                rows[LimitAnalysisType.LimitTradingRatio].Content = by_outstanding;
                if (traded_at_limit != null)
                {
                    rows[LimitAnalysisType.LimitTradingAmount].Content = traded_at_limit;
                }
                if (state != null)
                {
                    rows[LimitAnalysisType.LimitState].Content = string.IsNullOrEmpty(state) ? "--" : state;
                }
            }));
            // The reason is asked once per 30 s (is_in_Result).
            if (is_in_Result)
            {
                await request_Iwencai_UpperOrLimitResult_distribution(reason_text);
                is_in_Result = false;
            }
        }

        private static string money_text(object value)
        {
            return value is double amount ? FieldTextConverter.Convert(FieldDataType.Amount, amount) : "--";
        }

        private static string percent_text(object value)
        {
            return value is double ratio ? (ratio * 100).ToString("F2") + "%" : "--";
        }

        /// <summary>
        /// The commission bar (委比) under the asks: the buy and sell totals (level 2: all the orders, else the
        /// shown levels) split its width, the sell side red on the left and the buy side green on the right.
        /// </summary>
        private void update_commission_line(Dictionary<Field, object> data)
        {
            int item_count = ask_list_box.Items.Count;
            double commissionBuy = 0;
            double commissionSell = 0;
            if (_key == "level2")
            {
                if (data.TryGetValue(QuoteFields.all_sell_count, out var sellCountValue))
                {
                    commissionSell = sellCountValue.ValueAsDouble();
                    if (double.IsNaN(commissionSell))
                        commissionSell = 0;
                }
                if (data.TryGetValue(QuoteFields.all_buy_count, out var buyCountValue))
                {
                    commissionBuy = buyCountValue.ValueAsDouble();
                    if (double.IsNaN(commissionBuy))
                        commissionBuy = 0;
                }
            }
            else
            {
                for (uint i = 0; i < item_count; ++i)
                {
                    commissionBuy += get_field_value(BidAskConstDefine.bid_count_filed_id[i]);
                    commissionSell += get_field_value(BidAskConstDefine.ask_count_filed_id[i]);
                }
            }

            double sell_width = commissionBuy == commissionSell ? ActualWidth / 2 : commissionBuy / (commissionSell + commissionBuy) * ActualWidth;
            double buy_width = commissionBuy == commissionSell ? ActualWidth / 2 : commissionSell / (commissionSell + commissionBuy) * ActualWidth;
            if (commission_line.IsMouseOver)
            {
                ask_line.Fill = Theme.Brushes[BrushKeys.DataRise];
                bid_line.Fill = Theme.Brushes[BrushKeys.DataFall];
            }
            else
            {
                ask_line.Fill = Theme.Brushes[BrushKeys.Red4];
                bid_line.Fill = Theme.Brushes[BrushKeys.Green4];
            }
            ask_line.HorizontalAlignment = HorizontalAlignment.Left;
            bid_line.HorizontalAlignment = HorizontalAlignment.Right;
            if (sell_width != 0 && buy_width != 0)
            {
                ask_line.Points = getPointCollection(0, handlewidth(sell_width) - 1);
                bid_line.Points = getPointCollection(1, handlewidth(buy_width) - 1);
            }
            else if (sell_width == 0)
            {
                ask_line.Points = getPointCollection(3, 0);
                bid_line.Points = getPointCollection(2, ActualWidth);
            }
            else if (buy_width == 0)
            {
                ask_line.Points = getPointCollection(2, ActualWidth);
                bid_line.Points = getPointCollection(3, 0);
            }
            // The polygons and the mouse handlers are attached on the first update only.
            if (commission_line.Children.Count == 0)
            {
                commission_line.AddChild(ask_line, Dock.Left);
                commission_line.AddChild(bid_line, Dock.Right);
                commission_line.MouseEnter += Commission_line_MouseEnter;
                commission_line.MouseLeave += Commission_line_MouseLeave;
            }
        }

        /// <summary>
        /// One side's levels: the large-order marker beside each level (over 20,000 shares while the queue details
        /// are on, gray for a level with no valid price), then the change of each level's volume against the last
        /// snapshot at the same price (300 before and 500 now gives +200; NaN clears the level's change).
        /// </summary>
        private void BuySellCount(int bid_ask_board_item_count, Dictionary<Field, object> data, QuoteField[] count_filed_id, QuoteField[] price_filed_id,
            string color, Dictionary<double, double> map_price_to_volume, Dictionary<int, double> map_index_to_diff, int count_find_failed)
        {
            for (var i = 0; i < bid_ask_board_item_count; i++)
            {
                if (data.TryGetValue(count_filed_id[i], out var count_value) && data.TryGetValue(price_filed_id[i], out var price_value))
                {
                    if (count_value.IsBad() && price_value.IsBad())
                    {
                        continue;
                    }
                    var count = count_value.ValueAsDouble();
                    var price = price_value.ValueAsDouble();
                    if (map_id_to_rectanges.TryGetValue(count_filed_id[i], out var holder) && holder.Content is WeldalioRoundButton button)
                    {
                        bool item_show = !ShowQueueDetailsKey || count > 20000;
                        if (ShowQueueDetailsKey && item_show && !double.IsNaN(price))
                        {
                            button.Background = Theme.Brushes[color];
                            button.Visibility = Visibility.Visible;
                        }
                        else if (ShowQueueDetailsKey)
                        {
                            button.Background = Theme.Brushes[BrushKeys.Gray4];
                            button.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            button.Visibility = Visibility.Hidden;
                        }
                        if ((count <= 0 || price <= 0) && ShowQueueDetailsKey) button.Visibility = Visibility.Hidden;
                        if (!double.IsNaN(price))
                        {
                            button.Tag = price;
                        }
                        else
                        {
                            button.Tag = null;
                            button.Visibility = Visibility.Hidden;
                        }
                    }
                    if (count > 0.0 && price > 0.0)
                    {
                        if (!map_price_to_volume.TryGetValue(price, out var last_num) || !(last_num > 0))
                        {
                            continue;
                        }
                        var diff = count - last_num;
                        if (diff != 0.0)
                        {
                            map_index_to_diff[i] = diff;
                        }
                        continue;
                    }
                    map_index_to_diff[i] = double.NaN;
                }
                count_find_failed++;
            }
        }
    }
}
