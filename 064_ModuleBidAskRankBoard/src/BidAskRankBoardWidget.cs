/*
 * Shows the order queue at the first bid or ask level of one security. The display has a title row
 * with price, lots, order count and average, a queue-title row with the snapshot time and a
 * big-order summary, and a grid of per-order volumes. StartDataFeed requests the previous close
 * and first-level values, requests a rank snapshot, and subscribes to first-level pushes and rank
 * pushes. Replies arrive on the UI thread and pass through do_reply into OnUpdateTitle,
 * UpdatePrice and OnUpdateVolums, which share reply, preClose, FirstCount and FirstPrice;
 * StopDataFeed resets all four. In cache mode, rank snapshots build up in all_reply and the one
 * shown is picked by CurTime through a binary search.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;

namespace Module.BidAskRankBoard
{
    public class BidAskRankBoardWidget : Widget, ISecuritySettable, ISetFields, ITradeInterface
    {
        public Security _security = null;

        /// <summary>
        /// When true, rank data is kept as a whole history in all_reply and the snapshot drawn is
        /// chosen by CurTime; live rank pushes are appended to that history instead of being drawn.
        /// </summary>
        private Boolean _IsDataFromSuperTradeCache = false;
        StackPanel main_panel = new StackPanel { Orientation = Orientation.Vertical };
        string key = string.Empty;
        /// <summary>
        /// History of rank snapshots used in cache mode; TimeIndexSearch needs its list ordered by
        /// time, and on_push appends to its end.
        /// </summary>
        AllRankOrderReplyData all_reply = new AllRankOrderReplyData();
        DateTime _CurTime;
        /// <summary>
        /// First-level count and price fields for the chosen side; SetFields switches them to the
        /// ask side, and they are read when requests and subscriptions are built.
        /// </summary>
        public QuoteField CountField = QuoteField.bid_count_1;
        public QuoteField PriceField = QuoteField.bid_price_1;
        /// <summary>
        /// NaN until a first-level value arrives; ClearUI and the title code test for NaN to decide
        /// whether to show dashes.
        /// </summary>
        double FirstCount = double.NaN;
        double FirstPrice = double.NaN;
        /// <summary>
        /// Foreground and flash-background brush keys for queue volumes; the ask side swaps them
        /// for the fall brushes.
        /// </summary>
        string volumesKey = "Brush.Rise";
        string BigDefualtKey = "Brush.FlashRise";
        /// <summary>
        /// Height in pixels of one grid row; two rows are subtracted for the titles whenever a row
        /// count is derived from the widget height.
        /// </summary>
        int RowHeight = 25;

        Label Titlelabel = new Label { Padding = new Thickness(6, 1, 6, 0), HorizontalAlignment=HorizontalAlignment.Center, HorizontalContentAlignment=HorizontalAlignment.Center };
        Label WeituoTitlelabel = new Label { Padding = new Thickness(6, 1, 6, 0), HorizontalAlignment = HorizontalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
        RankPanel WeituoTitilePanel = new RankPanel { Height = 25 };
        RankPanel TitilePanel = new RankPanel { Height = 25 };
        List<RankPanel> RankPanles = new List<RankPanel>();

        /// <summary>
        /// Snapshot currently drawn; null means none, which keeps grid rows hidden on resize.
        /// OnUpdateTitle and OnUpdateVolums read this field, not only their argument.
        /// </summary>
        RankOrder_ReplyData reply;
        Level2RequestId requestid = Level2RequestId.bid_rank;

        Level2SubscribeId subscribeid = Level2SubscribeId.bid_rank;

        double preClose = double.NaN;

        Requestor RankRequstor;
        Requestor PrecolseRequstor;
        Subscriptor RankSubscriptor;
        Subscriptor GenericSubscriptor;

        /// <summary>
        /// The explicit interface member forwards to security, so the same change handling runs.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get { return _security; }
            set
            {
                // Setting the same instance does nothing, so the feed is not restarted.
                if (_security == value) return;
                _security = value;
                // In cache mode the old history and grid are dropped, and the first two title
                // slots show dashes until new data arrives.
                if (_IsDataFromSuperTradeCache)
                {
                    all_reply = new AllRankOrderReplyData();
                    ClearUI();
                    TitilePanel.SetData(0, "--", "Brush.Plain", "Brush.Transparent");
                    TitilePanel.SetData(1, "--", "Brush.SecurityName", "Brush.Transparent");
                }
                // The feed restarts only while the widget is visible; otherwise the new security
                // is used when the feed next starts.
                if(IsVisible)
                    RestartDataFeed();
            }
        }

        /// <summary>
        /// Changing the mode neither clears data nor restarts the feed; it affects the next
        /// request, push and security change.
        /// </summary>
        public Boolean IsDataFromSuperTradeCache
        {
            get
            {
                return _IsDataFromSuperTradeCache;
            }
            // The setter switches cache mode on or off.
            set
            {
                _IsDataFromSuperTradeCache = value;
            }
        }

        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            set
            {
                // Each assignment redraws the cached snapshot for the new time.
                _CurTime = value;
                UpdateCurTime();
            }
        }

        /// <summary>
        /// Grid rows are not built here; OnWidgetSizeChange creates them once the widget has a
        /// size. The title texts start on the buy side.
        /// </summary>
        public BidAskRankBoardWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            this.SizeChanged +=new SizeChangedEventHandler(OnWidgetSizeChange);
            Titlelabel.SetContentKey("BidAskRankBorad.Buyyi");
            WeituoTitlelabel.SetContentKey("BidAskRankBorad.WeiBuyQueue");
        }

        /// <summary>
        /// The queue-title panel is added before the count-title panel, and rank rows added later
        /// by the resize handler go below both.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            var layout = new WidgetLayout();
            main_panel.Children.Add(WeituoTitilePanel);
            main_panel.Children.Add(TitilePanel);
            TitilePanel.Children.Add(Titlelabel);
            WeituoTitilePanel.Children.Add(WeituoTitlelabel);
            WeituoTitlelabel.SetForegroundKey("Brush.SecurityName");

            layout.Content = main_panel;
            return layout;
		}

		/// <summary>
		/// Restarts the feed only for a two-character market text whose first occurrence in the
		/// security's market text starts at the second character.
		/// </summary>
		public override void MarketChanged(string market)
		{
			if (market.Length == 2 && !_security.IsBad)
			{
				if (_security.market.ToString().IndexOf(market) == 1)
				{
					RestartDataFeed();
				}
			}
		}

        /// <summary>
        /// 'AllBuy' changes only the request to the whole-list variant and keeps bid_rank for the
        /// subscription. 'sell' and 'AllSell' switch fields, brushes, titles and subscription to
        /// the ask side and differ only in the request id. Any other key keeps the bid defaults.
        /// Call it before StartDataFeed, because the ids and fields are read when requests and
        /// subscriptions are built.
        /// </summary>
        public void SetFields(string Key)
        {
            key = Key;
            if (Key == "AllBuy")
            {
                requestid = Level2RequestId.bid_rank_all;
            }
            else if (Key == "sell")
            {
                requestid = Level2RequestId.sell_rank;
                subscribeid = Level2SubscribeId.sell_rank;
                volumesKey = "Brush.Fall";
                BigDefualtKey = "Brush.FlashFall";
                Titlelabel.SetContentKey("BidAskRankBorad.Sellyi");
                WeituoTitlelabel.SetContentKey("BidAskRankBorad.WeiSellQueue");
                CountField = QuoteField.ask_count_1;
                PriceField = QuoteField.ask_price_1;
            }
            else if (Key == "AllSell")
            {
                requestid = Level2RequestId.sell_rank_all;
                subscribeid = Level2SubscribeId.sell_rank;
                volumesKey = "Brush.Fall";
                BigDefualtKey = "Brush.FlashFall";
                Titlelabel.SetContentKey("BidAskRankBorad.Sellyi");
                WeituoTitlelabel.SetContentKey("BidAskRankBorad.WeiSellQueue");
                CountField = QuoteField.ask_count_1;
                PriceField = QuoteField.ask_price_1;
            }
        }

        /// <summary>
        /// One-shot request for the previous close and the first-level count and price. Any pending
        /// earlier request is cancelled first so its reply cannot land.
        /// </summary>
        public void DoPreCLoseRequest()
        {
            var fields = new List<Field>{QuoteField.prev_close, CountField, PriceField};
            var args = new RealtimeRequestArgs(_security, fields);
            if (args.IsBad) return;
            PrecolseRequstor?.Cancel();
            PrecolseRequstor = DataService.Current.Provider.SendRequest(args);
            PrecolseRequstor.DoneUI((sender, e) =>
            {
                var replyData = e as RealtimeReplyData;
                // Empty replies, and replies without the current security, are ignored.
                if (replyData.data.Count <= 0)
                    return;
                if (replyData.data.ContainsKey(_security))
                {
                    var dictionary = replyData.data[_security];
                    if (dictionary.ContainsKey(QuoteField.prev_close))
                    {
                        // Once preClose arrives, the price is recolored against it.
                        dictionary[QuoteField.prev_close].TryValueAs(out preClose);
                        UpdatePrice();
                    }
                    bool isUpdate = false;
                    // A new count redraws the title only when there is no snapshot or the snapshot
                    // holds fewer records than its total, because the complete-queue branch of
                    // OnUpdateTitle does not use FirstCount.
                    if (dictionary.ContainsKey(CountField))
                    {
                        dictionary[CountField].TryValueAs(out FirstCount);
                        if (reply != null)
                        {
                            if (reply.GetRecord() != reply.Total)
                                isUpdate = true;
                        }
                        else
                            isUpdate = true;

                    }
                    if (dictionary.ContainsKey(PriceField))
                    {
                        dictionary[PriceField].TryValueAs(out FirstPrice);
                        isUpdate = true;
                    }
                    if(isUpdate)
                        OnUpdateTitle(reply);
                }
            });
        }

        /// <summary>
        /// Requests the rank snapshot for the chosen request id, cancelling any earlier request. In
        /// cache mode the reply is the whole history, stored in all_reply and drawn for CurTime;
        /// otherwise it goes through on_reply.
        /// </summary>
        public void DoLevel2Request()
        {
            if (_security.IsBad)
                return;
            var args = new Level2RequestArgs(requestid, _security);
            if (_IsDataFromSuperTradeCache)
            {
                RankRequstor?.Cancel();
                RankRequstor = DataService.Current.Provider.SendRequest(args);
                RankRequstor.DoneUI((sender, e) =>
                {
                    this.all_reply = e as AllRankOrderReplyData;
                    UpdateCurTime();
                });
            }
            else
            {
                RankRequstor?.Cancel();
                RankRequstor = DataService.Current.Provider.SendRequest(args);
                RankRequstor.DoneUI(on_reply);
            }
        }

        /// <summary>
        /// Binary search over data ordered by time. On an exact match it walks forward and returns
        /// the last index with that time; otherwise it returns the last index whose time is below
        /// key, or -1 when key precedes every entry. Example: with times 10, 20, 20, 30, key 20
        /// gives 2, key 25 gives 2 and key 5 gives -1.
        /// </summary>
        public int TimeIndexSearch(List<RankOrder_ReplyData> data, int startIndex, int endIndex, int key)
        {
            if (startIndex > endIndex)
            {
                return -1;
            }
            int low = startIndex;
            int high = endIndex;
            int mid = 0;
            while (low <= high)
            {
                mid = (low + high) / 2;

                if (key < data[mid].time)
                {
                    high = mid - 1;
                }
                else if (key > data[mid].time)
                {
                    low = mid + 1;
                }
                else
                {
                    // Equal times may repeat; the last one is taken, so the newest snapshot for
                    // that time is shown.
                    int last = mid;
                    while (last < data.Count - 1)
                    {
                        int next = last + 1;
                        if (next > data.Count - 1 || data[next].time != key)
                        {
                            break;
                        }

                        last = next;
                    }
                    return last;
                }
            }

            // After the loop, low is high + 1, so this returns high: the last entry before key, or
            // -1.
            return Math.Min(low, high);
        }

        /// <summary>
        /// Draws the cached snapshot at or before CurTime. A time in 1970 or earlier counts as
        /// unset and draws nothing.
        /// </summary>
        private void UpdateCurTime()
        {
            if (CurTime.Year <= 1970) return;
            var t = converter.to_timestamp(this.CurTime);
            if (all_reply != null && all_reply.list.Count > 0)//有挂单数据
            {
                int index = TimeIndexSearch(all_reply.list, 0, all_reply.list.Count - 1, (int)t);
                // A time before the first snapshot clears the grid and shows dashes instead of an
                // old snapshot.
                if (index >= 0)
                {
                    RankOrder_ReplyData rankOrderData = all_reply.list[index];
                    // reply is set first because do_reply draws the volumes from the field.
                    reply = rankOrderData;
                    do_reply(rankOrderData);
                }
                else
                {
                    ClearUI();
                    TitilePanel.SetData(0, "--", "Brush.Plain", "Brush.Transparent");
                    TitilePanel.SetData(1, "--", "Brush.SecurityName", "Brush.Transparent");
                }
            }
        }

        /// <summary>
        /// Over consecutive cached snapshots at the limit-up price, sums the drop in first-entry
        /// volume times price. A pair counts only if the first entry passes the amount threshold
        /// and the next three entries are unchanged. This runs only with more than 2000 snapshots.
        /// </summary>
        private void CalUplimitBuyCount()
        {
            if (CurTime.Year <= 1970) return;
            var t = converter.to_timestamp(this.CurTime);
            if (all_reply != null && all_reply.list.Count > 2000) //有挂单数据,且当天成交大于2000
            {
                var AllData = all_reply.list;
                // preClose times 1.1, rounded half up to two decimals: 9.87 gives 10.857 + 0.005 =
                // 10.862, then 1086 cents, then 10.86.
                var UplimitPrice = (int)((preClose * 1.1 + 0.005) * 100) / 100.0;// 涨停价
                var UplimitBuy = 0.0;
                // Any exception, such as a snapshot with fewer than four volumes, ends the loop
                // and keeps the sum collected so far.
                try
                {
                    for (int i = 0; i + 1 < all_reply.list.Count; i++)
                    {
                        if (AllData[i].Price == UplimitPrice && AllData[i + 1].Price == UplimitPrice
                            && AllData[i].Volumes[0] * AllData[i].Price * 100 > 500000     //单笔大于50万
                            && AllData[i].Volumes[1] == AllData[i + 1].Volumes[1]
                            && AllData[i].Volumes[2] == AllData[i + 1].Volumes[2]
                            && AllData[i].Volumes[3] == AllData[i + 1].Volumes[3]//排除试单成交
                            )//当前价格为涨停板,前一次也为涨停板
                        {
                            var buyAmount = (AllData[i].Volumes[0] - AllData[i + 1].Volumes[0]) * AllData[i].Price;
                            UplimitBuy += buyAmount;

                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// StopDataFeed runs first to reset state and cancel everything. The two requests are sent
        /// before the IsBad check because each checks validity itself. The first-level subscription
        /// feeds the title, and the rank subscription feeds on_push.
        /// </summary>
        public override void StartDataFeed()
        {
            StopDataFeed();

            DoPreCLoseRequest();
            DoLevel2Request();
            if (_security.IsBad)
                return;
            var fields = new List<Field> { CountField, PriceField };
            var args1 = new GenericSubscriptionArgs("bidAskRank", _security, fields);
            GenericSubscriptor = DataService.Current.Provider.SendSubscription(args1);
            GenericSubscriptor.SetPushHandlerByUiThread((sender, e) =>
            {
                var dataPush = e as GenericSubscribePushData;
                // Only pushes carrying exactly one record are used.
                if (dataPush.data.Count == 1)
                {
                    var dic = dataPush.data[0];
                    bool isUpdate = false;
                    if (dic.ContainsKey(CountField))
                    {
                        // A count triggers a redraw when there is no snapshot, the snapshot is
                        // partial, or its total is zero.
                        dic[CountField].TryValueAs(out FirstCount);
                        if (reply != null)
                        {
                            if (reply.GetRecord() != reply.Total || reply.Total == 0)
                                isUpdate = true;
                        }else
                            isUpdate = true;

                    }
                    if (dic.ContainsKey(PriceField))
                    {
                        double FirstPricetemp;
                        dic[PriceField].TryValueAs(out FirstPricetemp);
                        // A price triggers a redraw only when it changed.
                        if (FirstPrice != FirstPricetemp)
                        {
                            FirstPrice = FirstPricetemp;
                            isUpdate = true;
                        }
                    }
                    if(isUpdate)
                    {
                        // In cache mode the values are kept, but the title is left to the snapshot
                        // chosen by CurTime.
                        if (_IsDataFromSuperTradeCache)
                            return;
                        OnUpdateTitle(reply);       
                    }
                }
            });

            var args = new Level2_SubscriptionArgs(subscribeid, "bidAskRank", _security);

            RankSubscriptor = DataService.Current.Provider.SendSubscription(args);
            RankSubscriptor.SetPushHandlerByUiThread(on_push);
		}

        /// <summary>
        /// Sets reply to null and the first-level values to NaN so the next security starts without
        /// stale numbers, then cancels every request and subscription. The NaN width returns title
        /// slot 0 to automatic sizing.
        /// </summary>
        public override void StopDataFeed()
        {
            reply = null;
            preClose = double.NaN;
            FirstCount = double.NaN;
            FirstPrice = double.NaN;

            RankRequstor?.Cancel();
            RankRequstor = null;
            GenericSubscriptor?.Cancel();
            GenericSubscriptor = null;
            PrecolseRequstor?.Cancel();
            PrecolseRequstor = null;
            if (RankSubscriptor != null)
            {
                RankSubscriptor.Cancel();
            }
            RankSubscriptor = null;
            TitilePanel.SetLabelWidth(0, double.NaN);
        }

        /// <summary>
        /// A reply that arrives before any rows exist, or while the widget is 50 pixels wide or
        /// less, is dropped rather than stored, so nothing is drawn until the next reply or push.
        /// </summary>
        public void on_reply(Requestor requestor, ReplyData data)
        {
            if (this.ActualWidth <= 50 || this.RankPanles.Count <= 0)
                return;
            reply = data as RankOrder_ReplyData;
            if (reply == null) return;

            do_reply(reply);
        }

        /// <summary>
        /// Title and price are drawn before the error check, so an error reply still updates them;
        /// the grid is then hidden or redrawn. Callers set reply to data beforehand, because the
        /// grid reads reply.Volumes.
        /// </summary>
        public void do_reply(RankOrder_ReplyData data)
        {
            OnUpdateTitle(data);
            UpdatePrice();
            if (data.ErrorCode > 0)
            {
                ClearUI();
                return;
            }
            OnUpdateVolums(reply.Volumes);
        }

        /// <summary>
        /// Hides every grid row. The price and count slots show dashes only when no first-level
        /// value is known; slots 2 and 3 and the big-order text are reset either way.
        /// </summary>
        private void ClearUI()
        {
            int count = 0;
            foreach (var panel in this.RankPanles)
            {
                panel.Visibility = Visibility.Hidden;
                count++;
            }
            if (double.IsNaN(FirstPrice))
                TitilePanel.SetData(0, "--", "Brush.Plain", "Brush.Transparent");
            if (double.IsNaN(FirstCount))
                TitilePanel.SetData(1, "--", "Brush.SecurityName", "Brush.Transparent");
                TitilePanel.SetData(2, "--", "Brush.SecurityName", "Brush.Transparent");
                TitilePanel.SetData(3, "--", "Brush.SecurityName", "Brush.Transparent");
                WeituoTitilePanel.SetData(1,"", volumesKey, "Brush.Transparent");
        }

        /// <summary>
        /// Colors FirstPrice against preClose with a 0.001 tolerance; if preClose is NaN both
        /// comparisons fail and the plain brush is used. A zero, negative or NaN price shows
        /// dashes.
        /// </summary>
        public void UpdateLatestPrice()
        {
            if (!double.IsNaN(FirstPrice) && FirstPrice > 0)
            {
                var BrushKey = "Brush.Plain";
                if (FirstPrice > preClose + .001) BrushKey = "Brush.Rise";
                else if (FirstPrice < preClose - .001) BrushKey = "Brush.Fall";
                TitilePanel.SetData(0, FirstPrice.ToString("F2"), BrushKey, "Brush.Transparent");
            }
            else
                TitilePanel.SetData(0, "--", "Brush.Plain", "Brush.Transparent");
        }

        /// <summary>
        /// With no usable snapshot, shows the first-level count in lots and the latest price. With
        /// one, it sums the queue volumes and big-order volumes and writes the snapshot time and
        /// big-order summary to the queue-title row. The count row is then filled from the full
        /// queue when every record is present, else from the first-level count and the reported
        /// total. The body reads reply, so callers pass reply itself.
        /// </summary>
        public void OnUpdateTitle(RankOrder_ReplyData data)
        {
            if (data == null || data.ErrorCode > 0)
            {
                if (!double.IsNaN(FirstCount))
                    TitilePanel.SetData(1, Math.Round(FirstCount / security.profile.volume_unit, 0).ToString("F0") + "手", "Brush.SecurityName", "Brush.Transparent");
                UpdateLatestPrice();
            }
            else
            {
                if (double.IsNaN(data.Price))
                    UpdateLatestPrice();
                double volumesum = 0;
                double BigOrderSum = 0;
                int BigOrderCount = 0;
                var record = reply.GetRecord();
                foreach (var item in reply.Volumes)
                {
                    // Only the low 24 bits count as volume; entries with bit 0x08000000 set are
                    // also added to BigOrderSum.
                    var nvolume = item & 0xffffff;
                    volumesum += (int)nvolume;
                    if ((item & 0x08000000) > 0)
                    {
                        BigOrderSum += (int)nvolume;
                        BigOrderCount += 1;
                    }
                }
                // Example: volumes 300, 500 and 1000 with volume_unit 100 sum to 1800, which
                // rounds to 18.
                volumesum = Math.Round((volumesum / security.profile.volume_unit), 0);
                BigOrderSum = Math.Round((BigOrderSum / security.profile.volume_unit), 0);
                var dateTime = converter.to_datetime(reply.time, -28800, false);
                WeituoTitilePanel.SetData(0, dateTime.ToString("HH:mm:ss"), "Brush.Plain","Brush.Transparent");
                WeituoTitilePanel.SetLabelWidth(0, 70);
                WeituoTitilePanel.SetFontSize(0, "FontSize.Smallest");
                if (BigOrderCount > 0)
                {
                    if (CountField.Equals(QuoteField.bid_count_1))
                        WeituoTitilePanel.SetData(1, string.Format("主力买单{0}手，共{1}笔", FieldTextConverter.get_volume(BigOrderSum, 1), BigOrderCount), volumesKey, "Brush.Transparent");
                    else
                        WeituoTitilePanel.SetData(1, string.Format("主力卖单{0}手，共{1}笔", FieldTextConverter.get_volume(BigOrderSum, 1), BigOrderCount), volumesKey, "Brush.Transparent");
                    WeituoTitilePanel.SetLabelWidth(1, 170);
                    WeituoTitilePanel.SetFontSize(1, "FontSize.Smallest");
                }
                else
                    WeituoTitilePanel.SetData(1, string.Empty, "Brush.SecurityName", "Brush.Transparent");
                // Full-queue branch: continuing the example, 18 over 3 entries gives 6.0 per
                // entry.
                if (record == reply.Total && volumesum > 0)
                {
                    TitilePanel.SetData(1, volumesum.ToString() + "手", "Brush.SecurityName", "Brush.Transparent");
                    TitilePanel.SetLabelWidth(1, 80);
                    TitilePanel.SetData(2, reply.Volumes.Count.ToString() + "笔", "Brush.SecurityName", "Brush.Transparent");
                    TitilePanel.SetLabelWidth(2, 55);
                    
                    double volumessum = 0; ;
                    if (!double.IsNaN(volumesum) && !double.IsNaN(reply.Volumes.Count) && reply.Volumes.Count != 0)
                    {
                        volumessum = (double)volumesum / reply.Volumes.Count;
                        TitilePanel.SetData(3, volumessum.ToString("F1") + "手/笔", "Brush.SecurityName", "Brush.Transparent");
                    }
                    else
                        TitilePanel.SetData(3, "--", "Brush.SecurityName", "Brush.Transparent");

                    TitilePanel.SetData(3, volumessum.ToString("F1") + "手/笔", "Brush.SecurityName", "Brush.Transparent");
                    TitilePanel.SetLabelWidth(3, 90);
                }
                else if (FirstCount > 0)
                {
                    TitilePanel.SetData(1, Math.Round(FirstCount / security.profile.volume_unit, 0).ToString("F0") + "手", "Brush.SecurityName", "Brush.Transparent");
                    TitilePanel.SetLabelWidth(1, 80);
                    TitilePanel.SetData(2, reply.Total + "笔", "Brush.SecurityName", "Brush.Transparent");
                    TitilePanel.SetLabelWidth(2, 55);

                    double volumessum = 0; ;
                    if (!double.IsNaN(FirstCount) && !double.IsNaN(reply.Total) && reply.Total != 0)
                    {
                        volumessum = (double)(FirstCount / security.profile.volume_unit) / reply.Total;
                        TitilePanel.SetData(3, volumessum.ToString("F1") + "手/笔", "Brush.SecurityName", "Brush.Transparent");
                    }
                    else
                        TitilePanel.SetData(3, "--", "Brush.SecurityName", "Brush.Transparent");
                    TitilePanel.SetLabelWidth(3, 90);
                }
            }
        }

        public void on_push(Subscriptor requestor, PushData data)
        {
            var push_data = data as RankOrderPushData;
            // In cache mode each push is only appended to history, not drawn; otherwise it
            // replaces reply.
            var push_reply = new RankOrder_ReplyData(push_data.time, push_data.Price, push_data.Count, push_data.record, push_data.Total, push_data.OrderOptions, push_data.Volumes);
            if (this._IsDataFromSuperTradeCache)
            {
                if (this.all_reply != null)
                    this.all_reply.list.Add(push_reply);
            }
            else
            {
                // reply is replaced before do_reply, which draws the volumes from the field.
                reply = push_reply;
                do_reply(reply);
            }
        }

        /// <summary>
        /// Colors the price by reply's price, falling back to FirstPrice when that is NaN or zero,
        /// with a 0.001 tolerance against preClose. Funds and the Shanghai B market get three
        /// decimals. Returns early when there is no snapshot, on an error, or before preClose is
        /// known.
        /// </summary>
        private void UpdatePrice()
        {
            if (reply == null || reply.ErrorCode > 0 || double.IsNaN(preClose))
                return;
            var BrushKey = "Brush.Plain";
            double dprice = reply.Price;
            if (double.IsNaN(dprice) || dprice == 0)
                dprice = FirstPrice;
            if (dprice > preClose + .001) BrushKey = "Brush.Rise";
            else if (dprice < preClose - .001) BrushKey = "Brush.Fall";

            String format = "F2";
            if (security.market.IsOneOfFund || security.market == Markets.ShanghaiStockB)
                format = "F3";
            if (!double.IsNaN(reply.Price))
                TitilePanel.SetData(0, reply.Price > 0 ? reply.Price.ToString(format) : "--", BrushKey, "Brush.Transparent");
            else
            {
                if (!double.IsNaN(FirstPrice))
                    TitilePanel.SetData(0, FirstPrice > 0 ? FirstPrice.ToString(format) : "--", BrushKey, "Brush.Transparent");
                else
                    TitilePanel.SetData(0, "--", BrushKey, "Brush.Transparent");
            }
        }

        /// <summary>
        /// Lays out the volumes row by row: entry i goes to row i / xnum and column i % xnum. With
        /// width 600, xnum is 582 / 57 = 10; with height 300, rows is at most 12 - 2 = 10. Reaching
        /// the last cell of the last visible row shows an ellipsis and stops, so the row index
        /// stays below RankPanles.Count. The end test reads reply.Volumes.Count, so volumes is
        /// expected to be reply.Volumes.
        /// </summary>
        public void OnUpdateVolums(List<int> volumes)
        {
            int index = 0;
            int xSubscript = -1;// 横坐标
            int ySubscript = -1;// 纵坐标
            int xnum = (int)(ActualWidth - 18) / ((int)RankPanel.label_width + 2);
            int rows = Math.Min(this.RankPanles.Count, (int)ActualHeight / RowHeight - 2);
            if (xnum <= 0 || rows <= 0) return;
            foreach (int point in volumes)
            {
                xSubscript = index / xnum;
                ySubscript = index % xnum;
                var rankpanel = RankPanles[xSubscript];
                rankpanel.Visibility = Visibility.Visible;
                string volumesKeyTemp = "Brush.Transparent";
                // The big-order bit selects the flash background for the cell.
                var nvolume = point & 0xffffff;
                if ((point & 0x08000000) > 0)
                {
                    volumesKeyTemp = BigDefualtKey;
                }
                if (xSubscript == rows - 1 && ySubscript == xnum - 1)
                {
                    rankpanel.SetData(ySubscript, "......", volumesKey, volumesKeyTemp);
                    rankpanel.clear_data(ySubscript + 1);
                    break;
                }

                var volume1 = Math.Round(((double)nvolume / (double)security.profile.volume_unit), 0);
                rankpanel.SetData(ySubscript, volume1.ToString(), volumesKey, volumesKeyTemp);
                // Columns share the width evenly: (600 - 18) / 10 - 0.5 = 57.7.
                double labelWidth = (this.ActualWidth - 18) / xnum - 0.5;

                rankpanel.SetLabelWidth(ySubscript, labelWidth);
                // At the last entry or the end of a row, leftover labels from an earlier, longer
                // draw are blanked.
                if (index == reply.Volumes.Count - 1 || ySubscript == xnum - 1)
                {
                    rankpanel.clear_data(ySubscript + 1);
                }
                // A partial list, with Total above the entries received, ends with an ellipsis in
                // the next cell when the row has room.
                if (index == reply.Volumes.Count - 1 && reply.Total != reply.Volumes.Count && (index + 1) % xnum != 0)
                {
                    rankpanel.SetData(ySubscript + 1, "......", volumesKey, volumesKeyTemp);
                }
                index++;
            }
            // Rows after the last used one are hidden; with no volumes, xSubscript stays -1 and
            // every row is hidden.
            index = 0;
            foreach (var rankpanel in this.RankPanles)
            {
                if (index > xSubscript)
                {
                    rankpanel.Visibility = Visibility.Hidden;
                }
                index++;
            }
        }

        /// <summary>
        /// Two rows are kept for the titles: a height of 200 gives 8 - 2 = 6 grid rows. Rows are
        /// only added here, never removed. The first rownum rows are shown only once a snapshot
        /// exists, and the volumes are then redrawn for the new size.
        /// </summary>
        public void OnWidgetSizeChange(object obj, SizeChangedEventArgs args)
        {
            int rownum = (int)args.NewSize.Height / RowHeight - 2;
            if (rownum >= 0)
            {
                if (rownum > this.RankPanles.Count)
                {
                    // Missing rows are appended below the title panels, collapsed until drawn.
                    Helpers.LoopAction(rownum - this.RankPanles.Count, () =>
                    {
                        var rankpanel = new RankPanel() { Visibility = Visibility.Collapsed };
                        this.RankPanles.Add(rankpanel);
                        this.main_panel.Children.Add(rankpanel);
                    });
                }
                int index = 0;
                foreach (var panel in this.RankPanles)
                {
                    panel.Visibility = index < rownum && reply != null ? Visibility.Visible : Visibility.Hidden;
                    index++;
                }
                if (reply != null)
                    OnUpdateVolums(reply.Volumes);
            }
        }
    }
}
