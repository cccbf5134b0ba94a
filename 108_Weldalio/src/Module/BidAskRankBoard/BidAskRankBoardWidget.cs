/*
 * Shows the order queue at the best bid or ask price of one security: a title row with price,
 * total volume, order count and average size, a row with the record time and a summary of flagged
 * orders, and rows of per-order volumes. StartDataFeed clears state, fires a snapshot request for
 * the previous close and the first-level count and price, fires a queue snapshot request, then
 * subscribes to realtime and queue pushes whose handlers marshal onto the UI thread. In the cache
 * mode selected by IsDataFromSuperTradeCache, queue records are kept in a list and the one shown
 * is picked by CurTime through a binary search on record time. SetFields switches between the buy
 * and sell sides and the short and full queues.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using IDataPushJob = Weldalio.Core.Protocols.DataPushJob;
using RealtimeReplyData = Weldalio.Core.RealtimeReplyData;
using GenericSubscribePushData = Weldalio.Api.Quotes.GenericSubscribePushData;
using static Weldalio.Table.PushJobsExtension;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Module.BidAskRankBoard
{
    public class BidAskRankBoardWidget : Widget, ISecuritySettable, ISetFields, ITradeInterface
    {
        /// <summary>
        /// Backing store of the security property; every request, subscription and push filter
        /// reads it, and MarketChanged and StartDataFeed read its IsBad flag, so it must be set
        /// before the feed starts.
        /// </summary>
        public Security _security;
        /// <summary>
        /// When true, queue records are collected into all_reply and the displayed record follows
        /// CurTime; pushes are stored rather than drawn.
        /// </summary>
        private bool _IsDataFromSuperTradeCache = false;
        private DateTime _CurTime;
        /// <summary>
        /// First-level fields for the current side; SetFields switches them to the ask fields for
        /// the sell keys, and they decide both the realtime subscription and the side label used in
        /// the flagged-order text.
        /// </summary>
        public QuoteField CountField = QuoteFields.bid_count_1;
        public QuoteField PriceField = QuoteFields.bid_price_1;
        /// <summary>
        /// NaN means no value has arrived yet; StopDataFeed resets both to NaN, and ClearUI and the
        /// title methods show "--" while they stay NaN.
        /// </summary>
        double FirstCount = double.NaN;
        double FirstPrice = double.NaN;
        /// <summary>
        /// Brush keys for the volume text and for the background of flagged orders; the sell keys
        /// replace them with the fall variants.
        /// </summary>
        string volumesKey = BrushKeys.DataRise;
        string BigDefualtKey = BrushKeys.FlashRise;
        /// <summary>
        /// Pixel height of one rank row; the widget height divided by it, minus the two title rows,
        /// gives the number of volume rows.
        /// </summary>
        int RowHeight = 25;


        #region UI library

        private StackPanel main_panel = new StackPanel() { Orientation = Orientation.Vertical };

        System.Windows.Controls.Label Titlelabel = new System.Windows.Controls.Label()
        {
            Padding = new Thickness(6, 1, 6, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };
        System.Windows.Controls.Label WeituoTitlelabel = new System.Windows.Controls.Label()
        {
            Padding = new Thickness(6, 1, 6, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };

        RankPanel WeituoTitilePanel = new RankPanel() { Height = 25 };
        RankPanel TitilePanel = new RankPanel() { Height = 25 };

        /// <summary>
        /// Rows of per-order volume cells; OnWidgetSizeChange only appends to this list, so it
        /// grows to the largest height seen and extra rows are hidden.
        /// </summary>
        List<RankPanel> RankPanles = new List<RankPanel>();
        #endregion

        string key = string.Empty;

        #region Logic Data

        /// <summary>
        /// In cache mode, the whole sequence of queue records searched by time; TimeIndexSearch
        /// assumes it is ordered by ascending time, and pushes are appended to its end.
        /// </summary>
        AllRankOrderReplyDataV2 all_reply = new AllRankOrderReplyDataV2();
        /// <summary>
        /// Record currently shown; null until a snapshot or push arrives, and StopDataFeed sets it
        /// back to null.
        /// </summary>
        RankOrder_ReplyDataV2 reply;

        List<IDataPushJob> push_jobs = new List<IDataPushJob>();
        IDataPushJob push_Rank_job;
        /// <summary>
        /// Ids for the queue snapshot request and the queue push subscription; they default to the
        /// buy side with the short queue and only take effect on the next request or subscription.
        /// </summary>
        Level2RequestId requestid = Level2RequestId.BUY_5_QUEUE;
        Level2SubscribeId subscribeid = Level2SubscribeId.BUY_QUEUE;

        #endregion

        /// <summary>
        /// NaN until the snapshot reply brings a previous close; UpdatePrice returns early while it
        /// is NaN, and the rise and fall comparisons elsewhere are both false against NaN.
        /// </summary>
        double preClose = double.NaN;
        public BidAskRankBoardWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            this.WidgetKey = InternalKeys.BidAskRankBoard;
            BaseDotNetControlInstance.instance.AddCount("BidAskRankBoardWidget");

            // Rank rows are created lazily from the size-change handler, since their count depends
            // on the height.
            this.SizeChanged += OnWidgetSizeChange;
            Titlelabel.SetContentKey("BidAskRankBorad.Buyyi");
            WeituoTitlelabel.SetContentKey("BidAskRankBorad.WeiBuyQueue");
        }

        Security ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Setting the same security again does nothing, so the feed is not restarted.
                if (_security == value) return;
                _security = value;
                // In cache mode the stored records belong to the old security, so they are dropped
                // and the price and count cells reset to "--".
                if (_IsDataFromSuperTradeCache)
                {
                    all_reply = new AllRankOrderReplyDataV2();
                    ClearUI();
                    TitilePanel.SetData(0, "--", BrushKeys.DataPlain, BrushKeys.Transparent);
                    TitilePanel.SetData(1, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
                }

                if (IsVisible)
                {
                    RestartDataFeed();
                }
            }
        }

        public bool IsDataFromSuperTradeCache
        {
            get { return _IsDataFromSuperTradeCache; }
            set
            {
                _IsDataFromSuperTradeCache = value;
            }
        }

        public DateTime CurTime
        {
            get { return _CurTime; }
            // Each assignment immediately redraws the record whose time matches the new value.
            set
            {
                _CurTime = value;
                UpdateCurTime();
            }
        }

        #region Implementation of Widget

        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Places the flagged-order row above the title row; rank rows added later by
        /// OnWidgetSizeChange are appended below them.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout result = new WidgetLayout();
            main_panel.Children.Add(WeituoTitilePanel);
            main_panel.Children.Add(TitilePanel);
            TitilePanel.Children.Add(Titlelabel);
            WeituoTitilePanel.Children.Add(WeituoTitlelabel);

            WeituoTitlelabel.SetForegroundKey(BrushKeys.SecurityName);
            result.Content = main_panel;
            return result;
        }

        public override void MarketChanged(string market)
        {
            // Reacts only to a two-character market text, and restarts only when it is found
            // starting at the second character of the security's market text.
            if ((market.Length == 2) && !((_security.IsBad)))
            {
                var m = _security.Market;
                if ((m.ToString().IndexOf(market) == 1))
                {
                    RestartDataFeed();
                }
            }
        }

        #endregion
        /// <summary>
        /// Keys other than the three below leave the buy side with the short queue; "AllBuy"
        /// changes only the request id, keeping the buy subscription, fields and colors.
        /// </summary>
        public void SetFields(string Key)
        {
            key = Key;
            if (Key == "AllBuy")
            {
                requestid = Level2RequestId.BUY_FULL_QUEUE;
            }
            else if (Key == "sell")
            {
                requestid = Level2RequestId.SELL_5_QUEUE;
                subscribeid = Level2SubscribeId.SELL_QUEUE;
                volumesKey = BrushKeys.DataFall;
                BigDefualtKey = BrushKeys.FlashFall;
                Titlelabel.SetContentKey("BidAskRankBorad.Sellyi");
                WeituoTitlelabel.SetContentKey("BidAskRankBorad.WeiSellQueue");
                CountField = QuoteFields.ask_count_1;
                PriceField = QuoteFields.ask_price_1;
            }
            else if (Key == "AllSell")
            {
                requestid = Level2RequestId.SELL_FULL_QUEUE;
                subscribeid = Level2SubscribeId.SELL_QUEUE;
                volumesKey = BrushKeys.DataFall;
                BigDefualtKey = BrushKeys.FlashFall;
                Titlelabel.SetContentKey("BidAskRankBorad.Sellyi");
                WeituoTitlelabel.SetContentKey("BidAskRankBorad.WeiSellQueue");
                CountField = QuoteFields.ask_count_1;
                PriceField = QuoteFields.ask_price_1;
            }
        }


        /// <summary>
        /// Fire-and-forget snapshot of the previous close and the first-level count and price;
        /// exceptions from the awaited request are not caught here.
        /// </summary>
        public async void DoPreCLoseRequest()
        {
            var rsp_v2 = await NewProtocol.DataCenter.RequestRealtimeV2(_security,
                                                            new QuoteField[] { QuoteFields.prev_close,
                                                            CountField,
                                                            PriceField });


            RealtimeReplyData reply = new RealtimeReplyData(
                    rsp_v2);

            if (reply.data.Count <= 0) return;
            if (reply.data.ContainsKey(_security))
            {
                Dictionary<Field, object> dic = reply.data[_security];
                if (dic.ContainsKey(QuoteFields.prev_close))
                {
                    dic[QuoteFields.prev_close].TryValueAsDouble(out preClose);
                    UpdatePrice();
                }
                bool changed = false;
                if (dic.ContainsKey(CountField))
                {
                    dic[CountField].TryValueAsDouble(out this.FirstCount);
                    // A count only matters for the title when the shown record lacks part of the
                    // queue (its record count differs from Total) or when no record has arrived,
                    // because otherwise the title is built from the record's own volumes.
                    if (this.reply != null)
                    {
                        if (this.reply.GetRecord() != this.reply.Total) changed = true;
                    }
                    else
                    {
                        changed = true;
                    }
                }
                if (dic.ContainsKey(PriceField))
                {
                    dic[PriceField].TryValueAsDouble(out this.FirstPrice);
                    // A snapshot price always triggers a title refresh, unlike the push handler,
                    // which refreshes only when the price differs.
                    changed = true;
                }

                if (changed)
                {
                    OnUpdateTitle(this.reply);
                }
            }
        }
        /// <summary>
        /// Fetches the queue snapshot; in cache mode the whole record sequence is kept, otherwise
        /// only the first record is shown, and any parse failure is swallowed.
        /// </summary>
        public async void DoLevel2Request()
        {
            if (_security.IsBad) return;
            DataResponseV2 rsp;
            if (_IsDataFromSuperTradeCache)
            {
                // Cache mode always asks for the short queue: full-queue ids are mapped to the
                // matching short-queue ids before the request.
                int id = (int)requestid;
                switch (requestid)
                {
                    case Level2RequestId.BUY_FULL_QUEUE:
                        id = (int)Level2RequestId.BUY_5_QUEUE;
                        break;
                    case Level2RequestId.SELL_FULL_QUEUE:
                        id = (int)Level2RequestId.SELL_5_QUEUE;
                        break;
                }

                rsp = await NewProtocol.DataCenter.RequestLevel2Data(id, this.security, "0");
                try
                {
                    all_reply = new AllRankOrderReplyDataV2(rsp);
                    // Picks the record for the current CurTime out of the freshly loaded sequence.
                    UpdateCurTime();
                }
                catch (Exception)
                { }
            }
            else
            {
                rsp = await NewProtocol.DataCenter.RequestLevel2Data((int)requestid, this.security, string.Empty);
                try
                {
                    AllRankOrderReplyDataV2 them = new AllRankOrderReplyDataV2(rsp);
                    // An empty reply hides all rows and clears the title instead of keeping a
                    // stale record.
                    if (them.list.Count == 0)
                    {
                        ClearUI();
                        return;
                    }
                    this.reply = them.list.First();
                    on_reply(this.reply);
                }
                catch (Exception)
                { }
            }


        }

        /// <summary>
        /// Binary search on record time within [startIndex, endIndex]. On an exact match it returns
        /// the last index with that time; otherwise Math.Min(low, high) equals high after the loop,
        /// the index of the last record earlier than key, or -1 if key precedes all. Example: times
        /// 10, 20, 30 and key 25 give mid 1, low 2, then mid 2, high 1, returning 1 (time 20); key
        /// 5 returns -1 and key 40 returns 2. Any exception also yields -1.
        /// </summary>
        public int TimeIndexSearch(List<RankOrder_ReplyDataV2> data, int startIndex, int endIndex, int key)
        {
            try
            {
                if (startIndex > endIndex) return -1;
                int low = startIndex;
                int high = endIndex;
                int mid = 0;
                while (low <= high)
                {
                    mid = (low + high) / 2;
                    if (key < (long)data[mid].time)
                        high = mid - 1;
                    else if (key > (long)data[mid].time)
                        low = mid + 1;
                    else
                    {
                        // Walks forward over records sharing the matched time so the newest of
                        // several same-time records is used.
                        int pos = mid;
                        for (; pos < data.Count - 1; pos++)
                        {
                            var p = pos + 1;
                            if ((p > data.Count - 1) || ((long)data[p].time != key)) break;
                        }
                        return pos;
                    }
                }
                return Math.Min(low, high);
            }
            catch (Exception)
            {
                return -1;
            }


        }

        void UpdateCurTime()
        {
            // A default DateTime has year 1, so an unset CurTime is skipped and nothing is
            // searched.
            if (CurTime.Year <= 1970) return;
            long timestamp = converter.to_timestamp(this.CurTime);
            if ((all_reply != null) && (all_reply.list.Count > 0))
            {
                int id = TimeIndexSearch(all_reply.list, 0, all_reply.list.Count - 1, (int)timestamp);
                if (id >= 0)
                {
                    var r = all_reply.list[id];
                    this.reply = r;
                    do_reply(r);
                }
                else
                {
                    // CurTime falls before the first stored record, so the display is blanked
                    // instead of showing a later record.
                    this.ClearUI();
                    TitilePanel.SetData(0, "--", BrushKeys.DataPlain, BrushKeys.Transparent);
                    TitilePanel.SetData(1, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
                }
            }
        }
        void CalUplimitBuyCount()
        {
            if (CurTime.Year <= 1970) return;
            long timestamp = converter.to_timestamp(this.CurTime);
            if ((all_reply != null) && (all_reply.list.Count > 2000))
            {
                var l = all_reply.list;
                double uplimit = (int)((preClose * 1.1 + 0.005) * 100) / 100.0;

                double sum = 0f;
                try
                {
                    for (int i = 0; i + 1 < all_reply.list.Count; i++)
                    {
                        if (l[i].Price == uplimit && l[i + 1].Price == uplimit && l[i].Volumes[0] * l[i].Price * 100 > 500000)
                        {
                            if (l[i].Volumes[1] != l[i + 1].Volumes[1]) continue;
                            if (l[i].Volumes[2] != l[i + 1].Volumes[2]) continue;
                            if (l[i].Volumes[3] != l[i + 1].Volumes[3]) continue;

                            var incStock = (l[i].Volumes[0] - l[i + 1].Volumes[0]) * l[i].Price;
                            sum += incStock;
                        }
                    }
                }
                catch (Exception)
                { }
            }
        }

        #region
        /// <summary>
        /// Detaches the handlers before stopping the jobs so a push arriving during shutdown is not
        /// handled, then empties the job list for the next subscription.
        /// </summary>
        public void PushStop()
        {
            foreach (IDataPushJob job in push_jobs)
            {
                job.Pushed -= DoSubScribeReply;
            }
            push_jobs.Stop();
            push_jobs.Clear();
            if (push_Rank_job != null)
            {
                push_Rank_job.Pushed -= DoSubScribeRankReply;
                push_Rank_job.Stop();
                push_Rank_job = null;
            }
        }

        public void DoSubScribeReply(IDataPushJob push_job, IDataResponse rsp_v2)
        {
            // Ignores pushes that carry no change for the displayed security.
            if (!((rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(security))) return;

            GenericSubscribePushData push = new GenericSubscribePushData(rsp_v2 as DataResponseV2);
            // Pushes arrive off the UI thread, so the controls are updated through the dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var data = push.find_data_by_security(this._security);
                if (data != null)
                {
                    var d = data;
                    bool changed = false;
                    if (d.ContainsKey(CountField))
                    {
                        d[CountField].TryValueAsDouble(out this.FirstCount);
                        if (reply != null)
                        {
                            // A count change redraws the title when the record lacks part of the
                            // queue, has a Total of zero, or no record exists yet.
                            if (reply.GetRecord() != reply.Total || reply.Total == 0) changed = true;
                        }
                        else
                        {
                            changed = true;
                        }
                    }
                    if (d.ContainsKey(PriceField))
                    {
                        double price = -1.0f;
                        d[PriceField].TryValueAsDouble(out price);
                        if (FirstPrice != price)
                        {
                            FirstPrice = price;
                            changed = true;
                        }
                    }
                    if (changed)
                    {
                        // Cache mode keeps the title tied to the record chosen by CurTime, so live
                        // first-level changes are stored but not drawn.
                        if (_IsDataFromSuperTradeCache) return;
                        OnUpdateTitle(reply);
                    }
                }
            }));
        }

        public void DoSubScribeRankReply(IDataPushJob push_job, IDataResponse rsp_v2)
        {
            // Only the first record of each queue push is used, and it is handed to on_push on the
            // UI thread.
            AllRankOrderReplyDataV2 it = new AllRankOrderReplyDataV2(rsp_v2 as DataResponseV2);
            if (it.list.Count > 0)
            {
                RankOrder_ReplyDataV2 reply = it.list.First();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    on_push(reply);
                }));
            }
        }

        /// <summary>
        /// Always unsubscribes first so repeated calls never leave duplicate handlers; nothing is
        /// subscribed while the widget is hidden.
        /// </summary>
        private async void DoSubScibe()
        {
            PushStop();
            if (this.IsVisible)
            {
                List<Security> secrites = new List<Security>() { _security };
                List<QuoteField> fields = new List<QuoteField>() { CountField, PriceField };
                IEnumerable<IDataPushJob> jobs;
                jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(secrites, fields);

                foreach (var job in jobs)
                {
                    job.Pushed += DoSubScribeReply;
                }
                push_jobs.AddRange(jobs);

                var job_v2 = NewProtocol.DataCenter.SubscribeLevel2RankV2((int)subscribeid, this.security);
                job_v2.Pushed += DoSubScribeRankReply;
                if (push_Rank_job != null)
                    push_Rank_job.Stop();
                push_Rank_job = job_v2;
            }
        }
        #endregion

        /// <summary>
        /// The two requests are async void, so this method does not wait for their replies; they
        /// and the pushes can update the display in any order afterwards.
        /// </summary>
        public override void StartDataFeed()
        {
            StopDataFeed();
            DoPreCLoseRequest();
            DoLevel2Request();
            if (_security.IsBad) return;
            DoSubScibe();
        }
        /// <summary>
        /// Clears every cached value so nothing from a previous security or side is shown once the
        /// feed restarts.
        /// </summary>
        public override void StopDataFeed()
        {
            this.reply = null;
            this.preClose = double.NaN;
            this.FirstCount = double.NaN;
            this.FirstPrice = double.NaN;
            PushStop();
            TitilePanel.SetLabelWidth(0, double.NaN);
        }

        public void on_reply(RankOrder_ReplyDataV2 reply)
        {
            // Skips drawing while the widget is narrower than 50 pixels or before any rank row
            // exists; the record stays in this.reply and OnWidgetSizeChange draws it later.
            if ((this.ActualWidth > 50.0f) && (this.RankPanles.Count > 0))
            {
                if (reply == null) return;
                do_reply(reply);
            }
        }

        /// <summary>
        /// Title and price are refreshed before the error check, so an error record still shows the
        /// first-level count and price while the rows are cleared.
        /// </summary>
        public void do_reply(RankOrder_ReplyDataV2 data)
        {
            OnUpdateTitle(data);
            UpdatePrice();
            if (data.ErrorCode > 0)
            {
                ClearUI();
                return;
            }
            OnUpdateVolums(this.reply.Volumes);
        }

        /// <summary>
        /// Keeps the price and count cells when the realtime feed supplied them, and blanks only
        /// those it did not; the order count and average cells are always reset.
        /// </summary>
        void ClearUI()
        {
            var i = 0;
            foreach (var el in RankPanles)
            {
                el.Visibility = Visibility.Hidden;
                i++;
            }

            if (double.IsNaN(this.FirstPrice))
                TitilePanel.SetData(0, "--", BrushKeys.DataPlain, BrushKeys.Transparent);
            if (double.IsNaN(this.FirstCount))
                TitilePanel.SetData(1, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
            TitilePanel.SetData(2, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
            TitilePanel.SetData(3, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
            WeituoTitilePanel.SetData(1, "", this.volumesKey, BrushKeys.Transparent);
        }

        /// <summary>
        /// Colors the first-level price against the previous close with a 0.001 tolerance; with
        /// preClose still NaN both comparisons fail and the plain brush is used.
        /// </summary>
        public void UpdateLatestPrice()
        {
            if (!double.IsNaN(this.FirstPrice) && (this.FirstPrice > 0.0f))
            {
                string key = BrushKeys.DataPlain;
                if (this.FirstPrice > preClose + 0.001f)
                {
                    key = BrushKeys.DataRise;
                }
                else if (this.FirstPrice < preClose - 0.001f)
                {
                    key = BrushKeys.DataFall;
                }
                TitilePanel.SetData(0, this.FirstPrice.ToString("F2"), key, BrushKeys.Transparent);
            }
            else
            {
                TitilePanel.SetData(0, "--", BrushKeys.DataPlain, BrushKeys.Transparent);
            }
        }

        /// <summary>
        /// Fills the title either from the record's own volumes, when it holds the whole queue, or
        /// from the first-level count and the record's Total, when it holds only part of it.
        /// </summary>
        public void OnUpdateTitle(RankOrder_ReplyDataV2 data)
        {
            if ((data == null) || (data.ErrorCode > 0))
            {
                // Counts are shown in trading units: shares divided by the market's
                // ShareCountPerUnit and rounded, for example 12,345 shares at 100 per unit shows
                // 123 with the unit suffix.
                if (!double.IsNaN(this.FirstCount))
                    TitilePanel.SetData(1, Math.Round(this.FirstCount / security.Market.Info.ShareCountPerUnit, 0).ToString("F0") + "手", BrushKeys.SecurityName, BrushKeys.Transparent);
                else
                    TitilePanel.SetData(1, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
                TitilePanel.SetData(2, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
                TitilePanel.SetData(3, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
                UpdateLatestPrice();
            }
            else
            {
                if (double.IsNaN(data.Price))
                    UpdateLatestPrice();
                double volumes = 0.0f;
                double weituovolumes = 0.0f;
                int weituoconut = 0;
                var Record = this.reply.GetRecord();
                foreach (var entry in reply.Volumes)
                {
                    // Each entry packs the order volume into its low 24 bits and a flag into bit
                    // 27; for example 0x8000064 is a flagged order of 100 shares.
                    var v = entry & 0XFFFFFF;
                    volumes += (int)v;
                    if ((entry & 0X8000000) > 0)
                    {
                        weituovolumes += (int)v;
                        weituoconut += 1;
                    }
                }
                volumes = Math.Round(volumes / security.Market.Info.ShareCountPerUnit, 0);
                weituovolumes = Math.Round(weituovolumes / security.Market.Info.ShareCountPerUnit, 0);

                // The record time is read as an unsigned 32-bit value before conversion to a clock
                // time for the flagged-order row.
                uint t = (uint)(reply.time);
                DateTime ts = converter.to_datetime((long)t);
                WeituoTitilePanel.SetData(0, ts.ToString("HH:mm:ss"), BrushKeys.DataPlain, BrushKeys.Transparent);
                WeituoTitilePanel.SetLabelWidth(0, 70);
                WeituoTitilePanel.SetFontSize(0, FontKeys.Smallest);
                if (weituoconut > 0)
                {
                    if (this.CountField == QuoteFields.bid_count_1)
                    {
                        WeituoTitilePanel.SetData(1, string.Format("主力买单{0}手，共{1}笔", FieldTextConverter.get_volume(weituovolumes, 1), weituoconut), this.volumesKey, BrushKeys.Transparent);
                    }
                    else
                    {
                        WeituoTitilePanel.SetData(1, string.Format("主力卖单{0}手，共{1}笔", FieldTextConverter.get_volume(weituovolumes, 1), weituoconut), this.volumesKey, BrushKeys.Transparent);
                    }
                    WeituoTitilePanel.SetLabelWidth(1, 170);
                    WeituoTitilePanel.SetFontSize(1, FontKeys.Smallest);
                }
                else
                    WeituoTitilePanel.SetData(1, string.Empty, BrushKeys.SecurityName, BrushKeys.Transparent);

                // When the record's count equals Total every order is present, so total volume,
                // order count and average come from the list itself.
                if ((Record == this.reply.Total) && (volumes > 0.0f))
                {
                    TitilePanel.SetData(1, volumes.ToString() + "手", BrushKeys.SecurityName, BrushKeys.Transparent);
                    TitilePanel.SetLabelWidth(1, 80);
                    TitilePanel.SetData(2, this.reply.Volumes.Count.ToString() + "笔", BrushKeys.SecurityName, BrushKeys.Transparent);
                    TitilePanel.SetLabelWidth(2, 55);
                    double avg = 0.0f;
                    if (double.IsNaN(volumes) || double.IsNaN(this.reply.Volumes.Count) || !(this.reply.Volumes.Count != 0))
                    {
                        TitilePanel.SetData(3, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
                    }
                    else
                    {
                        avg = volumes / this.reply.Volumes.Count;
                        TitilePanel.SetData(3, avg.ToString("F1") + "手/笔", BrushKeys.SecurityName, BrushKeys.Transparent);
                    }
                    TitilePanel.SetData(3, avg.ToString("F1") + "手/笔", BrushKeys.SecurityName, BrushKeys.Transparent);
                    TitilePanel.SetLabelWidth(3, 90);
                }
                else
                {
                    // For a partial queue the totals come from the first-level count and Total,
                    // for example 50,000 shares at 100 per unit over 40 orders gives 500 units and
                    // an average of 12.5.
                    if (this.FirstCount > 0.0f)
                    {
                        TitilePanel.SetData(1, Math.Round(this.FirstCount / security.Market.Info.ShareCountPerUnit, 0).ToString("F0") + "手", BrushKeys.SecurityName, BrushKeys.Transparent);
                        TitilePanel.SetLabelWidth(1, 80);
                        TitilePanel.SetData(2, this.reply.Total.ToString() + "笔", BrushKeys.SecurityName, BrushKeys.Transparent);
                        TitilePanel.SetLabelWidth(2, 55);
                        double avg2 = 0.0f;
                        if (double.IsNaN(this.FirstCount) || double.IsNaN(this.reply.Total) || !(this.reply.Total != 0))
                        {
                            TitilePanel.SetData(3, "--", BrushKeys.SecurityName, BrushKeys.Transparent);
                        }
                        else
                        {
                            avg2 = ((this.FirstCount / security.Market.Info.ShareCountPerUnit) / this.reply.Total);
                            TitilePanel.SetData(3, avg2.ToString("F1") + "手/笔", BrushKeys.SecurityName, BrushKeys.Transparent);
                        }
                        TitilePanel.SetLabelWidth(3, 90);
                    }
                }
            }
        }

        /// <summary>
        /// In cache mode pushed records only extend the time-ordered sequence; what is shown still
        /// depends on CurTime.
        /// </summary>
        public void on_push(RankOrder_ReplyDataV2 data)
        {
            if (_IsDataFromSuperTradeCache)
            {
                if (all_reply != null)
                {
                    all_reply.list.Add(data);
                }
                return;
            }
            this.reply = data;
            do_reply(this.reply);
        }

        void UpdatePrice()
        {
            // Needs a valid record and the previous close, because the color is chosen by
            // comparing against it.
            if ((reply == null) || (reply.ErrorCode > 0) || double.IsNaN(preClose))
                return;

            string key = BrushKeys.DataPlain;

            double cur_price = reply.Price;
            // A missing or zero record price falls back to the first-level price for the color
            // decision.
            if (double.IsNaN(cur_price) || cur_price == 0.0f) cur_price = FirstPrice;
            if (cur_price > preClose + 0.001f)
            {
                key = BrushKeys.DataRise;
            }
            else if (cur_price < preClose - 0.001f)
            {
                key = BrushKeys.DataFall;
            }

            var format = "F2";
            Market m = security.Market;
            // Funds, Shanghai B shares and CDRs get three decimals, other markets two.
            if (m.IsOneOfFund() || (security.Market == Markets.ShanghaiStockB) || (security.Market == Markets.ShanghaiCDR))
                format = "F3";
            if (!double.IsNaN(reply.Price))
            {
                TitilePanel.SetData(0, reply.Price > 0 ? reply.Price.ToString(format) : "--", key, BrushKeys.Transparent);
            }
            else
            {
                if (!double.IsNaN(this.FirstPrice))
                {
                    TitilePanel.SetData(0, this.FirstPrice > 0 ? FirstPrice.ToString(format) : "--", key, BrushKeys.Transparent);
                }
                else
                {
                    TitilePanel.SetData(0, "--", key, BrushKeys.Transparent);
                }
            }
        }

        /// <summary>
        /// Lays the volumes out row by row across the rank panels, PerRowCount cells per row; if
        /// label_width plus 2 were 50, a width of 418 would give (418 - 18) / 50 = 8 cells, so
        /// entry 10 goes to row 1, column 2.
        /// </summary>
        public void OnUpdateVolums(List<int> volumes)
        {
            int k = 0;
            int outrow = -1;
            int outcolumn = -1;
            int PerRowCount = ((int)((this.ActualWidth - 18)) / ((int)(RankPanel.label_width + 2)));

            // Two rows of height are reserved for the title panels, and rows never exceed the
            // panels created so far.
            int rows = Math.Min(RankPanles.Count, (int)ActualHeight / RowHeight - 2);
            if (PerRowCount <= 0) return;

            foreach (var el in volumes)
            {
                outrow = k / PerRowCount;
                outcolumn = k % PerRowCount;
                if (outrow < rows)
                {
                    RankPanel item = RankPanles[outrow];
                    item.Visibility = Visibility.Visible;
                    string key = BrushKeys.Transparent;
                    var v = el & 0XFFFFFF;
                    if ((el & 0X8000000) > 0)
                    {
                        key = BigDefualtKey;
                    }
                    // The last cell of the last visible row shows an ellipsis instead of a volume
                    // and stops the layout, marking that more orders exist than fit.
                    if ((outrow == (rows - 1)) && (outcolumn == (PerRowCount - 1)))
                    {
                        item.SetData(outcolumn, "......", volumesKey, key);
                        item.clear_data(outcolumn + 1);
                        break;
                    }

                    var v1 = (double)v;
                    var vv = Math.Round(v1 / security.Market.Info.ShareCountPerUnit, 0);
                    item.SetData(outcolumn, vv.ToString(), volumesKey, key);
                    double width = (((this.ActualWidth - 18)) / PerRowCount) - (0.5f);
                    item.SetLabelWidth(outcolumn, width);
                    // Cells right of the last order in a row, or right of the last column, are
                    // cleared so values from an earlier, longer queue do not remain.
                    if ((k == (this.reply.Volumes.Count - 1)) || (outcolumn == (PerRowCount - 1)))
                    {
                        item.clear_data(outcolumn + 1);
                    }

                    // When the record holds fewer volumes than Total and the row still has room,
                    // an ellipsis follows the last volume to show the queue is truncated.
                    if ((k == (this.reply.Volumes.Count - 1)) && ((this.reply.Total) != (uint)(this.reply.Volumes.Count)) && ((k + 1) % PerRowCount != 0))
                    {
                        item.SetData(outcolumn + 1, "......", volumesKey, key);
                    }
                }
                k++;
            }

            k = 0;
            // Hides every row after the last one written; rows up to outrow were made visible
            // above.
            foreach (var el in RankPanles)
            {
                if (k > outrow) el.Visibility = Visibility.Hidden;
                k++;
            }
        }

        public void OnWidgetSizeChange(object obj, SizeChangedEventArgs args)
        {
            // For example, a new height of 200 gives 200 / 25 - 2 = 6 volume rows; a height under
            // 50 gives a negative value and the method returns.
            int Rank = ((int)(args.NewSize.Height) / RowHeight) - 2;
            if (Rank < 0) return;
            // Panels are only added, never removed, so shrinking just hides the surplus rows.
            if (Rank > RankPanles.Count)
            {
                Helpers.LoopAction(Rank - RankPanles.Count, new Action(() =>
                {
                    RankPanel rp = new RankPanel() { Visibility = Visibility.Collapsed };
                    RankPanles.Add(rp);
                    main_panel.Children.Add(rp);
                }));
            }
            int i = 0;
            foreach (var x in RankPanles)
            {
                // Rows stay hidden until a record exists, and OnUpdateVolums then decides which of
                // them actually show data.
                x.Visibility = (i < Rank && (this.reply != null)) ? Visibility.Visible : Visibility.Hidden;
                i++;
            }
            if ((this.reply != null))
            {
                OnUpdateVolums(this.reply.Volumes);
            }
        }
    }
}
