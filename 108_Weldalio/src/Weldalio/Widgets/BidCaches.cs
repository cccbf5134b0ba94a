/*
 * Caches Level-2 order data for one security: placed orders (委托) and cancelled orders (撤单, buy and
 * sell side), first loaded by request and then kept current by push subscriptions. Each incoming
 * row is merged in three ways under the lock for its kind. It is appended to a raw list, added
 * into a per-price volume total in a buy or sell dictionary, and, in a filter mode, also copied
 * into a volume- or money-filtered list. StartRequestAsync resets the paging cursors, loads the
 * initial orders and cancels, and subscribes to pushes. DoRequestMoreAsync and
 * DoRequestMoreCheDanAsync then request further pages from LastTopTime and LastTopTimeCD, the
 * earliest times seen, and skip order numbers already loaded. UpdateConditionCache rebuilds the
 * filtered lists when the filter changes, the delegate fields notify the UI after merges, and
 * Clear stops every subscription and empties every cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using System.Text.Json;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Holds no security-specific state other than the security property. The request methods drop
    /// replies whose code parameter no longer matches the current security's code.
    /// </summary>
    public class BidCaches
    {
        #region Filed

        /// <summary>
        /// 委托
        /// </summary>
        readonly object _weiTuoSync = new object();
        /// <summary>
        /// 撤单
        /// </summary>
        readonly object _cheDanSync = new object();
        /// <summary>
        /// Starts as Core.Security.BadSecurity, so any request made before security is set uses
        /// that value; the setter never puts a bad value back.
        /// </summary>
        Core.Security _security = Core.Security.BadSecurity;



        #endregion

        #region pro
        /// <summary>
        /// 原始库 委托
        /// </summary>
        public List<BidData> OrderData
        {
            get
            {
                // The lock covers only the read of the reference. Callers get the live list
                // itself, and anything they do with it happens outside _weiTuoSync while
                // InitAllData may be appending under it. The same holds for every collection
                // property below.
                lock (_weiTuoSync)
                {
                    return _orderData;
                }
            }
        }

        /// <summary>
        /// Clears the raw order list and the order-number set together, so a later request-more
        /// page does not skip numbers whose records are already gone.
        /// </summary>
        public void ClearOrderData()
        {
            lock (_weiTuoSync)
            {
                _orderData.Clear();
                setOrderNumbs.Clear();
            }
        }

        /// <summary>
        /// 原始库 撤单
        /// </summary>
        public List<BidData> CheDanData
        {
            get
            {
                lock (_cheDanSync)
                {
                    return _cheDanData;
                }
            }
        }

        /// <summary>
        /// 整合库 委托
        /// </summary>
        public Dictionary<double, BidData> AllWeiTuoBuyDictionary
        {
            get
            {
                lock (_weiTuoSync)
                {
                    return _allWeiTuoBuyDictionary;
                }
            }
        }
        /// <summary>
        /// 整合库 委托
        /// </summary>
        public Dictionary<double, BidData> AllWeiTuoSellDictionary
        {
            get
            {
                lock (_weiTuoSync)
                {
                    return _allWeiTuoSellDictionary;
                }
            }
        }

        /// <summary>
        /// 整合库 撤单
        /// </summary>
        public Dictionary<double, BidData> AllCheDanBuyDictionary
        {
            get
            {
                lock (_cheDanSync)
                {
                    return _allCheDanBuyDictionary;
                }
            }
        }
        /// <summary>
        /// 整合库 撤单
        /// </summary>
        public Dictionary<double, BidData> AllCheDanSellDictionary
        {
            get
            {
                lock (_cheDanSync)
                {
                    return _allCheDanSellDictionary;
                }
            }
        }

        /// <summary>
        /// 索引库 委托 根据手数
        /// </summary>
        public List<BidData> FilterOrderDataVolume
        {
            get
            {
                lock (_weiTuoSync)
                {
                    return _filterOrderDataVolume;
                }
            }
        }
        /// <summary>
        /// 索引库 委托 根据金额
        /// </summary>
        public List<BidData> FilterOrderDataMoney
        {
            get
            {
                lock (_weiTuoSync)
                {
                    return _filterOrderDataMoney;
                }
            }
        }

        /// <summary>
        /// 索引库 撤单 根据手数
        /// </summary>
        public List<BidData> FilterCheDanDataVolume
        {
            get
            {
                lock (_cheDanSync)
                {
                    return _filterCheDanDataVolume;
                }
            }
        }
        /// <summary>
        /// 索引库 撤单 根据金额
        /// </summary>
        public List<BidData> FilterCheDanDataMoney
        {
            get
            {
                lock (_cheDanSync)
                {
                    return _filterCheDanDataMoney;
                }
            }
        }

        /// <summary>
        /// Changing the security only swaps the value: caches, cursors and subscriptions from the
        /// previous security stay in place until Clear and StartRequestAsync run.
        /// </summary>
        public Weldalio.Core.Security security
        {
            get
            {
                return this._security;
            }
            set
            {
                // Null or bad securities and unchanged values are ignored.
                if (Core.Security.IsNullOrBad(value) || _security == value) return;
                _security = value;
            }
        }
        #endregion

        #region UIDelegate
        /// <summary>
        /// Raised after each request merge, and after push merges that add at least one record to
        /// the list the current mode shows.
        /// </summary>
        public UpdateUI UpdateUIChanged;
        public delegate void UpdateUI();

        /// <summary>
        /// UpdateWeiTuoChanged and UpdateCheDanChanged pass IsFromBtnMore, which tells whether the
        /// load came from the more button.
        /// </summary>
        public UpdateWeiTuoUI UpdateWeiTuoChanged;
        public delegate void UpdateWeiTuoUI(UpdateArgs e);

        public UpdateWeiTuoUI UpdateCheDanChanged;

        /// <summary>
        /// Push events receive a PushArgs with the kind of data and the count of the list the
        /// current mode shows.
        /// </summary>
        public pushUpdateUI UpdateWeiTuoUIPushChanged;
        public delegate void pushUpdateUI(PushArgs e);

        public pushUpdateUI UpdateCheDanUIPushChanged;

        #endregion UIDelegate

        #region 过滤字段
        /// <summary>
        /// 查询用的FIELD
        /// </summary>
        List<Core.QuoteField> FieldsList = new List<Core.QuoteField>()
            {
                 QuoteFields.date_time,
                 QuoteFields.transaction_volume,
                 QuoteFields.buy_in,
                 QuoteFields.trade_time,
                 QuoteFields.REQUESTTime
            };

        /// <summary>
        /// 查询用的FIELD_委托
        /// </summary>
        List<Core.QuoteField> WeiTuoFieldsList = new List<Core.QuoteField>()
            {
                 QuoteFields.latest,
                 QuoteFields.volclass,
                 QuoteFields.transaction_volume,
                 QuoteFields.trade_time,
                 QuoteFields.date_time
            };
        #endregion

        /// <summary>
        /// Chooses where new rows also go. Common uses only the raw lists, while FilterVolume and
        /// FilterMoney also copy matching rows into their filtered lists. OnWeiTuoCacheReply and
        /// UpdateConditionCache set it.
        /// </summary>
        BidMode Mode = BidMode.Common;

        /// <summary>
        /// Inclusive lower bound, in volume units in FilterVolume mode or in units of 10000 of
        /// money in FilterMoney mode; e.g. 50 in money mode means Money &gt;= 500000.
        /// </summary>
        int FilterMin;
        /// <summary>
        /// Inclusive upper bound on the same scale; -1 means no upper bound.
        /// </summary>
        int FilterMax;

        /// <summary>
        /// 买入市价单
        /// </summary>
        private const int OrderWeiTuoMarket = 256;
        /// <summary>
        /// 卖出市价单 交易所最优价成交
        /// </summary>
        private const int OrderWeiTuoBest = 1024;

        /// <summary>
        /// 原始库 委托 按委托时间排序
        /// </summary>
        List<BidData> _orderData = new List<BidData>();
        /// <summary>
        /// Holds the order numbers (the date_time field) of every row added to _orderData. It is
        /// consulted only when isRequestMore is set, so a page that overlaps already loaded or
        /// pushed rows does not add them twice.
        /// </summary>
        HashSet<long> setOrderNumbs = new HashSet<long>();
        /// <summary>
        /// 原始库 撤单,按撤单时间排序
        /// </summary>
        List<BidData> _cheDanData = new List<BidData>();
        /// <summary>
        /// 整合库 委托 根据价格整合
        /// </summary>
        Dictionary<double, BidData> _allWeiTuoBuyDictionary = new Dictionary<double, BidData>();
        /// <summary>
        /// Sell-side counterpart of the buy dictionary: each price key maps to one BidData whose
        /// Volume is the summed unit volume at that price.
        /// </summary>
        Dictionary<double, BidData> _allWeiTuoSellDictionary = new Dictionary<double, BidData>();
        /// <summary>
        /// 整合库 撤单 根据价格整合
        /// </summary>
        Dictionary<double, BidData> _allCheDanBuyDictionary = new Dictionary<double, BidData>();
        /// <summary>
        /// Sell-side cancels aggregated per price, filled by InitData when isBuy is false.
        /// </summary>
        Dictionary<double, BidData> _allCheDanSellDictionary = new Dictionary<double, BidData>();
        /// <summary>
        /// 索引库 委托 根据手数
        /// </summary>
        List<BidData> _filterOrderDataVolume = new List<BidData>();
        /// <summary>
        /// 索引库 委托 根据金额
        /// </summary>
        List<BidData> _filterOrderDataMoney = new List<BidData>();
        /// <summary>
        /// 索引库 撤单 根据手数
        /// </summary>
        List<BidData> _filterCheDanDataVolume = new List<BidData>();
        /// <summary>
        /// 索引库 撤单 根据金额
        /// </summary>
        List<BidData> _filterCheDanDataMoney = new List<BidData>();

        /// <summary>
        /// 主请求相关
        /// </summary>
        List<DataPushJob> WeiTuoPushJob = new List<DataPushJob>();
        /// <summary>
        /// After DoSubscribeBuy or DoSubscribeSell, each job list holds the one subscription just
        /// created, because the old contents are stopped and cleared first.
        /// </summary>
        List<DataPushJob> BuyPushJob = new List<DataPushJob>();
        List<DataPushJob> SellPushJob = new List<DataPushJob>();

        /// <summary>
        /// Earliest trade_time seen in order request replies, with -1 meaning unset.
        /// DoRequestMoreAsync sends it as its cursor.
        /// </summary>
        public long LastTopTime = -1;
        /// <summary>
        /// Same cursor for cancels, based on REQUESTTime; DoRequestMoreCheDanAsync sends it.
        /// </summary>
        public long LastTopTimeCD = -1;

        /// <summary>
        /// Order numbers of cancel rows seen, recorded only for rows that carry a date_time field.
        /// </summary>
        HashSet<long> setOrderNumbsCD = new HashSet<long>();

        #region 兼容MP
        /// <summary>
        /// 兼容Mp 请求数据
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="mode"></param>
        public async Task<int> DoRequestMoreAsync(int min, int max,BidMode mode,bool IsFromButtonClick=false)
        {
            #region 慢速 拿一次根据Datetime倒序根据最新时间排列的数据
            // Pages from the cursor LastTopTime with isRequestAll false, passing the same "9999"
            // argument as the other requests.
            DataResponseV2 j = await NewProtocol.DataCenter.RequestLevel2OredrV2(security, new List<QuoteField>() { Weldalio.Core.QuoteFields.latest }, isRequestAll: false, "9999", LastTopTime.ToString());
            // A bad response returns -1 without touching the caches, which separates failure from
            // an empty page (0).
            if (j.IsBad) return -1;
            Level2OrderData reply = new Level2OrderData(j);
            // sort is true because older rows are appended after newer ones, so the raw list has
            // to be reordered by LongTime.
            await OnWeiTuoCacheReply(reply, min, max,mode, true, isRequestMore: true, IsFromButtonClick);
            #endregion
            // Returns the row count of the reply, which includes rows skipped as duplicates, not
            // the number actually added.
            return reply.data.Count;
        }

        /// <summary>
        /// 兼容Mp
        /// </summary>
        public async Task OnWeiTuoCacheReply(Level2OrderData reply, int min, int max, BidMode mode, bool sort, bool isRequestMore,bool IsFromButtonClick)
        {
            if (reply == null) return;
            // Stores the filter arguments first so InitAllData filters the new rows with the same
            // bounds and mode.
            FilterMin = min;
            FilterMax = max;
            Mode = mode;
            var data = reply.data;
            // With isPush false, InitAllData moves LastTopTime down to the earliest trade_time and
            // raises no push events.
            InitAllData(data, isPush: false, isRequestMore);
            if (sort)
            {
                lock (_weiTuoSync)
                {
                    // With sortByCheDanTime false, DoListSort assigns a new list ordered ascending
                    // by LongTime to the field through ref. Holding the lock stops a push from
                    // appending to the old list while it is swapped.
                    DoListSort(ref _orderData, false, false);
                }
            }
            if (Mode.Equals(BidMode.FilterVolume))
            {
                // In a filter mode, the filtered rows InitAllData just appended are replaced by a
                // full rebuild from the raw data. UpdateConditionCache does that rebuild and also
                // raises both update events.
                await UpdateConditionCache(min, max, mode, IsFromButtonClick);
                lock (_weiTuoSync)
                {
                    DoListSort(ref _filterOrderDataVolume, false, false);
                }
            }
            else if (Mode.Equals(BidMode.FilterMoney))
            {
                await UpdateConditionCache(min, max, mode, IsFromButtonClick);
                lock (_weiTuoSync)
                {
                    DoListSort(ref _filterOrderDataMoney, false, false);
                }
            }
            UpdateUIChanged?.Invoke();

            // Here UpdateWeiTuoChanged fires only for unsorted loads or in Common mode. Sorted
            // filter-mode loads get it from UpdateConditionCache, unless both raw lists were empty
            // and it returned early.
            if (!sort || Mode == BidMode.Common)
            {
                UpdateWeiTuoChanged?.Invoke(new UpdateArgs() { IsFromBtnMore = IsFromButtonClick });

            }
        }
        #region 排序
        /// <summary>
        /// Has two paths. With sortByCheDanTime (the default), it sorts in place by CheDanTime, so
        /// the caller's list object stays the same. Otherwise it builds a new list ordered by
        /// LongTime and assigns it through ref, which only takes effect when the argument is the
        /// field itself. The LINQ ordering is stable; List.Sort is not, so equal CheDanTime values
        /// may swap.
        /// </summary>
        private void DoListSort(ref List<BidData> list, bool isDescending = false, bool sortByCheDanTime = true)
        {
            try
            {
                if (sortByCheDanTime)
                {
                    // Lists with 0 or 1 items are left untouched.
                    if (list.Count > 1)
                    {
                        list.Sort((rep1, rep2) =>
                        {
                            if (!isDescending)
                            {
                                return rep1.CheDanTime.CompareTo(rep2.CheDanTime);
                            }
                            else
                            {
                                return rep2.CheDanTime.CompareTo(rep1.CheDanTime);
                            }
                        });
                    }
                }
                else
                {
                    // e.g. LongTime values 930, 925, 931 become 925, 930, 931 when ascending.
                    list = isDescending ? list.OrderByDescending(x => x.LongTime).ToList() : list.OrderBy(x => x.LongTime).ToList();
                }
            }
            catch (Exception e)
            {
                // On any exception the list keeps its previous order, and only a fixed message is
                // logged.
                Logger.Info("DoListSort error", true);
            }
        }
        #endregion
        #region 委托相关
        private async Task DoRequestEntrustmentAsync(bool isCheckNew,int min,int max,BidMode mode)
        {
            // Starts from cursor "0", and isRequestAll is the inverse of isCheckNew.
            DataResponseV2 j = await NewProtocol.DataCenter.RequestLevel2OredrV2(security, new List<QuoteField>() { Weldalio.Core.QuoteFields.latest }, isRequestAll: !isCheckNew, "9999", "0");
            // If the reply's code parameter no longer equals the current security's code, the
            // security changed during the await. The reply is then dropped and no subscription is
            // made.
            if (j.Request != null && j.Request.Parameters.ContainsKey("code") && security.Code.ToString() != j.Request.Parameters["code"]) return;
            Level2OrderData reply = new Level2OrderData(j);
            // sort is false, so rows keep their arrival order and UpdateWeiTuoChanged fires in
            // every mode.
            await OnWeiTuoCacheReply(reply, min, max, mode, false, isRequestMore: false, IsFromButtonClick: false);
            // Subscribing only after the initial rows are merged means pushed rows are appended
            // behind them.
            DoSubscribeEntrustment();
        }
        private void DoSubscribeEntrustment()
        {
            // The previous job list is stopped before it is emptied and replaced.
            if (WeiTuoPushJob != null)
                WeiTuoPushJob.Stop();

            WeiTuoPushJob.Clear();
            
            // WeiTuoFieldsList supplies exactly the fields InitAllData reads: latest, volclass,
            // transaction_volume, trade_time and date_time.
            var push_job = NewProtocol.DataCenter.SubscribeLevel2Order(10206, security, WeiTuoFieldsList);
            push_job.Pushed += WeiTuoPushJob_Pushed;
            WeiTuoPushJob.Add(push_job);

        }
        #endregion

        #region 买单撤单
        private async Task DelBuyRequestAsync(bool isRequestAll)
        {
            // The 221 request is the one merged as buy-side cancels.
            DataResponseV2 j = await NewProtocol.DataCenter.RequestLevel2OneByeOneV2(221, security, new List<QuoteField>() { Weldalio.Core.QuoteFields.latest }, isRequestAll: isRequestAll, "9999", "0");
            if (j.Request != null && j.Request.Parameters.ContainsKey("code") && security.Code.ToString() != j.Request.Parameters["code"]) return;

            Level2OrderData reply = new Level2OrderData(j);
            // Buy-side rows go to _allCheDanBuyDictionary and get Volclass 1.
            OnCancelOrderCacheReply(reply, IsFromButtonClick: false, isMore: false, isBuy: true);
            DoSubscribeBuy();
        }
        private void DoSubscribeBuy()
        {
            if (BuyPushJob != null)
                BuyPushJob.Stop();
            BuyPushJob.Clear();

            // FieldsList supplies the fields InitData reads: buy_in as price, REQUESTTime as
            // cancel time, transaction_volume, trade_time and date_time.
            var push_job = NewProtocol.DataCenter.SubscribeLevel2Order(10202, security, FieldsList);
            push_job.Pushed += BuyPushJob_Pushed;
            BuyPushJob.Add(push_job);
        }
        #endregion

        #region 卖单撤单
        private async Task DelSellRequestAsync(bool isRequestAll)
        {
            // The 222 request is merged as sell-side cancels, with Volclass 2.
            DataResponseV2 j = await NewProtocol.DataCenter.RequestLevel2OneByeOneV2(222, security, new List<QuoteField>() { Weldalio.Core.QuoteFields.latest }, isRequestAll: isRequestAll, "9999", "0");
            if (j.Request != null && j.Request.Parameters.ContainsKey("code") && security.Code.ToString() != j.Request.Parameters["code"]) return;

            Level2OrderData reply = new Level2OrderData(j);
            OnCancelOrderCacheReply(reply, IsFromButtonClick: false, isMore: false, isBuy: false);
            DoSubscribeSell();
        }

        private void DoSubscribeSell()
        {
            if (SellPushJob != null)
                SellPushJob.Stop();
            SellPushJob.Clear();

            var push_job = NewProtocol.DataCenter.SubscribeLevel2Order(10203, security, FieldsList);
            push_job.Pushed += SellPushJob_Pushed;
            SellPushJob.Add(push_job);
        }
        #endregion

        #region 数据推送
        void WeiTuoPushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            // The push payload is cast with as and merged with isPush true. LastTopTime is
            // therefore not moved to pushed times, and a push event fires only when a row enters
            // the list the current mode shows.
            Level2OrderData e = new Level2OrderData(data_response as DataResponseV2);
            InitAllData(e.data, isPush: true, isRequestMore: false);
        }
        #endregion
        #endregion

        #region 兼容MP 
        public async Task<int> DoRequestMoreCheDanAsync(int min, int max,BidMode mode, bool IsFromButtonClick=false)
        {
            //买方 撤单
            int oldCount = _cheDanData.Count;
            // Buy-side page starting from LastTopTimeCD.
            DataResponseV2 j = await NewProtocol.DataCenter.RequestLevel2OneByeOneV2(221, security, new List<QuoteField>() { Weldalio.Core.QuoteFields.latest }, isRequestAll: false, "9999"
                , LastTopTimeCD.ToString());
            // Unlike the initial loads, a reply without a Request is also rejected. Both that case
            // and a code mismatch return 0.
            if (j.Request == null || (j.Request.Parameters.ContainsKey("code") && security.Code.ToString() != j.Request.Parameters["code"])) return 0;

            Level2OrderData reply = new Level2OrderData(j);
            // Merging the buy page can lower LastTopTimeCD before the sell request below reads it,
            // so the two sides may start from different cursors.
            OnCancelOrderCacheReply(reply, IsFromButtonClick, isMore: true, isBuy: true);
            //卖方 撤单
            j = await NewProtocol.DataCenter.RequestLevel2OneByeOneV2(222, security, new List<QuoteField>() { Weldalio.Core.QuoteFields.latest }, isRequestAll: false, "9999"
                , LastTopTimeCD.ToString());
            if (j.Request == null || (j.Request.Parameters.ContainsKey("code") && security.Code.ToString() != j.Request.Parameters["code"])) return 0;

            reply = new Level2OrderData(j);
            OnCancelOrderCacheReply(reply, IsFromButtonClick, isMore: true, isBuy: false);

            // Growth of the raw cancel list across both pages; e.g. 120 before, with 20 buy and 15
            // sell rows added, gives 35. Rows pushed during the awaits are counted too.
            int count = _cheDanData.Count - oldCount;
            return count;
        }

        /// <summary>
        /// For each row, it reads the fields, skips duplicates when requesting more, updates the
        /// cursor, and adds the unit volume to the side's price dictionary. It then appends a
        /// BidData to the raw list and the order-number set, and copies it to the filtered list
        /// when it passes the current filter. All of this happens under _weiTuoSync, and events
        /// fire after the lock is released. Any exception, such as a row missing a field key, is
        /// swallowed, and rows merged before it stay merged.
        /// </summary>
        public void InitAllData(List<Dictionary<Field, FieldValue>> data, bool isPush, bool isRequestMore)
        {
            try
            {
                int addCount = 0;
                int allCount = 0;
                lock (_weiTuoSync)
                {
                    foreach (Dictionary<Field, FieldValue> item in data)
                    {
                        // The date_time field serves as the order number.
                        long orderNumb = item[Weldalio.Core.QuoteFields.date_time].ValueAsInt64();
                        if (isRequestMore && setOrderNumbs.Contains(orderNumb)) continue;

                        int volclass = item[Weldalio.Core.QuoteFields.volclass].ValueAsInt32();
                        double pri = item[Weldalio.Core.QuoteFields.latest].ValueAsDouble();
                        int vol = item[Weldalio.Core.QuoteFields.transaction_volume].ValueAsInt32();
                        // Integer division to trading units: e.g. 1250 shares at 100 per unit
                        // gives 12, and the remainder is dropped.
                        int volUnit = vol / (int)security.Market.Info.ShareCountPerUnit;
                        long dateTime = item[Weldalio.Core.QuoteFields.trade_time].ValueAsInt64();
                        // Request replies move LastTopTime down to the earliest trade_time; e.g.
                        // times 930 then 925 take it from -1 to 930 to 925. A push into an unset
                        // cursor sets it to 0 instead, and later rows then replace it only with a
                        // trade_time below 0.
                        if (LastTopTime == -1 || dateTime < LastTopTime)
                        {
                            LastTopTime = isPush? (LastTopTime == -1 ? 0 : LastTopTime) : dateTime;
                        }

                        //整合库
                        //和极简委托字卖出方向匹配
                        if ((volclass & 1) != 0)
                        {
                            // Bit 1 of volclass means buy and is tested before bit 2, so a row
                            // with both bits counts as buy only. Rows with neither bit skip
                            // aggregation and are logged, but still go to the raw list.
                            if (_allWeiTuoBuyDictionary.ContainsKey(pri))
                            {
                                // Volume accumulates per price; e.g. 12 and then 5 units at 10.5
                                // give 17.
                                _allWeiTuoBuyDictionary[pri].Volume = _allWeiTuoBuyDictionary[pri].Volume + volUnit;
                            }
                            else
                            {
                                BidData bdTemp = new BidData(volUnit, pri);
                                _allWeiTuoBuyDictionary[pri] = bdTemp;
                            }
                        }
                        else if ((volclass & 2) != 0)
                        {
                            if (_allWeiTuoSellDictionary.ContainsKey(pri))
                            {
                                _allWeiTuoSellDictionary[pri].Volume = _allWeiTuoSellDictionary[pri].Volume + volUnit;
                            }
                            else
                            {
                                BidData bdTemp = new BidData(volUnit, pri);
                                _allWeiTuoSellDictionary[pri] = bdTemp;
                            }
                        }
                        else
                        {
                            // The trade_time conversion is used only for the log line.
                            var t = Sdk.Misc.converter.to_datetime(dateTime);
                            Logger.Info("time=" + t.ToString("yyyy/MM/dd/HH:mm:ss") + "volclass=" + volclass + "volume=" + volUnit + "latest=" + pri, true);
                        }

                        //原始库
                        BidData bd = new BidData(volUnit, pri);
                        // The raw share count is kept next to the unit volume.
                        bd.OringinVolume = vol;
                        bd.Volclass = volclass;
                        bd.LongTime = dateTime;
                        bd.OrderNumb = orderNumb;

                        //evt_by_quote 0x00000100买入市价单/0x00000400卖出市价单 交易所最优价成交
                        //将MARKET(市价单)的标识保存到BidData中
                        if ((volclass & OrderWeiTuoMarket) > 0 || (volclass & OrderWeiTuoBest) > 0)
                        {
                            // Either market flag bit sets IsMarketPrice; the row is still
                            // aggregated under its latest price above.
                            bd.IsMarketPrice = true;
                        }

                        _orderData.Add(bd);//原始库
                        // Recorded for every added row, including pushed and initially loaded
                        // ones, so later pages can skip them.
                        setOrderNumbs.Add(orderNumb);
                        // allCount ends as the size of the list the current mode shows, and that
                        // size is reported in the push event.
                        if (Mode.Equals(BidMode.Common))
                        {
                            addCount++;
                            allCount = _orderData.Count;
                        }
                        else
                        {
                            if (Mode.Equals(BidMode.FilterVolume))
                            {
                                // Both bounds are inclusive; e.g. min 10 with max -1 keeps every
                                // Volume of 10 or more.
                                if (bd.Volume >= FilterMin)
                                {
                                    if (FilterMax == -1 || bd.Volume <= FilterMax)
                                    {
                                        _filterOrderDataVolume.Add(new BidData(bd));
                                        addCount++;
                                        allCount = _filterOrderDataVolume.Count;
                                    }
                                }
                            }
                            else if (Mode.Equals(BidMode.FilterMoney))
                            {
                                // e.g. FilterMin 50 and FilterMax 100 keep Money from 500000 to
                                // 1000000, both inclusive.
                                if (bd.Money >= FilterMin * 10000d)
                                {
                                    if (FilterMax == -1 || bd.Money <= FilterMax * 10000d)
                                    {
                                        _filterOrderDataMoney.Add(new BidData(bd));
                                        addCount++;
                                        allCount = _filterOrderDataMoney.Count;
                                    }
                                }
                            }
                        }
                    }
                }

                // Only pushes that added a visible row notify here; request loads leave
                // notification to their callers.
                if (addCount > 0 & isPush)
                {
                    PushArgs e = new PushArgs(BidPushType.WeiTuo, allCount, 0);
                    UpdateWeiTuoUIPushChanged?.Invoke(e);
                    UpdateUIChanged?.Invoke();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 兼容MP
        /// </summary>
        public void OnCancelOrderCacheReply(Level2OrderData reply, bool IsFromButtonClick, bool isMore, bool isBuy)
        {
            // A null reply changes nothing and raises no events.
            if (reply == null) return;
            //获取撤单数据
            var data = reply.data;
            // With isPush false, LastTopTimeCD moves and no push events fire.
            InitData(data, isPush: false, isRequestMore: isMore, isBuy);
            // Picks the list the current mode shows; for any other mode it stays null and nothing
            // is sorted.
            List<BidData> resList = null;
            if (Mode.Equals(BidMode.Common))
            {
                resList = _cheDanData;
            }
            else if (Mode.Equals(BidMode.FilterVolume))
            {
                resList = _filterCheDanDataVolume;
            }
            else if (Mode.Equals(BidMode.FilterMoney))
            {
                resList = _filterCheDanDataMoney;
            }
            if (resList != null)
            {
                lock (_cheDanSync)
                {
                    // The default DoListSort sorts in place by CheDanTime, so sorting through this
                    // local still orders the field's own list.
                    DoListSort(ref resList);
                }
            }
            UpdateUIChanged?.Invoke();
            // Both events fire even when the reply had no rows.
            UpdateCheDanChanged?.Invoke(new UpdateArgs() { IsFromBtnMore = IsFromButtonClick }); 
        }

        #region 重新请求数据
        /// <summary>
        /// Pushed buy-side cancels are merged with isPush true, so the cursor is left alone and a
        /// push event fires when a visible row is added.
        /// </summary>
        void BuyPushJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            Level2OrderData e = new Level2OrderData(data_response as DataResponseV2);
            InitData(e.data, isPush: true, isRequestMore: false, isBuy: true);
        }
        void SellPushJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            Level2OrderData e = new Level2OrderData(data_response as DataResponseV2);
            InitData(e.data, isPush: true, isRequestMore: false, isBuy: false);
        }
        /// <summary>
        /// Works like InitAllData but for cancels, under _cheDanSync. The side comes from isBuy
        /// instead of volclass, the price from buy_in and the cancel time from REQUESTTime.
        /// Exceptions are logged, and rows merged before the failure stay merged.
        /// </summary>
        public void InitData(List<Dictionary<Field, FieldValue>> data,bool isPush,bool isRequestMore,bool isBuy)
        {
            try
            {
                int addCount = 0;
                int allCount = 0;
                lock (_cheDanSync)
                {
                    foreach (Dictionary<Field, FieldValue> item in data)
                    {
                        // Only rows carrying date_time take part in duplicate checks; rows without
                        // it are always added.
                        if(item.TryGetValue(QuoteFields.date_time, out FieldValue orderNumbTemp))
                        {
                            long orderNumb = orderNumbTemp.ValueAsInt64();
                            if (isRequestMore && setOrderNumbsCD.Contains(orderNumb)) continue;
                            setOrderNumbsCD.Add(orderNumb);
                        }

                        double pri = item[Weldalio.Core.QuoteFields.buy_in].ValueAsDouble();
                        long cheDanTime = item[Weldalio.Core.QuoteFields.REQUESTTime].ValueAsInt64();
                        int vol = item[Weldalio.Core.QuoteFields.transaction_volume].ValueAsInt32();
                        int volUnit = vol / (int)security.Market.Info.ShareCountPerUnit;
                        long dateTime = item[Weldalio.Core.QuoteFields.trade_time].ValueAsInt64();

                        // Same cursor rule as LastTopTime, but applied to the cancel time.
                        if (LastTopTimeCD == -1 || cheDanTime < LastTopTimeCD)
                        {
                            LastTopTimeCD = isPush ? (LastTopTimeCD == -1 ? 0 : LastTopTimeCD) : cheDanTime;
                        }

                        // Both sides share the same logic; only the target dictionary differs.
                        var keyValuePairs = isBuy ? _allCheDanBuyDictionary : _allCheDanSellDictionary;
                        if (keyValuePairs.ContainsKey(pri))
                        {
                            keyValuePairs[pri].Volume = keyValuePairs[pri].Volume + volUnit;
                        }
                        else
                        {
                            BidData bdTemp = new BidData(volUnit, pri);
                            keyValuePairs[pri] = bdTemp;
                        }

                        BidData bd = new BidData(volUnit, pri);
                        bd.OringinVolume = vol;
                        // Volclass 1 or 2 comes from the request side and matches the bits
                        // InitAllData tests for orders.
                        bd.Volclass = isBuy ? 1 : 2;
                        bd.LongTime = dateTime;
                        bd.LongCheDanTime = cheDanTime;
                        //原始库
                        _cheDanData.Add(bd);

                        if (Mode.Equals(BidMode.Common))
                        {
                            addCount++;
                            allCount = _cheDanData.Count;
                        }
                        else
                        {
                            if (Mode.Equals(BidMode.FilterVolume))
                            {
                                // Inclusive volume bounds, with -1 as no maximum.
                                if (bd.Volume >= FilterMin)
                                {
                                    if (FilterMax == -1 || bd.Volume <= FilterMax)
                                    {
                                        _filterCheDanDataVolume.Add(new BidData(bd));
                                        addCount++;
                                        allCount = _filterCheDanDataVolume.Count;
                                    }
                                }
                            }
                            else if (Mode.Equals(BidMode.FilterMoney))
                            {
                                // Money bounds are scaled by 10000, as for orders.
                                if (bd.Money >= FilterMin * 10000d)
                                {
                                    if (FilterMax == -1 || bd.Money <= FilterMax * 10000d)
                                    {
                                        _filterCheDanDataMoney.Add(new BidData(bd));
                                        addCount++;
                                        allCount = _filterCheDanDataMoney.Count;
                                    }
                                }
                            }
                        }
                    }
                }

                // Push notification happens only when at least one visible cancel row was added.
                if (addCount > 0 & isPush)
                {
                    PushArgs e = new PushArgs(BidPushType.Chedan, allCount, 0);
                    UpdateCheDanUIPushChanged?.Invoke(e);
                    UpdateUIChanged?.Invoke();
                }
            }
            catch
            {
                // Only a fixed message is logged; the exception is discarded.
                Logger.Info("BidCahces InitData error", true);
            }
        }
        #endregion 重新请求数据
        #endregion

        #region 条件改变对应的缓存，点击条件

        /// <summary>
        /// 兼容MP
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="mode"></param>
        public async Task UpdateConditionCache(int min, int max, BidMode mode, bool IsFromButtonClick = false)
        {
            //如果首先点击条件查询，此方法直接跳过
            if (_orderData.Count == 0 && _cheDanData.Count == 0) return;

            // Returns early, with no events, when both raw lists are empty. The work runs on the
            // thread pool, so the update events fire on a pool thread. Each filtered list is
            // rebuilt from the whole raw list, replaces the field, and is then sorted: orders by
            // LongTime and cancels by CheDanTime.
            await Task.Run(() =>
            {
                Mode = mode;
                FilterMin = min;
                FilterMax = max;
                if (Mode.Equals(BidMode.FilterVolume))
                {
                    //1)datd数据结构化并挑选重写赋值_filterOrderDataVolume
                    lock (_weiTuoSync)
                    {
                        // e.g. raw volumes 5, 12 and 40 with min 10 and max 30 keep only 12; with
                        // max -1 they keep 12 and 40.
                        _filterOrderDataVolume = _orderData.Where(item => item.Volume >= FilterMin && (FilterMax == -1 || item.Volume <= FilterMax)).Select((item) => new BidData(item)).ToList();
                        DoListSort(ref _filterOrderDataVolume, false, false);
                    }
                    //2)datd数据结构化并挑选重写赋值_filterCheDanDataVolume
                    lock (_cheDanSync)
                    {
                        _filterCheDanDataVolume = _cheDanData.Where(item => item.Volume >= FilterMin && (FilterMax == -1 || item.Volume <= FilterMax)).Select((item) => new BidData(item)).ToList();
                        DoListSort(ref _filterCheDanDataVolume);
                    }

                }
                else if (Mode.Equals(BidMode.FilterMoney))
                {
                    //1)datd数据结构化并挑选重写赋值_filterOrderDataMoney
                    lock (_weiTuoSync)
                    {
                        // The money bounds use the min and max parameters, the same values just
                        // stored in FilterMin and FilterMax.
                        _filterOrderDataMoney = _orderData.Where(item => item.Money >= min * 10000d && (FilterMax == -1 || item.Money <= max * 10000d)).Select((item) => new BidData(item)).ToList();
                        DoListSort(ref _filterOrderDataMoney, false, false);
                    }
                    //2)datd数据结构化并挑选重写赋值_filterCheDanDataMoney
                    lock (_cheDanSync)
                    {
                        _filterCheDanDataMoney = _cheDanData.Where(item => item.Money >= min * 10000d && (FilterMax == -1 || item.Money <= max * 10000d)).Select((item) => new BidData(item)).ToList();
                        DoListSort(ref _filterCheDanDataMoney);
                    }
                }
                // Both events fire in every mode, including Common, where no list was rebuilt.
                UpdateWeiTuoChanged?.Invoke(new UpdateArgs() { IsFromBtnMore = IsFromButtonClick });
                UpdateCheDanChanged?.Invoke(new UpdateArgs() { IsFromBtnMore = IsFromButtonClick });
            });
        }
        #endregion

        #region Find
        /// <summary>
        /// The buy side returns price levels strictly below p, and the sell side strictly above p.
        /// The list holds the same BidData objects stored in the dictionaries, in dictionary
        /// enumeration order rather than price order.
        /// </summary>
        public List<BidData> FindFromWeiTuoDicListDataWhere(double p,bool isBuy)
        {
            lock (_weiTuoSync)
            {
                List<BidData> temp = new List<BidData>();
                if (isBuy)
                {
                    var dictionary = _allWeiTuoBuyDictionary.Where(ite => ite.Key < p).ToDictionary(ite => ite.Key, ite => ite.Value);
                    temp.AddRange(dictionary.Values.ToList());
                }
                else
                {
                    var dictionary = _allWeiTuoSellDictionary.Where(ite => ite.Key > p).ToDictionary(ite => ite.Key, ite => ite.Value);
                    temp.AddRange(dictionary.Values.ToList());
                }
                return temp;
            }
        }
        /// <summary>
        /// A new list of all price levels on one side, built under the lock; its entries are the
        /// live dictionary objects.
        /// </summary>
        public List<BidData> FindFromWeiTuoDicListData(bool isBuy)
        {
            lock (_weiTuoSync)
            {
                List<BidData> temp = new List<BidData>();
                if (isBuy)
                {
                    temp.AddRange(_allWeiTuoBuyDictionary.Values.ToList());
                }
                else
                {
                    temp.AddRange(_allWeiTuoSellDictionary.Values.ToList());
                }
                return temp;
            }
        }
        /// <summary>
        /// Returns the stored object for an exact double price key, or null when that price has no
        /// level.
        /// </summary>
        public BidData FindFromWeiTuoDic(double p, bool isBuy)
        {
            lock (_weiTuoSync)
            {
                if (isBuy)
                {
                    if (_allWeiTuoBuyDictionary.ContainsKey(p)) return _allWeiTuoBuyDictionary[p];
                }
                else
                {
                    if (_allWeiTuoSellDictionary.ContainsKey(p)) return _allWeiTuoSellDictionary[p];
                }
                return null;
            }
        }
        /// <summary>
        /// Exact-price lookup for cancels, returning the stored object or null.
        /// </summary>
        public BidData FindFromCheDanDic(double p, bool isBuy)
        {
            lock (_cheDanSync)
            {
                if (isBuy)
                {
                    if (_allCheDanBuyDictionary.ContainsKey(p)) return _allCheDanBuyDictionary[p];
                }
                else
                {
                    if (_allCheDanSellDictionary.ContainsKey(p)) return _allCheDanSellDictionary[p];
                }
                return null;
            }
        }
        #endregion

        #region 兼容MP

        /// <summary>
        /// 首次请求数据，开始订阅
        /// </summary>
        public async Task StartRequestAsync(bool isCheckNew, int min, int max,BidMode mode)
        {
            // Resets both cursors so the initial loads set them from scratch; the caches
            // themselves are not cleared here.
            LastTopTime = -1;
            LastTopTimeCD = -1;
            Logger.Info("*****开始发送********", true);
            // The three loads run one after another, each awaited on the thread pool: orders, then
            // buy cancels, then sell cancels. Each one subscribes to pushes after its load.
            await Task.Run(async () => 
            {
                await DoRequestEntrustmentAsync(isCheckNew,min,max,mode);
            });

            await Task.Run(async () =>
            {
                // isRequestAll is !isCheckNew, the same as for orders.
                await DelBuyRequestAsync(!isCheckNew);
            });
            
            await Task.Run(async () =>
            {
                await DelSellRequestAsync(!isCheckNew);
            });
            
        }

        /// <summary>
        /// 兼容MP
        /// </summary>
        public void Clear()
        {
            // Each property takes its lock only to read the reference, so the Clear calls
            // themselves run outside the locks.
            AllWeiTuoBuyDictionary.Clear();
            AllWeiTuoSellDictionary.Clear();
            AllCheDanBuyDictionary.Clear();
            AllCheDanSellDictionary.Clear();
            CheDanData.Clear();
            // ClearOrderData also empties setOrderNumbs, unlike the other clears here.
            ClearOrderData();
            FilterOrderDataVolume.Clear();
            FilterOrderDataMoney.Clear();
            FilterCheDanDataVolume.Clear();
            FilterCheDanDataMoney.Clear();
            // Stopping and emptying the job lists ends the order, sell and buy pushes.
            if (WeiTuoPushJob != null)
                WeiTuoPushJob.Stop();
            WeiTuoPushJob.Clear();

            if (SellPushJob != null)
                SellPushJob.Stop();
            SellPushJob.Clear();

            if (BuyPushJob != null)
                BuyPushJob.Stop();
            BuyPushJob.Clear();

            // Cursors go back to unset, so the next load starts them again.
            LastTopTime = -1;
            LastTopTimeCD = -1;
            setOrderNumbsCD.Clear();
        }
        #endregion
    }
}
