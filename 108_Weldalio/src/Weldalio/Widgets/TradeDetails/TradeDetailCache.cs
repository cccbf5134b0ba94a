/*
 * Caches the tick-by-tick trades of one security as (timestamp, detail) pairs in ascending time
 * order, oldest first. Replies to history requests are prepended through on_cache_reply or
 * OnCacheReplyFullData, and live pushes are appended through on_cache_push. Each of these paths
 * also computes RevertData runs and then raises UpdateUIChanged or UpdateUIPushChanged so the view
 * can reload. The view reads windows of the list by time, by position, from the tail, or around a
 * linked group of trades found by get_selected_data. Each window carries its cache offset and the
 * 1-based rank of its first row among trades with the same stamp. Changing the security,
 * MarketChanged and Clear empty the shared state, so the next reply or push is treated as a first
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Context.Misc;

namespace Weldalio.Widgets.TradeDetails
{
    /// <summary>
    /// CalcAllReverData, CheckFirstData, GetStampTimer and the public fields run without _lock,
    /// while the reply, push and read methods take it.
    /// </summary>
    public class TradeDetailCache
    {
        #region UpdateUI
        /// <summary>
        /// updateCount is how many rows a reply added: the whole cache on a first load, the net
        /// growth on a prepend, and 0 when the reply carried an error; scrollCount is passed
        /// through from the caller unchanged.
        /// </summary>
        public delegate void UpdateUI(int updateCount, int scrollCount);
        public UpdateUI UpdateUIChanged;

        /// <summary>
        /// Raised with the number of items in a push batch, and only while the cache is not paused.
        /// </summary>
        public delegate void pushUpdateUI(int count);

        public pushUpdateUI UpdateUIPushChanged;
        #endregion
        /// <summary>
        /// Guards the cache state below; C# lock is reentrant, so handlers invoked while it is held
        /// may call back into this cache on the same thread.
        /// </summary>
        private readonly object _lock = new object();
        
		/// <summary>
		/// Stamps of the oldest and newest cached trades; an _end of 0 or less means the cache is
		/// empty and the next reply or push is a first load.
		/// </summary>
		private long _begin;
        private long _end;
        /// <summary>
        /// Only replies and pushes whose code equals this value are accepted; setting it through
        /// the security property also resets the cache.
        /// </summary>
        public Security _security = Security.BadSecurity;
        /// <summary>
        /// Pause flag: while it is set, pushes are still cached, but UpdateUIPushChanged is not
        /// raised.
        /// </summary>
        private bool isStop = false;
        /// <summary>
        /// True after a reset, until a reply or push is accepted.
        /// </summary>
        private bool _isFirst = true;

        /// <summary>
        /// Filled only when a linked run is longer than one screen; it then holds the whole run
        /// plus its last screen, and the other layout cases empty it.
        /// </summary>
        public CurTimeDetailData SpecialData = new CurTimeDetailData
        {
            valuelist = new List<Tuple<long, TradeDetailData>>()
        };
        
        /// <summary>
        /// Accumulates every RevertData run computed by CalcAllReverData until a reset.
        /// </summary>
        public List<RevertData> _RevertDataList = new List<RevertData>();
        /// <summary>
        /// Last linked run found, as cache indices plus a slice of _data; when older trades are
        /// prepended, its indices are shifted by the cache's growth and the slice is taken again.
        /// </summary>
        public CurTimeDetailData LinkDataCache = new CurTimeDetailData
        {
            valuelist = new List<Tuple<long, TradeDetailData>>()
        };     

        /// <summary>
        /// Null until the first reply or push. TimeIndexSearch and FindLowerBound depend on the
        /// ascending stamp order.
        /// </summary>
        private List<Tuple<long, TradeDetailData>> _data;

        /// <summary>
        /// Set to true by each accepted reply and by Clear, and to false by MarketChanged or a
        /// change of security.
        /// </summary>
        private bool _lastRequestHasNewData = true;

        public TradeDetailCache()
        {
        }

        /// <summary>
        /// Locked read of the cached begin stamp; on_cache_reply compares requests against begin -
        /// 1 to decide whether a reply joins onto the cache.
        /// </summary>
        public long begin
        {
            get
            {
                lock (_lock)
                {
                    return this._begin;
                }
            }
        }

        public long end
        {
            get
            {
                lock (_lock)
                {
                    return this._end;
                }
            }
        }

        /// <summary>
        /// Toggles the pause, and only on the change into the paused state sends an action report
        /// through WeldalioBratenor with the fixed arguments shown.
        /// </summary>
        public void ChangeState()
        {
            lock (_lock)
            {

                isStop = !isStop;
            }
            if (isStop)
            {
                WeldalioBratenor.Current.SendActionAnywhere(25019, PageNames.QuotationPage, BratenorInputDevice.Unknown,
                    BratenorUserInput.Unknown, BratenorBurying.Unknown, new[] {"暂停逐笔成交", "level2"});
            }
        }

        /// <summary>
        /// Sets the pause flag directly, without the action report that ChangeState sends.
        /// </summary>
        public void SetIsStop(bool isStop)
        {
            lock (_lock)
            {
                this.isStop = isStop;
            }
        }

        /// <summary>
        /// Empties the cache for a market switch and sets _isFirst, leaving the pause flag and the
        /// security as they are; _lastRequestHasNewData ends up false, unlike with Clear.
        /// </summary>
        public void MarketChanged()
        {
            lock (_lock)
            {
                _isFirst = true;
                _data?.Clear();
                SpecialData.valuelist.Clear();
                LinkDataCache.valuelist.Clear();
                _RevertDataList.Clear();
                _begin = 0;
                _end = 0;
                _uniqueId = 0;
                _lastRequestHasNewData = false;
            }
        }

        public Security security
        {
            // Any assignment, even of the current value, marks the next data as first; only a
            // value that differs by != clears the trades, the link and special runs, the
            // RevertData runs, the pause flag and the unique id.
            set
            {
                lock (_lock)
                {
                    _isFirst = true;
                    if (this._security != value)
                    {
                        _data?.Clear();
                        SpecialData.valuelist.Clear();
                        LinkDataCache.valuelist.Clear();
                        _RevertDataList.Clear();
                        _begin = 0;
                        _end = 0;
                        isStop = false;
                        _uniqueId = 0;
                        _lastRequestHasNewData = false;
                    }

                    this._security = value;
                }
            }
        }

        public bool IsStop
        {
            get
            {
                lock (_lock)
                {
                    return this.isStop;
                }
            }
        }

        /// <summary>
        /// True after a reset until a reply or push is accepted, or until an error reply arrives
        /// through on_cache_reply.
        /// </summary>
        public bool isFirst
        {
            get
            {
                lock (_lock)
                {
                    return _isFirst;
                }
            }
        }

        /// <summary>
        /// Binary search that returns the last index whose stamp equals targetTime, or -1; on a
        /// match it keeps searching to the right. With stamps [5,7,7,7,9] and target 7 it returns
        /// 3.
        /// </summary>
        private static int TimeIndexSearch(List<Tuple<long, TradeDetailData>> data, long targetTime)
        {
            int left = 0, right = data.Count - 1;
            int res = -1;

            while (left <= right)
            {
                int mid = left + (right - left) / 2;

                if (data[mid].Item1 == targetTime)
                {
                    res = mid;
                    left = mid + 1;
                }
                else if (data[mid].Item1 < targetTime)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }

            return res;
        }

        /// <summary>
        /// Looks for a run of bidsCount consecutive trades that ends on a trade at the given time
        /// and price and whose volumes add up to volume within ±offset. It stores the run in
        /// LinkDataCache and returns a window of count rows that shows it. keyIndex is the last
        /// cached trade at time, as found by TimeIndexSearch.
        /// </summary>
        private CurTimeDetailData FindLinkData(int keyIndex, double price, double volume, int bidsCount, long time, int count,int offset)
        {
            var resultData = new CurTimeDetailData();

            int originF = -1;
            int toF = -1;
            int i = keyIndex;
            int linkIndex = keyIndex;

            //查找关键数据从开始位置
            int BidsCount = bidsCount;
            double transVolume = volume;

            // Each pass starts one trade earlier within the same second; once linkIndex leaves
            // that second, the search ends with nothing found.
            while (linkIndex >= 0 && _data[linkIndex].Item1 == time)
            {
                // Walks down to the first trade with exactly the requested price; reaching another
                // timestamp first ends the search empty.
                while (linkIndex >= 0)
                {
                    var cur = _data[linkIndex];
                    if (cur.Item1 != time)
                    {
                        return resultData;
                    }
                    if (cur.Item2.LastPrice == price)
                    {
                        originF = linkIndex;
                        break;
                    }

                    linkIndex--;
                }

                if (originF == -1)
                {
                    return resultData;
                }

                i = linkIndex;
                // Consumes trades backwards from the price match, possibly into earlier seconds.
                // Example: volume 300, bidsCount 2, offset 0, rows 8 and 9 holding 100 and 200,
                // match at 9: after row 9, 100 remains with 1 bid left; after row 8, 0 remains
                // with 0 left, so toF is 8.
                for (; i >= 0 && BidsCount >= 0; i--)
                {
                    var cur = _data[i];
                    var data = cur.Item2;
                    transVolume -= data.TransactionVolume;
                    BidsCount--;

                    if (transVolume >= -offset && transVolume <= offset && BidsCount == 0)
                    {
                        resultData.bFind = true;
                        toF = i;
                        resultData.CacheIndex = toF;
                        break;
                    }
                }

                if (resultData.bFind)
                {
                    break;
                }

                //从关联数据找不到找其他时间的关联数据
                linkIndex--;
                // The bid and volume budget is restored before the retry from the next earlier
                // trade.
                BidsCount = bidsCount;
                transVolume = volume;
            }

            if (!resultData.bFind)
            {
                return resultData;
            }
#region NewSpecialData

            // LinkDataCache keeps the whole run from toF to originF, whichever window is returned.
            LinkDataCache.CacheStartIndex = toF;
            LinkDataCache.CacheEndIndex = originF;
            LinkDataCache.valuelist = _data.GetRange(toF, originF - toF + 1);

            #endregion

            #region 正常的赋值

            // CacheStartIndex and CacheEndIndex are the run's cache positions; Start and End below
            // are its rows inside the returned window.
            resultData.CacheStartIndex = toF;
            resultData.CacheEndIndex = originF;
            resultData.CacheCount = _data.Count;

            // Run longer than a screen: the window is the count rows ending at originF, and
            // SpecialData holds the whole run with Start at its last screen. CurIndex is the
            // 1-based rank of the window's first row within its second.
            if (originF - toF + 1 > count)
            {
                //影响关联的范围大于一屏
                int start = Math.Max(originF + 1 - count, 0);
                var all = _data.GetRange(start, count);
                var specials = _data.GetRange(toF, originF - toF + 1);
                resultData.CacheIndex = start;
                resultData.valuelist = all;
                resultData.Start = 0;
                resultData.End = count - 1;
                resultData.CurIndex = start - FindLowerBound(start, _data[start].Item1) + 1;

                SpecialData.CacheStartIndex = toF;
                SpecialData.CacheEndIndex = originF;
                SpecialData.CacheCount = _data.Count;
                SpecialData.CacheIndex = toF;
                SpecialData.valuelist = specials;
                SpecialData.Start = specials.Count - count;
                SpecialData.End = specials.Count - 1;
                SpecialData.CurIndex = resultData.CurIndex;
            }
            else if (_data.Count - toF < count)
            {
                //关联处于底部
                int start = Math.Max(_data.Count - count, 0);
                // Run near the end of the cache: the window is the last count rows, or all rows if
                // there are fewer, and Start and End are the run's offsets in it. Example: 100
                // cached, count 20, run 90 to 92 gives start 80, Start 10, End 12.
                int countToLoad = Math.Min(Math.Max(0, count), _data.Count);
                var all = _data.GetRange(start, countToLoad);

                resultData.CacheIndex = start;
                resultData.valuelist = all;
                resultData.Start = toF - start;
                resultData.End = resultData.Start + (originF - toF);
                resultData.CurIndex = start - FindLowerBound(start, _data[start].Item1) + 1;
                SpecialData.valuelist.Clear(); //底层关联直接清空
            }
            else
            {
                // Otherwise the window begins at the run's first trade, so Start is 0.
                var all = _data.GetRange(toF, count);
                resultData.CacheIndex = toF;
                resultData.valuelist = all;
                resultData.Start = 0;
                resultData.End = originF - toF;
                SpecialData.valuelist.Clear(); //底层关联直接清空

                // With Helpers.IsDown set, the window is rebuilt to end at originF, or to start at
                // row 0 when originF lies in the first screen, and the flag is cleared so it
                // affects only this call.
                if (Helpers.IsDown)
                {
                    int start;
                    if (originF + 1 < count)
                    {
                        start = 0;
                        all = _data.GetRange(0, count);
                        resultData.CacheIndex = start;
                        resultData.valuelist = all;
                        resultData.Start = toF;
                        resultData.End = originF;
                    }
                    else
                    {

                        start = originF + 1 - count;  
                        resultData.CacheIndex = start;
                        resultData.valuelist = _data.GetRange(start, count);
                        // Puts the run on the last rows: count 20 with a run of 3 gives Start 17
                        // and End 19.
                        resultData.Start = count - (originF - toF + 1);
                        resultData.End = count - 1;
                        resultData.CurIndex = start - FindLowerBound(start, _data[start].Item1) + 1;
                    }


                    Helpers.IsDown = false;
                }
                else
                {
                    resultData.CurIndex = toF - FindLowerBound(toF, _data[toF].Item1) + 1;
                }
            }

            #endregion

            return resultData;
        }

        /// <summary>
        /// Binary search over _data[0..right] for the first index whose stamp equals targetTime, or
        /// -1. Callers use start - FindLowerBound(start, stamp of start) + 1 as the rank of row
        /// start within its second: stamps [5,7,7,7,9] with start 3 give 1, so the rank is 3.
        /// </summary>
        int FindLowerBound(int right,long targetTime)
        {

            int left = 0; 
            int res = -1; 

            while (left <= right)
            {
                int mid = left + (right - left) / 2;
                if (_data[mid].Item1 == targetTime)
                {
                    res = mid;
                    right = mid - 1;
                }
                else if (_data[mid].Item1 < targetTime)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }

            return res;
        }

        /// <summary>
        /// Hands out the live list rather than a copy; the lock covers only the read of the
        /// reference.
        /// </summary>
        public List<RevertData> RevertDataList
        {
            get
            {
                lock (_lock)
                {
                    return _RevertDataList;
                }
            }

        }

        /// <summary>
        /// Groups consecutive trades whose date_time values rise by exactly 1 and whose VolClass
        /// stays the same. Each run of two or more becomes a RevertData with its first and last
        /// positions in OriginalData, total money, total volume, class, and first and last
        /// date_time. Runs are returned and also appended to _RevertDataList. Example: date_time
        /// 100, 101, 102, 105 in one class gives one run over positions 0 to 2; 105 stands alone
        /// and is dropped.
        /// </summary>
        public List<RevertData> CalcAllReverData(List<Tuple<long, TradeDetailData>> OriginalData, bool IsPush = true)
        {
            
            var ret = new List<RevertData>();
            int idx = 0;
            double preTime = -1;
            double fromTime = -1;
            double preTotalMoney = 0;
            double preTotalVol = 0;
            int preClass = -1;
            int beginIndex = -1;
            int endIndex = -1;

            foreach (var data in OriginalData)
            {
                var price = data.Item2.LastPrice;
                var curVol = data.Item2.TransactionVolume;
                var volClass = data.Item2.VolClass;
                var dataTime = data.Item2.DateTime.ValueAsDouble();
                // Math.Round here uses banker's rounding, so a volume of 2.5 becomes 2 and 3.5
                // becomes 4.
                var vol = (int)Math.Round(curVol, 0);
                var money = vol * price;//NOTE: 成交额口径改为使用精确到股的成交量来计算
                if (idx == 0)
                {
                    beginIndex = idx;
                    fromTime = dataTime;
                    preTime = dataTime;
                    preTotalMoney = money;
                    preTotalVol = vol;
                    preClass = volClass;
                }
                else
                {
                    // Any gap in date_time or change of class closes the current run.
                    if (preTime + 1 == dataTime && preClass == volClass)
                    {
                        preTotalMoney += money;
                        preTotalVol += vol;
                        endIndex = idx;
                    }
                    else
                    {
                        // endIndex is not reset when a run closes, but beginIndex moves past it,
                        // so a lone trade never satisfies endIndex > beginIndex.
                        if (endIndex > beginIndex)
                        {
                            ret.Add(new RevertData(beginIndex, endIndex, preTotalMoney, preTotalVol, preClass, fromTime, preTime));
                        }

                        preTotalMoney = money;
                        preTotalVol = vol;
                        beginIndex = idx;
                        fromTime = dataTime;
                    }

                    // The final trade closes an open run, using its own date_time as the end.
                    if (idx == OriginalData.Count - 1 && endIndex > beginIndex)
                    {
                        ret.Add(new RevertData(beginIndex, endIndex, preTotalMoney, preTotalVol, preClass, fromTime, dataTime));
                    }

                    preTime = dataTime;
                    preClass = volClass;
                }

                idx++;
            }

            _RevertDataList.AddRange(ret);

            return ret;
        }

        /// <summary>
        /// Returns an empty result when count is not positive, the cache is empty, or no trade has
        /// exactly this stamp; otherwise FindLinkData starts from the last trade at that stamp.
        /// </summary>
        public CurTimeDetailData get_selected_data(double price, double volume, int bidsCount, long time, int count,int offset)
        {
            var data = new CurTimeDetailData();
            lock (_lock)
            {
                if (count <= 0 || _data == null)
                {
                    return data;
                }
                int keyIndex = TimeIndexSearch(_data, time);
                if (keyIndex < 0)
                {
                    return data;
                }

                return FindLinkData(keyIndex, price, volume, bidsCount, time, count, offset);
            }
        }

        /// <summary>
        /// Returns up to count trades ending just before the first trade later than time. The
        /// result is an empty valuelist when the cache is empty, count is not positive, or the
        /// newest cached trade falls on a different date.
        /// </summary>
        public CurTimeDetailData OnGetByTime(DateTime time,int count)
        {
           
            lock (_lock)
            {        
                var result = new CurTimeDetailData();
                if (_data == null || _data.Count <= 0||count <= 0)
                {
                    result.valuelist= new List<Tuple<long, TradeDetailData>>(); //为了判空逻辑同一使用valuelist直接为空
                    return result;
                }

                if (DateTime.Compare(converter.to_datetime(_data.Last().Item1).Date, time.Date) != 0)
                {
                    result.valuelist = new List<Tuple<long, TradeDetailData>>(); //为了判空逻辑同一使用valuelist直接为空
                    return result;
                }

                long target = converter.to_timestamp(time);


                // Index of the first trade later than the target; when none exists it falls back
                // to the cache count, so the slice runs through the newest entry.
                int index = _data.FindIndex(item => item.Item1 > target);
                if (index < 0)
                {
                    index = _data.Count;
                }

                // Example: 50 cached, first later trade at 30, count 20 gives rows 10 to 29; with
                // count 40, start clamps to 0 and 30 rows load.
                int start = Math.Max(index - count, 0);
                int countToLoad = Math.Min((index - start), count);
                result.valuelist = _data.GetRange(start, countToLoad);
                return result;
            }
        }

        /// <summary>
        /// Returns the newest count trades, or all of them if there are fewer, with the cache
        /// offset and CurIndex. Example: 50 cached and count 20 give rows 30 to 49.
        /// </summary>
        public CurTimeDetailData on_get_last_data(int count)
        {
            lock (_lock)
            {
                var result = new CurTimeDetailData();
                if (_data == null || _data.Count <= 0 || count <= 0)
                {
                    result.valuelist = new List<Tuple<long, TradeDetailData>>(); //为了判空逻辑同一使用valuelist直接为空
                    return result;
                }


                int start = Math.Max(this._data.Count - count, 0);
                int countToLoad = Math.Min(Math.Max(0, count), this._data.Count);
                result.valuelist = this._data.GetRange(start, countToLoad);
                result.CacheIndex = start;
                result.CurIndex = start - FindLowerBound(start, _data[start].Item1)+1;

                return result;
            }
        }


        /// <summary>
        /// True only for a time at least 8 after _begin and at most 3 before _end.
        /// </summary>
        public bool IsInRange(long time)
        {
            lock (_lock)
            {
                if (time >= _begin + 8 && time <= _end - 3)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Also true while _begin is negative.
        /// </summary>
        public bool IsBeforeBeginTime(long time)
        {
            lock (_lock)
            {
                if (time < _begin || _begin < 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool Empty()
        {
            lock (_lock)
            {
                return _data == null || _data.Count <=0;
            }
        }

        /// <summary>
        /// Converts with WeldalioHelper.DateTimeToUnixTimeStamp; for the four foreign-exchange
        /// markets listed, it adds 8 × 3600 = 28800 seconds. Cached stamps and _end come from here.
        /// </summary>
        public long GetStampTimer(Security security, DateTime time)
        {
            long curr = WeldalioHelper.DateTimeToUnixTimeStamp(time);

            if (security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange))
            {
                //外汇加8个时区
                curr += 8 * 3600;
            }
            return curr;
        }

        /// <summary>
        /// Handles a reply to a history request for begin_time to endtime. An error clears _isFirst
        /// and reports 0 rows, while replies for another security or with no rows are dropped. On
        /// an empty cache the reply becomes the whole cache; when endtime is exactly one before the
        /// cached begin, the reply is older data and is prepended. Any other endtime leaves the
        /// trades as they are once the flags are set.
        /// </summary>
        public void on_cache_reply(TransactionDetailReplyData reply, long begin_time, long endtime, int scrollCount)
        {
            lock (_lock)
            {
                if (reply.ErrorCode > 0)
                {
                    _isFirst = false;
                    UpdateUIChanged?.Invoke(0, scrollCount);
                    return;
                }

                if (reply.code != this._security)
                {
                    return;
                }

                if (reply.data.Count <= 0)
                {
                    return;
                }

                // 请求的数据的第一条和缓存数据的最后一条连在一起,之间的数据可能在pkg层先丢弃了空行数据
                if (endtime == 0 || begin_time >= 0)
                {
                    // A negative begin_time with a nonzero endtime skips this check; otherwise a
                    // nonzero endtime must equal begin - 1, or the reply is dropped before any
                    // state changes.
                    if (endtime != 0 && endtime != this.begin - 1)
                    {
                        return;
                    }
                }

                _lastRequestHasNewData = true;
                _isFirst = false;
                var it = reply.data[0];
                var last_it = reply.data[reply.data.Count - 1];

                // First data: the reply sets both ends of the range, becomes the cache and drops
                // any stale link run; UpdateUIChanged gets the full count.
                if (_end <= 0)
                {
                    this._end = GetStampTimer(reply.code, last_it.date_time);
                    this._begin = GetStampTimer(reply.code, it.date_time);
                    this._data = reply.data.Select(s => DoParseTransactionDetailReply(reply.code, s)).ToList();
                    CalcAllReverData(_data, false);
                    if (_data.Count > 0)
                    {
                        _uniqueId = _data[0].Item2.DateTime;
                    }
                    LinkDataCache.valuelist.Clear();
                    UpdateUIChanged?.Invoke(_count, scrollCount);
                }
                else if (endtime == begin - 1)
                {
                    int count = _count;
                    // endtime is reused as the stamp of the reply's newest trade; cached trades at
                    // or before it overlap the reply and are removed before the reply is put in
                    // front.
                    endtime = GetStampTimer(reply.code, last_it.date_time);

                    if (_begin <= endtime)
                    {
                        _data?.RemoveAll(s => s.Item1 <= endtime);
                    }
                    var temp = reply.data.Select(s => DoParseTransactionDetailReply(reply.code, s)).
                        ToList();
                    CalcAllReverData(temp, true);
                    temp.AddRange(_data);

                    // _begin takes the requested begin_time, not the stamp of the reply's first
                    // trade.
                    _begin = begin_time;
                    _data = temp;

                    // The link run moves by the net number of rows added. Example: 100 cached,
                    // link at 40 to 45, 30 rows prepended after 2 overlaps were removed: 128
                    // cached, so the link moves by 28 to rows 68 to 73.
                    if (LinkDataCache.valuelist.Count > 0)
                    {
                        LinkDataCache.CacheStartIndex += (_data.Count - count);
                        LinkDataCache.CacheEndIndex += (_data.Count - count);
                        LinkDataCache.valuelist = _data.GetRange(LinkDataCache.CacheStartIndex,
                            (LinkDataCache.CacheEndIndex - LinkDataCache.CacheStartIndex + 1));
                    }



                    if (_data.Count > 0)
                    {
                        _uniqueId = _data[0].Item2.DateTime;
                    }
                    UpdateUIChanged?.Invoke(_count - count, scrollCount);
                }
            }

        }

        /// <summary>
        /// Same flow as on_cache_reply for a reply without a requested range. An empty cache takes
        /// the reply whole; otherwise the reply is prepended only when its newest stamp is at or
        /// before the cached begin, with no overlap removal, and _begin becomes its first stamp. An
        /// error here leaves _isFirst unchanged.
        /// </summary>
        public void OnCacheReplyFullData(TransactionDetailReplyData reply, int scrollCount)
        {
            lock (_lock)
            {
                if (reply.ErrorCode > 0)
                {
                    this.UpdateUIChanged?.Invoke(0, scrollCount);
                    return;
                }
                if (reply.code != this._security)
                {
                    return;
                }
                if (reply.data.Count <= 0)
                {
                    return;
                }

                _lastRequestHasNewData = true;
                _isFirst = false;
                var it = reply.data.First();
                var last_it = reply.data.Last(); ;
                long beginTime = GetStampTimer(reply.code, it.date_time);
                long endTime = GetStampTimer(reply.code, last_it.date_time);

                if (_end <= 0)
                {
                    this._begin = beginTime;
                    this._end = endTime;
                    this._data = reply.data.Select(s => DoParseTransactionDetailReply(reply.code, s)).ToList();
                    CalcAllReverData(_data, false);
                    if (_data.Count > 0)
                    {
                        _uniqueId = _data[0].Item2.DateTime;
                    }
                    LinkDataCache.valuelist.Clear();
                    UpdateUIChanged?.Invoke(_count, scrollCount);
                    return;
                }

                // A reply ending after the cached begin changes no trades, though the flags above
                // are already set.
                if (endTime <= begin)
                {
                    int count = _count;
                    var temp = reply.data.Select(s => DoParseTransactionDetailReply(reply.code, s)).
                        ToList();
                    CalcAllReverData(temp, true);
                    temp.AddRange(this._data);
                    this._begin = beginTime;
                    this._data = temp;

                    if (LinkDataCache.valuelist.Count > 0)
                    {
                        LinkDataCache.CacheStartIndex += (_data.Count - count);
                        LinkDataCache.CacheEndIndex += (_data.Count - count);
                        LinkDataCache.valuelist = _data.GetRange(LinkDataCache.CacheStartIndex,
                            (LinkDataCache.CacheEndIndex - LinkDataCache.CacheStartIndex + 1));
                    }
                    if (_data.Count > 0)
                    {
                        _uniqueId = _data[0].Item2.DateTime;
                    }

                    UpdateUIChanged?.Invoke(_count - count, scrollCount);
                }
            }
        }

        /// <summary>
        /// Handles a live push. On an empty cache the batch becomes the cache; otherwise it is
        /// appended when its first stamp is at or after _end, and _end moves to its last stamp.
        /// Batches starting before _end are dropped. While paused the batch is still stored, and
        /// only the notification is skipped.
        /// </summary>
        public void on_cache_push(TransactionDetailReplyData reply)
        {
            lock (_lock)
            {
                if (reply.code != this._security)
                {
                    return;
                }
                _isFirst = false;
                var it = reply.data[0];
                var last_it = reply.data[reply.data.Count - 1];
                long cur_begin_time = GetStampTimer(reply.code, it.date_time);

                var temp = reply.data.Select(s => DoParseTransactionDetailReply(reply.code, s)).ToList();

                if (_end <= 0)
                {
                    if (temp.Count > 0 && _data == null || _data.Count ==0)
                    {
                        _uniqueId = temp[0].Item2.DateTime;
                    }
                    this._end = GetStampTimer(reply.code, last_it.date_time);
                    this._begin = GetStampTimer(reply.code, it.date_time);
                    this._data = temp;
                    CalcAllReverData(temp, true);

                    if (!isStop)
                    {
                        UpdateUIPushChanged?.Invoke(reply.data.Count);
                    }
                }
                else if (_end <= cur_begin_time)
                {
                    CalcAllReverData(temp, true);
                    _end = GetStampTimer(reply.code, last_it.date_time);
                    _data.AddRange(temp);
                    if (!isStop)
                    {
                        UpdateUIPushChanged?.Invoke(reply.data.Count);
                    }
                }
            }
        }

        /// <summary>
        /// The key is the shifted stamp from GetStampTimer, while DateTime keeps the raw date_time
        /// field; SellOrder and BuyOrder come from the QZXCCBHL and QZXCJL fields.
        /// </summary>
        private Tuple<long, TradeDetailData> DoParseTransactionDetailReply(Security security, TransactionDetailReplyItem replyItem)
        {
            var date = GetStampTimer(security, replyItem.date_time);

            TradeDetailData data = new TradeDetailData()
            {
                LastPrice = replyItem.field_values[QuoteFields.latest].ValueAsDouble(),
                TransactionVolume = replyItem.field_values[QuoteFields.transaction_volume].ValueAsDouble(),
                VolClass = replyItem.field_values[QuoteFields.volclass].ValueAsInt32(),
                SellOrder = replyItem.field_values[QuoteFields.QZXCCBHL].ValueAsInt32(),
                BuyOrder = replyItem.field_values[QuoteFields.QZXCJL].ValueAsInt32(),
                DateTime = replyItem.field_values[QuoteFields.date_time].ValueAsInt64(),
            };

            return new Tuple<long, TradeDetailData>(date, data);

        }

        /// <summary>
        /// Empties the cache but leaves _isFirst and the pause flag as they are, and sets
        /// _lastRequestHasNewData to true.
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                _data?.Clear();
                SpecialData.valuelist.Clear();
                LinkDataCache.valuelist.Clear();
                _RevertDataList.Clear();
                _begin = 0;
                _end = 0;
                _uniqueId = 0;
                _lastRequestHasNewData = true;
            }
        }
        /// <summary>
        /// Raw date_time field of the oldest cached trade, or 0 when the cache is empty.
        /// </summary>
        private long _uniqueId { get; set; } = 0;
        /// <summary>
        /// True when the reply's first item has a date_time different from the oldest cached one;
        /// false when the data is null or empty or lacks that field. Reads _uniqueId without _lock.
        /// </summary>
        public bool CheckFirstData(TransactionDetailReplyData reply)
        {
            if (reply.data?.Count>0 && reply.data[0].field_values.ContainsKey(QuoteFields.date_time))
            {
                return _uniqueId != reply.data[0].field_values[QuoteFields.date_time].ValueAsInt64();
            }

            return false;
        }

        /// <summary>
        /// Unlocked count for methods that already hold _lock; 0 while _data is null.
        /// </summary>
        int _count
        {
            get
            {
                return this._data?.Count ?? 0;
            }
        }

        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return this._count;
                }
            }
        }

        /// <summary>
        /// Returns rows beginIndex through endIndex, trimmed at the end of the cache, with the
        /// cache offset, and raises CurIndex once for each earlier row that shares the first row's
        /// stamp. An empty cache, a reversed range or a beginIndex past the end gives an empty
        /// valuelist.
        /// </summary>
        public CurTimeDetailData OnGetByPos(int beginIndex, int endIndex)
        {
            lock (_lock)
            {
                var result = new CurTimeDetailData();
                if (_data == null || _data.Count <= 0 || endIndex < beginIndex || beginIndex >= _data.Count)
                {
                    result.valuelist = new List<Tuple<long, TradeDetailData>>(); //为了判空逻辑同一使用valuelist直接为空
                    return result;
                }

                int start = Math.Max(beginIndex, 0);
                int countToLoad = Math.Min((endIndex - beginIndex + 1), this._data.Count - beginIndex);
                result.valuelist = this._data.GetRange(start, countToLoad);
                result.CacheIndex = start;

                var targetTime = _data[start].Item1;
                // start is decremented only after the slice and CacheIndex have been taken from
                // it.
                while ((start - 1) >= 0 && _data[--start].Item1 == targetTime)
                {
                    result.CurIndex++;
                }
                return result;
            }

        }

        /// <summary>
        /// Widens a combined order outward from its cache rows over adjacent trades with the same
        /// buy or sell order number, adding each trade's amount and volume and counting it in
        /// InvisibleCount. Each direction stops at the first other order. Example: CacheIndex 40,
        /// BeginIndex 2, EndIndex 5 scan from row 41 down and from row 46 up. Does nothing when the
        /// range falls outside the cache.
        /// </summary>
        public void GetTopMegerItemData(CombineOrder order)
        {
            lock (_lock)
            {
                var originStart = order.BeginIndex + order.CacheIndex;
                var originEnd = order.EndIndex + order.CacheIndex;
                if (originStart < 0 || _data == null || originEnd >= _count)
                {
                    return;
                }

                int start = originStart - 1;
                while (start >= 0 && start <_count)
                {
                    var data = this._data[start].Item2;
                    if ((order.IsBuy && data.BuyOrder == order.OrderNumber) ||
                        (!order.IsBuy && data.SellOrder == order.OrderNumber))
                    {
                        var vol = data.TransactionVolume;
                        // Amount uses the unrounded volume here, unlike CalcAllReverData.
                        order.Amount += vol * data.LastPrice;
                        order.Volume += vol;
                        order.InvisibleCount++;
                        start--;
                    }
                    else
                    {
                        break;
                    }
                }


                int end = originEnd + 1;
                while (end >= 0 && end < _count)
                {
                    var data = this._data[end].Item2;
                    if ((order.IsBuy && data.BuyOrder == order.OrderNumber) ||
                       (!order.IsBuy && data.SellOrder == order.OrderNumber))
                    {
                        var vol = data.TransactionVolume;
                        order.Amount += vol * data.LastPrice;
                        order.Volume += vol;
                        order.InvisibleCount++;
                        end++;
                    }
                    else
                    {
                        break;
                    }
                }
               
            }
        }

        /// <summary>
        /// With the link run empty, later prepends have no indices to shift.
        /// </summary>
        public void ClearLinkData()
        {
            lock (_lock)
            {
                LinkDataCache.valuelist.Clear();
            }
        }

        public void SetLastRequestHasNewData(bool lastRequestHasNewData)
        {
            lock (_lock)
            {
                _lastRequestHasNewData = lastRequestHasNewData;
            }
        }
        
        /// <summary>
        /// Always returns false; index is not used.
        /// </summary>
        public bool IsNeedMoreData(int index)
        {
            return false;
        }

        /// <summary>
        /// Price of the cached trade at index, or 0 for an index outside the cache.
        /// </summary>
        public double GetPriceByPos(int index)
        {
            lock (_lock)
            {
                if (index < 0 || index >= _count)
                {
                    return 0;
                }

                return _data[index].Item2.LastPrice;
            }
        }
    }
}
