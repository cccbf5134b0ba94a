/*
 * Caches trade rows for one security, each row a time key (Item1) with its field values, kept in
 * ascending key order. The first request reply or push fills the cache. Later, a reply whose
 * request ends just before the cached begin is prepended, and a push starting at or after the
 * cached end is appended. Each incoming batch is also scanned by CalcAllReverData for runs of rows
 * whose date_time steps by 1 with an unchanged volclass. Readers call get_selected_data to locate
 * a trade group and get a display window, or on_get_last_data for the newest rows. _lock guards
 * the shared state, and the UI callbacks fire while it is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.TransactionDetails
{
	internal class TradeDetailCache
	{
		/// <summary>
		/// Taken by every reader, writer and handler. begin and end are read inside locked
		/// handlers; C# lock is reentrant, so that does not block.
		/// </summary>
		private object _lock = new object();                 // 线程同步
        /// <summary>
        /// Keys of the first and last cached rows; _end &lt;= 0 is the empty marker that the reply
        /// and push handlers test.
        /// </summary>
        private int _begin;                                 // 缓存的开始时间
        private int _end;                                   // 缓存的结束时间
        /// <summary>
        /// Public field, so assigning it directly skips the reset done by the security setter.
        /// </summary>
        public Security _security;                          // 数据标识
        /// <summary>
        /// True until a reply, an error reply for this security, or a push is handled;
        /// MarketChanged and the security setter set it back.
        /// </summary>
        private bool _isFirst = true;                       // 首次是否收到数据
        /// <summary>
        /// While set, pushes are still cached, but UpdateUIPushChanged is not raised.
        /// </summary>
        private bool isStop;                                // 表示暂停刷新
        /// <summary>
        /// Rows in ascending Item1 order, which TimeIndexSearch relies on. The list is taken by
        /// reference from the first reply or push and then grown in place.
        /// </summary>
        private List<Tuple<int, Dictionary<Field, FieldValue>>> _data; // 数据
        /// <summary>
        /// Holds the whole matched group only when it is longer than the requested window; other
        /// successful matches clear it.
        /// </summary>
        public CurTimeDetailData SpecialData = new CurTimeDetailData { valuelist = new List<Tuple<int, Dictionary<Field, FieldValue>>>()};
        /// <summary>
        /// Runs from every processed batch pile up here. Their indexes count from the start of
        /// their own batch, not from _data.
        /// </summary>
        public List<RevertData>  _RevertDataList = new List<RevertData>();

        // 有数据需要更新
        public delegate void UpdateUI();
        /// <summary>
        /// Raised after the first reply fills the cache, after a prepend, and on an error reply for
        /// the current security, each time under _lock.
        /// </summary>
        public UpdateUI UpdateUIChanged;

        // 有推送数据，更新
        public delegate void pushUpdateUI(int count);
        /// <summary>
        /// Receives the number of pushed rows; skipped while paused; also raised under _lock.
        /// </summary>
        public pushUpdateUI UpdateUIPushChanged;


        // 开始时间
        public int begin { get { lock (_lock) { return _begin; } } }

        // 结束时间
        public int end { get { lock (_lock) { return _end; } } }

        // 修改显示状态
        public void ChangeState()
        {
            lock (_lock)
            {
                this.isStop = !this.isStop;
            }
            // Only switching into the paused state is reported through SendActionAnywhere;
            // resuming sends nothing.
            if (isStop)
            {
                WeldalioBratenor.Current.SendActionAnywhere(PageNames.QuotationPage, BratenorInputDevice.LeftMouse, BratenorUserInput.ClickOrTapped, BratenorBurying.PvUvAndClick, new[] { "暂停逐笔成交", "level2" });
            }
        }

        // 市场切换重置
        public void MarketChanged()
        {
            lock (_lock)
            {
                // Clears data, runs and range like a security change, but keeps _security and the
                // pause state.
                _isFirst = true;
                _data?.Clear();
                SpecialData.valuelist.Clear();
                _RevertDataList.Clear();
                _begin = 0;
                _end = 0;
            }
        }

        // 设置查询数据的编码
        public Security security
        {
            set
            {
                lock (_lock)
                {
                    // _isFirst is reset even when the same security is set again. Rows, range and
                    // pause are cleared only when the new value differs by !=.
                    _isFirst = true;
                    if (_security != value)
                    {
                        _data?.Clear();
                        SpecialData.valuelist.Clear();
                        _RevertDataList.Clear();
                        _begin = 0;
                        _end = 0;
                        isStop = false;
                    }

                    _security = value;
                }
            }
        }

        // 返回是否收到数据
        public bool isFirst { get { lock (_lock) { return _isFirst; } } }

        // 二分查找，找最后一个key的位置
        public int TimeIndexSearch(List<Tuple<int, Dictionary<Field, FieldValue>>> data, int startIndex, int endIndex, int key)
        {
            // Returns -1 for an inverted range. The binary search needs ascending Item1.
            if (startIndex > endIndex)
            {
                return -1;
            }

            int low = startIndex;
            int hight = endIndex;
            int mid = 0;
            while (low <= hight)
            {
                mid = (low + hight)/2;
                if (key < data[mid].Item1)
                {
                    hight = mid - 1;
                }
                else if (key > data[mid].Item1)
                {
                    low = mid + 1;
                }
                else
                {
                    // After a hit, walk forward over equal keys to return the last one. With keys
                    // [5,7,7,7,9] and key 7, the hit is at 2 and the result is 3. The walk is
                    // bounded by the list end, not by endIndex.
                    int lastIndex = mid;
                    while (lastIndex < data.Count - 1)
                    {
                        int nextIndex = lastIndex + 1;
                        if (nextIndex > data.Count - 1 || data[nextIndex].Item1 != key)
                        {
                            break;
                        }
                        lastIndex++;
                    }
                    return lastIndex;
                }
            }
            return -1;
        }

        // 从指定位置开始查找验证匹配情况
        private CurTimeDetailData find_selected_data_from_index(List<Tuple<int, Dictionary<Field, FieldValue>>> querydata, int keyindex, double price, double volume, int bidsCount, int time, int count, int offset)
        {
            CurTimeDetailData ret = new CurTimeDetailData();

            // 找到time价格数据，回溯找到匹配时机
            // 超过time回溯
            bool bEqual = false;
            int beginIndex = 0;
            int endIndex = 0;
            // Walks backward from keyindex. Rows are skipped until one has Item1 equal to time and
            // latest equal to price; that row becomes endIndex. From then on every earlier row is
            // consumed whatever its time. Each consumed row takes its transaction_volume off
            // volume and one off bidsCount.
            for (int i = keyindex; i >= 0; i--)
            {
                var cur = querydata[i];
                if (cur.Item1 == time || bEqual)
                {
                    double px = double.NaN;
                    cur.Item2[QuoteField.latest].TryValueAs(ref px);
                    if (px == price && !bEqual)
                    {
                        bEqual = true;
                        endIndex = i;
                    }

                    if (bEqual)
                    {
                        double volbuy = double.NaN;
                        cur.Item2[QuoteField.transaction_volume].TryValueAs(ref volbuy);
                        // A row without a readable volume ends the search as not found.
                        if (Double.IsNaN(volbuy))
                        {
                            ret.bFind = false;
                            return ret;
                        }
                        else
                        {
                            volume = volume - volbuy;
                            bidsCount = bidsCount - 1;
                            // With offset 0 the group must be exact: volume and bidsCount both
                            // reach 0. Example: volume 300, bidsCount 3, consumed volumes 100, 150
                            // and 50 end at 0 and 0, so the third row becomes beginIndex.
                            if (offset == 0)
                            {
                                if (volume != 0 || bidsCount != 0)
                                {
                                    // Once bidsCount is used up without an exact volume, the
                                    // search fails instead of reading more rows.
                                    if (bidsCount <= 0)
                                    {
                                        return ret;
                                    }
                                    continue;
                                }
                                else
                                {
                                    ret.bFind = true;
                                    beginIndex = i;
                                    break;
                                }
                            }
                            else
                            {
                                // A nonzero offset lets the leftover volume lie in [-offset,
                                // offset], but the row count must still match exactly.
                                if (volume >= -offset && volume <= offset && bidsCount == 0)
                                {
                                    ret.bFind = true;
                                    beginIndex = i;
                                    break;
                                }

                                if (bidsCount <= 0)
                                {
                                    return ret;
                                }

                                continue;
                            }
                            
                        }

                    }
                }
            }

            if (ret.bFind)
            {
                // These indexes refer to querydata as passed in; CacheCount records its length at
                // match time.
                ret.CacheStartIndex = beginIndex;
                ret.CacheEndIndex = endIndex;
                ret.CacheCount = querydata.Count;

                // 以endindex为重绘点
                // 超过count个数据
                if (endIndex - beginIndex + 1 > count)
                {
                    int start = Math.Max((endIndex + 1) - count, 0);
                    List<Tuple<int, Dictionary<Field, FieldValue>>> lastlist = querydata.GetRange(start, count);
                    List<Tuple<int, Dictionary<Field, FieldValue>>> MylowList = querydata.GetRange(beginIndex, (endIndex - beginIndex + 1));

                    ret.valuelist = lastlist;
                    ret.Start = 0;
                    ret.End = count - 1;
                    // Counts rows before the window with the same key as its first row. Each pass
                    // compares querydata[start] with the row before it, then steps start back.
                    while ((start - 1) >= 0 && querydata[start].Item1 == querydata[--start].Item1)
                    {
                        ret.CurIndex++;
                    }

                    // SpecialData keeps the whole group with the visible part at its tail; in the
                    // example above, rows 10..59 with Start 30 and End 49.
                    SpecialData.CacheStartIndex = beginIndex;
                    SpecialData.CacheEndIndex = endIndex;
                    SpecialData.CacheCount = querydata.Count;

                    SpecialData.valuelist = MylowList;
                    SpecialData.Start = MylowList.Count - count; 
                    SpecialData.End = MylowList.Count - 1;
                    SpecialData.CurIndex = ret.CurIndex;
                }
                else if(querydata.Count - beginIndex < count)
                {
                    // Too few rows after beginIndex: show the last count rows, or all rows if
                    // there are fewer, and offset the highlight. With 100 rows, count 20, match
                    // 85..88, the window is rows 80..99 with Start 5 and End 8.
                    int len = Math.Max(querydata.Count - count, 0);
                    int len_1 = Math.Min(Math.Max(0, count), querydata.Count);
                    List<Tuple<int, Dictionary<Field, FieldValue>>> lastlist = querydata.GetRange(len, len_1);

                    ret.valuelist = lastlist;
                    ret.Start = beginIndex - len;
                    ret.End = ret.Start + (endIndex - beginIndex);

                    SpecialData.valuelist.Clear();
                }
                else
                {
                    // Otherwise the window starts at the first matched row, which is highlighted
                    // from index 0.
                    List<Tuple<int, Dictionary<Field, FieldValue>>> lastlist = querydata.GetRange(beginIndex, count);

                    ret.valuelist = lastlist;
                    ret.Start = 0;
                    ret.End = endIndex - beginIndex;

                    SpecialData.valuelist.Clear();

                    // When Helpers.IsDown is set, the window is moved to end at endIndex, clamped
                    // at row 0. The flag is then cleared, so it affects only one lookup.
                    if (Helpers.IsDown)
                    {
                        int start = Math.Max((endIndex + 1) - count, 0);
                        if(start >= 0) 
                        {
                            List<Tuple<int, Dictionary<Field, FieldValue>>> nowlist = querydata.GetRange(start, count);

                            ret.valuelist = nowlist;
                            ret.Start = beginIndex - start;
                            ret.End = endIndex - start;

                            while ((start - 1) >= 0 && querydata[start].Item1 == querydata[--start].Item1)
                            {
                                ret.CurIndex++;
                            }
                        }
                        
                        Helpers.IsDown = false;
                    }
                }
                
            
            }
            return ret;
        }

        
        /// <summary>
        /// Returns the same list object later batches append to; the lock covers only reading the
        /// reference.
        /// </summary>
        public List<RevertData> RevertDataList{  get { lock (_lock) { return _RevertDataList; } }}


        /// <summary>
        /// Returns the runs of two or more rows in which each date_time is the previous one plus 1
        /// and volclass is unchanged, and appends them to _RevertDataList. It takes no lock; the
        /// handlers here call it while holding _lock.
        /// </summary>
        public List<RevertData>  CalcAllReverData(List<Tuple<int, Dictionary<Field, FieldValue>>> OriginalData, bool IsPush = true)
        {
            List<RevertData> ret = new List<RevertData>();
            int index = 0;
            double baseTime = -1;
            
            double prevTime = -1;
            double total = 0;
            double TotalVol = 0;
            int preVol = -1;

            int StartIndex = -1;
            int EndIndex = -1;
            int TempEndIndex = -1;

            foreach (var data in OriginalData)
            {
                // 1、volclass 变了，时间变了(+1s)

                double curvalue = double.NaN;
                data.Item2[QuoteField.latest].TryValueAs(ref curvalue);

                double curVol = data.Item2[QuoteField.transaction_volume].ValueAs<double>();
                double volclass = data.Item2[QuoteField.volclass].ValueAs<double>();
                double CurTime = data.Item2[QuoteField.date_time].ValueAs<double>();

                // Volume is rounded to a whole number before both sums; money is that number times
                // latest.
                int VolNum = (int)Math.Round(curVol, 0);
                double volMoney = VolNum * curvalue;
                if (index == 0)
                {
                    StartIndex = index;
                    prevTime = CurTime;
                    baseTime = CurTime;
                    total = volMoney;
                    TotalVol = VolNum;
                    preVol = (int)volclass;
                }
                else
                {
                    // Example: times 100, 101, 102, 105 with one volclass extend the run at rows 1
                    // and 2. Row 3 breaks it, emitting (0, 2, sums, volclass, 100, 102).
                    if (prevTime + 1 == CurTime && preVol == volclass)
                    {
                        total += volMoney;
                        TotalVol += VolNum;
                        TempEndIndex = index;
                    }
                    else
                    {
                        // TempEndIndex is not reset on a break, but StartIndex moves past it, so a
                        // new run is emitted only after one more matching row. Single rows never
                        // produce a RevertData.
                        if (TempEndIndex > StartIndex)
                        {
                            ret.Add(new RevertData(StartIndex, TempEndIndex,total,TotalVol,preVol, baseTime, prevTime));
                        }
                  
                        total = volMoney;
                        TotalVol = VolNum;
                        StartIndex = index; 
                        baseTime = CurTime;
                    }

                    // The last row closes an open run, using its own date_time as the end. A
                    // one-row batch yields nothing, since this branch needs index > 0.
                    if (index == OriginalData.Count - 1)
                    {
                        if (TempEndIndex > StartIndex)
                        {
                            ret.Add(new RevertData(StartIndex, TempEndIndex, total, TotalVol, preVol, baseTime, CurTime));
                        }       
                    }
                    prevTime = CurTime;
                    preVol = (int)volclass;
                }


              
                index++;
            }

            _RevertDataList.AddRange(ret);
            

            return ret;
        }


        // 获取指定时间的数据
        public CurTimeDetailData get_selected_data(double price, double volume, int bidsCount, int time, int count, int offset)
        {
            CurTimeDetailData ret = new CurTimeDetailData();
            lock (_lock)
            {
                // Returns an empty result when count is not positive or nothing is cached.
                if (count <= 0 || _data == null)
                {
                    return ret;
                }

                // 找到time最后一次出现的位置
                int index = TimeIndexSearch(_data, 0, _data.Count - 1, time);
                if (index < 0)
                {
                    return ret;
                }

                // Tries each row with this key as the match end, newest first. On failure it steps
                // back while the previous row has the same key, and returns the last attempt.
                int curIndex = index;
                while (true)
                {
                    ret = find_selected_data_from_index(_data, curIndex, price, volume, bidsCount, time, count, offset);
                    if (ret.bFind || curIndex <= 0 || _data[--curIndex].Item1 != time)
                    {
                        break;
                    }
                }

                return ret;
            }
        }

        // 获取最后一部分的差分数据
        public CurTimeDetailData on_get_last_data(int count)
        {
            lock (_lock)
            {
                CurTimeDetailData ret = new CurTimeDetailData();
                // Returns an empty list, not null, when there is nothing to show.
                if (_data == null || _data.Count <= 0 || count <= 0)
                {
                    ret.valuelist = new List<Tuple<int, Dictionary<Field, FieldValue>>>();
                    return ret;
                }

                // Keys [5,5,5,6,7] with count 3 give rows 2..4. The loop below finds rows 1 and 0
                // also keyed 5, raising CurIndex by 2.
                int start = Math.Max(_data.Count - count, 0);
                int len = Math.Min(Math.Max(0, count), _data.Count);
                List<Tuple<int, Dictionary<Field, FieldValue>>> lastlist = _data.GetRange(start, len);
                ret.valuelist = lastlist;

                int tm = _data[start].Item1;
                while ((start - 1) >= 0 && _data[--start].Item1 == tm)
                {
                    ret.CurIndex++;
                }

                return ret;
            }
        }

        // 判断是否已经包含指定的数据
        public bool IsInRange(int time)
        {
            lock (_lock)
            {
                // The range is narrowed by 8 at the start and 3 at the end: with _begin 1000 and
                // _end 2000, times 1008 through 1997 count as cached.
                if (time >= _begin + 8 && time <= _end - 3)
                {
                    return true;
                }
            }

            return false;
        }

        // 判断是否为空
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

        // 收到应答数据
        public void on_cache_reply(Requestor requestor, ReplyData data)
        {
            lock (_lock)
            {
                transaction_detail_ReplyData rep = data as transaction_detail_ReplyData;
                if (requestor.request_args == null)
                {
                    return;
                }
                transaction_detail_RequestArgs req = requestor.request_args as transaction_detail_RequestArgs;

                // An error reply for the current security still clears _isFirst and notifies the
                // UI.
                if (rep.ErrorCode > 0 && req.security == _security)
                {
                    _isFirst = false;
                    UpdateUIChanged?.Invoke();
                    return;
                }

                // Replies for another security, and empty replies, are ignored.
                if (rep.code != _security)
                {
                    return;
                }

                if (rep.data.Count <= 0)
                {
                    return;
                }
                // A nonzero endtime is accepted only when it equals begin - 1. A negative
                // begin_time bypasses that check, and an endtime of 0 always passes.
                if (req.endtime == 0 || req.begin_time >= 0)
                {
                    if (req.endtime != 0 && req.endtime != this.begin - 1)
                    {
                        return;
                    }
                }
                
          
                _isFirst = false;
                Tuple<int, Dictionary<Field, FieldValue>> begin = rep.data[0];
                Tuple<int, Dictionary<Field, FieldValue>> end = rep.data[rep.data.Count - 1];
                // An empty cache takes the reply as its whole content.
                if (_end <= 0) // 第一次添加
                {
                    _end = end.Item1;
                    _begin = begin.Item1;
                    _data = rep.data;
                    CalcAllReverData(rep.data);
                    UpdateUIChanged?.Invoke();
                }
                else 
                {
                    // Otherwise only a reply ending at begin - 1 is used. With the cache starting
                    // at 1000, a request ending at 999 is prepended, _begin becomes its begin_time
                    // and _end stays. Other replies are dropped, although _isFirst was already
                    // cleared.
                    if (req.endtime == this.begin - 1)
                    {
                        // Runs are computed on the new batch alone, before joining, so their
                        // indexes are relative to it.
                        CalcAllReverData(rep.data);
                       

                        // 向前添加
                        rep.data.AddRange(_data);
                        _begin = (int)req.begin_time;
                        _data = rep.data;
                        UpdateUIChanged?.Invoke();
                    }
                }
            }
        }

        // 收到推送数据
        public void on_cache_push(Subscriptor requestor, PushData data)
        {
            lock (_lock)
            {
                TraderDetailPushdata push = data as TraderDetailPushdata;
                // Pushes for another security are dropped.
                if (push.code != _security)
                {
                    return;
                }
                if (_isFirst)
                {
                    _isFirst = false;
                }
                Tuple<int, Dictionary<Field, FieldValue>> begin = push.data[0];
                Tuple<int, Dictionary<Field, FieldValue>> end = push.data[push.data.Count - 1];
                if (_end <= 0) // 第一次添加
                {
                    _end = end.Item1;
                    _begin = begin.Item1;
                    _data = push.data;
                    CalcAllReverData(push.data);
                    if (!isStop)
                    {
                        UpdateUIPushChanged?.Invoke(push.data.Count);
                    }
                }
                else 
                {
                    // A push is appended only if its first key is at or after the cached end, so
                    // one starting exactly at _end is accepted. Older or overlapping pushes are
                    // dropped.
                    if ((this.end) <= begin.Item1) //区间结束之后
                    {
                        CalcAllReverData(push.data);
                        // 向后添加
                        _end = end.Item1;
                        _data.AddRange(push.data);
                        if (!isStop)
                        {
                            UpdateUIPushChanged?.Invoke(push.data.Count);
                        }
                    }
                }
            }
        }

        // 清空
        public void Clear()
        {
            // The range and the aggregates are reset. The next reply or push sees _end <= 0 and
            // replaces _data.
            lock (_lock)
            {
                // Unlike MarketChanged, _data, SpecialData and _isFirst stay as they are, so Empty
                // still reports the old rows until the next reply or push.
                _RevertDataList.Clear();
                _begin = 0;
                _end = 0;
            }
        }
    }
}
