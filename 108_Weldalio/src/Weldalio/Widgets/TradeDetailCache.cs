/*
 * Keeps an in-memory, time-ordered list of tick-by-tick trades for one security and answers window
 * queries over it. Query replies (on_cache_reply) seed the list or put an older contiguous span in
 * front, while pushes (on_cache_push) append newer trades. CalcAllReverData also scans each batch
 * for runs of trades whose date_time steps by exactly one. Readers such as on_get_last_data,
 * OnGetByTime and get_selected_data copy out at most count trades plus the positions to highlight.
 * Most state sits behind one lock object, and the UI delegates are invoked while that lock is
 * held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    internal class TradeDetailCache
    {
        /// <summary>
        /// Compared with reply.code in both reply handlers; set through the security property so
        /// that switching to another security also clears the cache.
        /// </summary>
        public Security _security = Security.BadSecurity;
        private readonly object _lock = new object();
        /// <summary>
        /// _begin is the start of the covered span (the first trade's stamp on first load, or the
        /// begin_time of a later reply put in front), _end the newest trade's stamp; _end &lt;= 0
        /// is how the handlers detect an empty cache.
        /// </summary>
        private long _begin;
        private long _end;
        /// <summary>
        /// Pause flag toggled by ChangeState; while set, pushed trades are still stored but
        /// UpdateUIPushChanged is not raised.
        /// </summary>
        private bool isStop = false;
        /// <summary>
        /// Trades as (stamp, field values) in ascending stamp order, which TimeIndexSearch relies
        /// on; stays null until the first accepted reply or push.
        /// </summary>
        private List<Tuple<long, Dictionary<QuoteField, FieldValue>>> _data;
        /// <summary>
        /// True until a reply (including an error reply) or a push is accepted; reset by
        /// MarketChanged and the security setter but not by Clear.
        /// </summary>
        private bool _isFirst = true;
        /// <summary>
        /// Second result, filled only by find_selected_data_from_index when a matched run is longer
        /// than the requested window; the other branches there empty its list.
        /// </summary>
        public CurTimeDetailData SpecialData = new CurTimeDetailData {valuelist = new List<Tuple<long, Dictionary<QuoteField, FieldValue>>>()};
        public delegate void UpdateUI();

        public delegate void pushUpdateUI(int count);

        /// <summary>
        /// Raised after a reply loads or adds data, or after an error reply; it is invoked inside
        /// the lock, so handlers run while _lock is held.
        /// </summary>
        public UpdateUI UpdateUIChanged;
        /// <summary>
        /// Raised with the number of pushed trades after a push is stored, unless paused; also
        /// invoked inside the lock.
        /// </summary>
        public pushUpdateUI UpdateUIPushChanged;
        /// <summary>
        /// Collects every RevertData group found by CalcAllReverData; the indices in each group are
        /// positions inside the batch that produced it, not positions in _data.
        /// </summary>
        public List<RevertData> _RevertDataList = new List<RevertData>();


        public long begin
        {
            get
            {
                lock (_lock)
                {
                    return _begin;
                }
            }
        }

        public long end
        {
            get
            {
                lock (_lock)
                {
                    return _end;
                }
            }
        }

        /// <summary>
        /// Toggles the pause flag; entering pause also sends a click action through
        /// WeldalioBratenor.Current. The flag is read again after the lock is released.
        /// </summary>
        public void ChangeState()
        {
            lock (_lock)
            {
                isStop = !isStop;
            }

            if (isStop)
            {
                WeldalioBratenor.Current.SendActionAnywhere(25019, PageNames.QuotationPage, BratenorInputDevice.Button,
                    BratenorUserInput.Click, BratenorBurying.Normal,
                    "暂停逐笔成交", "level2");
            }
        }

        /// <summary>
        /// Empties the trades, the SpecialData list and the revert groups, zeroes the span, and
        /// marks the cache as awaiting first data, so the next reply is handled as an initial load.
        /// </summary>
        public void MarketChanged()
        {
            lock (_lock)
            {
                _isFirst = true;
                _data?.Clear();
                SpecialData.valuelist.Clear();
                _RevertDataList.Clear();
                _begin = _end = 0;
            }
        }

        /// <summary>
        /// Always marks the cache as awaiting first data; only a different security also clears the
        /// data, zeroes the span and lifts any pause.
        /// </summary>
        public Security security
        {
            set
            {
                lock (_lock)
                {
                    _isFirst = true;
                    if (_security != value)
                    {
                        _data?.Clear();
                        SpecialData.valuelist.Clear();
                        _RevertDataList.Clear();
                        _begin = _end = 0;
                        isStop = false;
                    }
                    _security = value;
                }
            }
        }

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
        /// 找到最后一个等于key的索引
        /// </summary>
        public int TimeIndexSearch(List<Tuple<long, Dictionary<QuoteField, FieldValue>>> data, int startIndex, int endIndex, long key)
        {
            // Binary search over data sorted ascending by Item1; on a hit it scans forward to the
            // last entry with the same key. Example: keys [1,2,2,2,5] with key 2: mid 2 hits, the
            // scan stops at 3 and returns 3. The forward scan is bounded by data.Count, not by
            // endIndex. Returns -1 when the key is absent or the range is empty.
            if (startIndex > endIndex)
            {
                return -1;
            }

            int start = startIndex;
            int end = endIndex;
            int mid = 0;
            while (start <= end)
            {
                mid = (start + end) / 2;
                if (key < data[mid].Item1)
                {
                    end = mid - 1;
                }
                else if (key > data[mid].Item1)
                {
                    start = mid + 1;
                }
                else
                {
                    int i = mid;
                    for (; i < data.Count - 1; i++)
                    {
                        int key2 = i + 1;
                        if ((key2 > data.Count - 1 || data[key2].Item1 != key))
                        {
                            break;
                        }
                    }
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Walks backwards from keyindex to find bidsCount trades whose volumes sum to volume
        /// (exactly, or within ±offset) and whose newest trade has stamp time and a latest price
        /// equal to price. Example: volumes 100, 200, 300 at indices 7–9, with index 9 at that
        /// price, volume 500 and bidsCount 2: i 9 leaves 200 and 1, i 8 leaves 0 and 0, so the run
        /// is 8–9. It then cuts a window of count trades around that run.
        /// </summary>
        private CurTimeDetailData find_selected_data_from_index(List<Tuple<long, Dictionary<QuoteField, FieldValue>>> querydata, int keyindex, double price, double volume, int bidsCount, long time, int count, int offset)
        {
            CurTimeDetailData cache_info = new CurTimeDetailData();
            bool bfind = false;
            int start_index = 0;
            int match_id = 0;

            for (var i = keyindex; i >= 0; --i)
            {
                var kv = querydata[i];
                // Before the first price match, an entry must carry exactly the stamp time; after
                // the match, earlier trades are counted whatever their stamp.
                if (kv.Item1 != time && !bfind)
                {
                    continue;
                }
                var curr_price = double.NaN;
                kv.Item2[QuoteFields.latest].TryValueAsDouble(out curr_price);
                if ((curr_price == price) && (!bfind))
                {
                    bfind = true;
                    match_id = i;
                }
                if (!bfind)
                {
                    continue;
                }
                var tmpvolume = double.NaN;
                kv.Item2[QuoteFields.transaction_volume].TryValueAsDouble(out tmpvolume);
                // A trade without a readable volume ends the search with bFind false.
                if (Double.IsNaN(tmpvolume))
                {
                    cache_info.bFind = false;
                    return cache_info;
                }
                volume -= tmpvolume;
                bidsCount--;
                if (offset == 0)
                {
                    if (0 == volume && 0 == bidsCount)
                    {
                        cache_info.bFind = true;
                        start_index = i;
                        break;
                    }
                }
                else
                {
                    if (volume >= -offset && volume <= offset && 0 == bidsCount)
                    {
                        cache_info.bFind = true;
                        start_index = i;
                        break;
                    }
                }
                // Once bidsCount is used up without the volume balancing, the search stops
                // unfound; running past index 0 also leaves bFind false.
                if (bidsCount <= 0)
                {
                    return cache_info;
                }
            }

            if (cache_info.bFind)
            {
                cache_info.CacheStartIndex = start_index;
                cache_info.CacheEndIndex = match_id;
                cache_info.CacheCount = querydata.Count;

                // Run longer than the window: cache_info gets the count trades ending at match_id,
                // all highlighted, while SpecialData keeps the whole run with Start/End marking
                // its last count entries. Example: run 10–39 with count 20: new_index 20,
                // SpecialData.Start 10, End 29.
                if (match_id - start_index + 1 > count)
                {
                    int new_index = Math.Max(match_id + 1 - count, 0);
                    List<Tuple<long, Dictionary<QuoteField, FieldValue>>> query_data1 = querydata.GetRange(new_index, count);
                    List<Tuple<long, Dictionary<QuoteField, FieldValue>>> query_data2 = querydata.GetRange(start_index, match_id - start_index + 1);
                    cache_info.valuelist = query_data1;
                    cache_info.Start = 0;
                    cache_info.End = (count - 1);
                    // Counts how many trades just before the window share the stamp of its first
                    // trade; each test reads new_index before decrementing it, so neighbouring
                    // entries are compared.
                    while (new_index - 1 >= 0 && querydata[new_index].Item1 == querydata[--new_index].Item1)
                    {
                        cache_info.CurIndex++;
                    }

                    SpecialData.CacheStartIndex = start_index;
                    SpecialData.CacheEndIndex = match_id;
                    SpecialData.CacheCount = querydata.Count;
                    SpecialData.valuelist = query_data2;
                    SpecialData.Start = query_data2.Count - count;
                    SpecialData.End = query_data2.Count - 1;
                    SpecialData.CurIndex = cache_info.CurIndex;
                }
                else if (querydata.Count - start_index < count)
                {
                    int beginpos = Math.Max(querydata.Count - count, 0);
                    int range = Math.Min(Math.Max(0, count), querydata.Count);
                    var query_data1 = querydata.GetRange(beginpos, range);
                    cache_info.valuelist = query_data1;

                    cache_info.Start = start_index - beginpos;
                    cache_info.End = cache_info.Start + (match_id - start_index);
                    SpecialData.valuelist.Clear();
                }
                else
                {

                    // Otherwise the window starts at the run, so the run sits at its head.
                    var query_data1 = querydata.GetRange(start_index, count);
                    cache_info.valuelist = query_data1;
                    cache_info.Start = 0;
                    cache_info.End = match_id - start_index;
                    SpecialData.valuelist.Clear();
                    // When Helpers.IsDown is set, the window is moved so that it ends at match_id,
                    // and the flag is then cleared. Because the run fits within count here,
                    // new_index never passes start_index, so Start stays non-negative.
                    if (Helpers.IsDown)
                    {
                        int new_index = Math.Max(match_id + 1 - count, 0);
                        if (new_index >= 0)
                        {
                            var query_data2 = querydata.GetRange(new_index, count);
                            cache_info.valuelist = query_data2;
                            cache_info.Start = start_index - new_index;
                            cache_info.End = match_id - new_index;
                            while (new_index - 1 >= 0 && (querydata[new_index].Item1 == querydata[--new_index].Item1))
                            {
                                cache_info.CurIndex++;
                            }
                        }
                        Helpers.IsDown = false;
                    }
                }
            }
            return cache_info;
        }


        /// <summary>
        /// Returns the live list, not a copy; the lock covers only reading the reference.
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
        /// Groups consecutive trades whose date_time value is exactly one more than the previous
        /// one and whose volclass matches. It sums round(volume)*latest into sumvalue and the
        /// rounded volume into sumvol. Groups of two or more become RevertData(first index, last
        /// index, sums, volclass, first time, last time). Example: times 100, 101, 102, 105 of one
        /// class give one group 0–2 from 100 to 102. It takes no lock itself; its callers in this
        /// class hold _lock.
        /// </summary>
        public List<RevertData> CalcAllReverData(List<Tuple<long, Dictionary<QuoteField, FieldValue>>> OriginalData, bool IsPush = true)
        {
            List<RevertData> lstData = new List<RevertData>();
            int bidsCount = 0;
            double sumvalue1 = -1;
            double sumvalue2 = -1;
            double sumvalue = 0;
            double sumvol = 0;
            int backupSZInVol = -1;
            int startindex = -1;
            int bsindex1 = -1;
            foreach (Tuple<long, Dictionary<QuoteField, FieldValue>> item in OriginalData)
            {
                Double latest;
                item.Item2[QuoteFields.latest].TryValueAsDouble(out latest);
                Double volume = item.Item2[QuoteFields.transaction_volume].ValueAsDouble();
                Double volclass = item.Item2[QuoteFields.volclass].ValueAsDouble();
                Double curTime = item.Item2[QuoteFields.date_time].ValueAsDouble();
                int volume1 = (int)Math.Round(volume, 0);
                Double costvalue = volume1 * latest;

                if (bidsCount == 0)
                {
                    startindex = bidsCount;
                    sumvalue2 = curTime;
                    sumvalue1 = curTime;
                    sumvalue = costvalue;
                    sumvol = volume1;
                    backupSZInVol = (int)volclass;
                }
                else
                {
                    // bsindex1 records the last index joined to the open group, so bsindex1 >
                    // startindex means the group holds at least two trades.
                    if (sumvalue2 + 1 == curTime && backupSZInVol == volclass)
                    {
                        sumvalue = sumvalue + costvalue;
                        sumvol = sumvol + volume1;

                        bsindex1 = bidsCount;
                    }
                    else
                    {
                        // A break closes the previous group; sumvalue2 still holds that group's
                        // last time here, because it is updated only after this step.
                        if (bsindex1 > startindex)
                        {
                            lstData.Add(new RevertData(startindex, bsindex1, sumvalue, sumvol, backupSZInVol, sumvalue1, sumvalue2));
                        }
                        sumvalue = costvalue;
                        sumvol = volume1;
                        startindex = bidsCount;
                        sumvalue1 = curTime;
                    }

                    // On the final trade a still-open group is emitted, ending at the current
                    // trade's time.
                    if (bidsCount == OriginalData.Count - 1)
                    {
                        if (bsindex1 > startindex)
                        {
                            lstData.Add(new RevertData(startindex, bsindex1, sumvalue, sumvol, backupSZInVol, sumvalue1, curTime));
                        }
                    }
                    sumvalue2 = curTime;
                    backupSZInVol = (int)volclass;
                }
                bidsCount++;
            }
            // The groups found are appended to the shared list as well as returned.
            _RevertDataList.AddRange(lstData);
            return lstData;
        }

        /// <summary>
        /// 逐笔成交 - 试算
        /// </summary>
        public CurTimeDetailData get_selected_data(double price, double volume, int bidsCount, long time, int count, int offset = 0)
        {
            // Finds the last trade at stamp time, then retries find_selected_data_from_index from
            // each earlier index with the same stamp until a run is found. A price match at a
            // later same-stamp trade that does not balance therefore falls back to earlier ones.
            // Returns an unfound result when count ≤ 0, nothing is cached, or time is absent.
            CurTimeDetailData cache_info = new CurTimeDetailData();

            lock (_lock)
            {
                if (count <= 0 || _data == null)
                {
                    return cache_info;
                }

                int keyindex = TimeIndexSearch(_data, 0, _data.Count - 1, time);
                if (keyindex < 0)
                {
                    return cache_info;
                }
                //向前检索
                do
                {
                    cache_info = find_selected_data_from_index(_data, keyindex, price, volume, bidsCount, time, count, offset);
                    // Stopping at index 0 keeps the --keyindex in the loop condition from reading
                    // index -1.
                    if (cache_info.bFind || keyindex <= 0)
                    {
                        break;
                    }
                } while (_data[--keyindex].Item1 == time);

                return cache_info;
            }
        }

        /// <summary>
        /// Returns up to count trades with stamps at or before time, ending at the last such trade.
        /// Example: 100 trades, first later trade at 30 and count 50 give begin 0 and range 30.
        /// </summary>
        public CurTimeDetailData OnGetByTime(DateTime time, int count)
        {
            lock (_lock)
            {
                var cache_info = new CurTimeDetailData();
                if (_data == null || _data.Count <= 0 || count <= 0)
                {
                    cache_info.valuelist = new List<Tuple<long, Dictionary<QuoteField, FieldValue>>>();
                    return cache_info;
                }
                // 必然是当天的缓存
                if (DateTime.Compare(converter.to_datetime(_data.Last().Item1).Date, time.Date) != 0)
                {
                    cache_info.valuelist = new List<Tuple<long, Dictionary<QuoteField, FieldValue>>>();
                    return cache_info;
                }
                long t = converter.to_timestamp(time);
                // FindIndex scans linearly for the first stamp later than t.
                int findpos = _data.FindIndex(selector => { return selector.Item1 > t; });
                if (findpos < 0)
                {
                    // When no trade is later than time, findpos becomes the count, and the
                    // slice includes that last trade.
                    findpos = _data.Count;
                }
                int begin = Math.Max(findpos - count, 0);
                int range = Math.Min(findpos - begin, count);
                var query_data = _data.GetRange(begin, range);
                cache_info.valuelist = query_data;
                return cache_info;
            }
        }

        /// <summary>
        /// Copies the newest count trades (all of them when there are fewer) and sets CurIndex to
        /// the number of older trades sharing the window's first stamp. Example: stamps 5,5,5,6,7
        /// with count 3: the window 5,6,7 begins at index 2, and indices 1 and 0 also hold 5, so
        /// CurIndex is 2.
        /// </summary>
        public CurTimeDetailData on_get_last_data(int count)
        {
            lock (_lock)
            {
                var cache_info = new CurTimeDetailData();
                if (_data == null || _data.Count <= 0 || count <= 0)
                {
                    cache_info.valuelist = new List<Tuple<long, Dictionary<QuoteField, FieldValue>>>();
                    return cache_info;
                }
                int begin = Math.Max(_data.Count - count, 0);
                int range = Math.Min(Math.Max(0, count), _data.Count);
                var query_data = _data.GetRange(begin, range);
                cache_info.valuelist = query_data;
                long time = _data[begin].Item1;
                while (begin - 1 >= 0 && _data[--begin].Item1 == time)
                {
                    cache_info.CurIndex++;
                }
                return cache_info;
            }
        }

        /// <summary>
        /// True only when time is at least 8 after _begin and at most 3 before _end. Example: span
        /// 1000–2000 accepts 1008 through 1997; with an empty cache (both 0) no time passes.
        /// </summary>
        public bool IsInRange(long time)
        {
            lock (_lock)
            {
                if ((time >= _begin + 8) && (time <= _end - 3))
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
                if (_data == null)
                {
                    return true;
                }
                return _data.Count <= 0;
            }
        }

        /// <summary>
        /// Converts time with WeldalioHelper.DateTimeToUnixTimeStamp and adds a fixed 28800 for the
        /// three foreign-exchange markets only; every stored trade stamp passes through it.
        /// </summary>
        public long GetStampTimer(Security security, DateTime time)
        {
            long n_t1 = WeldalioHelper.DateTimeToUnixTimeStamp(time);
            if (security.Market == Markets.BasicForeignExchange
                || security.Market == Markets.ReverseForeignExchange
                || security.Market == Markets.CrossForeignExchange)
            {
                n_t1 = n_t1 + 28800;
            }
            return n_t1;
        }

        /// <summary>
        /// 处理缓存回包
        /// </summary>
        public void on_cache_reply(TransactionDetailReplyData reply, long begin_time, long endtime)
        {
            // Error replies only end the first-load state and refresh the UI, and replies for
            // another security or with no items are dropped. A reply with a nonzero endtime and a
            // non-negative begin_time is kept only when it ends right before the cached span
            // (endtime == _begin - 1).
            lock (_lock)
            {
                if (reply.ErrorCode > 0)
                {
                    _isFirst = false;
                    UpdateUI uii = UpdateUIChanged;
                    uii?.Invoke();
                    return;
                }

                if (reply.code != _security)
                {
                    return;
                }

                if (reply.data.Count <= 0)
                {
                    return;
                }

                if (endtime != 0 && begin_time >= 0)
                {
                    if (endtime != _begin - 1)
                    {
                        return;
                    }
                }

                _isFirst = false;
                TransactionDetailReplyItem first = reply.data[0];
                TransactionDetailReplyItem last = reply.data.Last();
                // First load: the reply defines the whole cache and its span.
                if (_end <= 0)
                {
                    _end = GetStampTimer(reply.code, last.date_time);
                    _begin = GetStampTimer(reply.code, first.date_time);
                    _data = reply.data.Select(s => new Tuple<long, Dictionary<QuoteField, FieldValue>>(GetStampTimer(reply.code, s.date_time), s.field_values)).ToList();
                    CalcAllReverData(_data, false);
                    UpdateUI ui = UpdateUIChanged;
                    ui?.Invoke();
                }
                else
                {
                    // Later replies are merged only when they join the cached start. The older
                    // batch goes in front, and _begin takes the requested begin_time rather than
                    // the first item's stamp. Revert groups are computed on the batch alone,
                    // before the merge.
                    if (endtime == _begin - 1)
                    {
                        List<Tuple<long, Dictionary<QuoteField, FieldValue>>> newData = reply.data.Select(s => new Tuple<long, Dictionary<QuoteField, FieldValue>>(GetStampTimer(reply.code, s.date_time), s.field_values)).ToList();
                        CalcAllReverData(newData);
                        newData.AddRange(_data);
                        _begin = begin_time;
                        _data = newData;
                        UpdateUI ui = UpdateUIChanged;
                        ui?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// 处理缓存推送
        /// </summary>
        public void on_cache_push(TransactionDetailReplyData reply)
        {
            // reply.data must hold at least one item, because its first and last items are read.
            // An empty cache is seeded from the push; otherwise the batch is appended only when
            // its first stamp is not before _end, and other batches are dropped. The push callback
            // receives the batch size unless paused.
            lock (_lock)
            {
                if (reply.code != _security)
                {
                    return;
                }
                _isFirst = false;
                TransactionDetailReplyItem first = reply.data[0];
                TransactionDetailReplyItem last = reply.data.Last();
                long first_time = GetStampTimer(reply.code, first.date_time);
                var NewData = reply.data.Select(
                    s => new Tuple<long, Dictionary<QuoteField, FieldValue>>(
                        GetStampTimer(reply.code, s.date_time), s.field_values)).ToList();

                if (_end <= 0)
                {
                    _end = GetStampTimer(reply.code, last.date_time);
                    _begin = GetStampTimer(reply.code, first.date_time);

                    _data = NewData;
                    CalcAllReverData(NewData);
                    // 暂停推送
                    if (!isStop)
                    {
                        pushUpdateUI ui = UpdateUIPushChanged;
                        ui?.Invoke(reply.data.Count);
                    }
                }
                else if (_end <= first_time) // 推送过来的数据是否为未来数据，
                {
                    CalcAllReverData(NewData);
                    _end = GetStampTimer(reply.code, last.date_time);
                    _data.AddRange(NewData);
                    // 暂停推送
                    if (!isStop)
                    {
                        pushUpdateUI ui = UpdateUIPushChanged;
                        ui?.Invoke(reply.data.Count);
                    }
                }
            }
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public void Clear()
        {
            // Empties the trades and groups and zeroes the span, but unlike MarketChanged it
            // leaves _isFirst and the pause flag unchanged.
            lock (_lock)
            {
                _data?.Clear();
                SpecialData.valuelist.Clear();
                _RevertDataList.Clear();
                _begin = _end = 0;
            }
        }
    }
}
