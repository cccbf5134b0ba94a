/*
 * Keeps candle data for several securities in memory and saves two candle zoom settings through a
 * settings store. CandleInstance is one lazily created object whose properties write values as
 * strings under fixed keys and parse them back on read. LocalCadleCache holds one shared
 * CandleQueue. That queue stores date-sorted field maps for up to 30 securities and overwrites
 * slots in round-robin order once full. It also records, per security, whether the data reaches
 * the left end. The getters return a new sorted dictionary, or null when the cache cannot satisfy
 * the request.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization
{
    public class CandleInstance
    {
        static object objLock = new object();
        static CandleInstance candleInstance = null;
        private CandleInstance()
        {

        }

        /// <summary>
        /// The outer null test skips the lock once the instance exists. The inner test stops two
        /// threads that both passed the outer test from each creating an instance.
        /// </summary>
        public static CandleInstance GetInstance()
        {
            if (candleInstance == null)
            {
                lock (objLock)
                {
                    if (candleInstance == null)
                    {
                        candleInstance = new CandleInstance();
                    }
                }
            }
            return candleInstance;
        }

        public int ZoomIndex
        {
            get
            {
                var history = Weldalio.Sdk.personal_center.instance.GetValue("lock_candle_zoom/config_index");
                // The result is -1 when the stored value is missing or empty, or when
                // Convert.ToInt32 throws on text like "abc" or an out-of-range number.
                int history_index = -1;
                if (!String.IsNullOrEmpty(history))
                {
                    try
                    {
                        history_index = Convert.ToInt32(history);
                    }
                    catch (Exception)
                    {
                    }
                }
                return history_index;
            }
            set
            {
                Weldalio.Sdk.personal_center.instance.SetValue("lock_candle_zoom/config_index", value.ToString(), true);
            }
        }

        public bool IsLock
        {
            get
            {
                var islock = Weldalio.Sdk.personal_center.instance.GetValue("lock_candle_zoom/islock");
                // bool.TryParse leaves lockTemp false on failure, so a missing or unreadable value
                // reads as unlocked. It accepts the "True"/"False" text that the setter writes.
                bool lockTemp = false;
                if (!String.IsNullOrEmpty(islock))
                {
                    bool.TryParse(islock, out lockTemp);
                }
                return lockTemp;
            }
            set
            {
                Weldalio.Sdk.personal_center.instance.SetValue("lock_candle_zoom/islock", value.ToString(), true);
            }
        }
    }
    public class LocalCadleCache
    {
        private static LocalCadleCache _instance;
        /// <summary>
        /// The instance is created on first access without a lock, unlike CandleInstance.
        /// </summary>
        public static LocalCadleCache instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocalCadleCache();
                }
                return _instance;
            }
        }

        public CandleQueue candleQueue = new CandleQueue();
    }


    public class CandleQueue
    {
        /// <summary>
        /// This is the next ListSecurity slot to overwrite when the list is full. It also counts up
        /// while the list fills, so after 30 additions it is 30 and wraps to 0 at the next
        /// eviction.
        /// </summary>
        int cur_index;
        /// <summary>
        /// ListSecurity decides membership: every lookup checks it before reading DicSecToData.
        /// </summary>
        List<Security> ListSecurity = new List<Security>();

        const int max_count = 30;

        /// <summary>
        /// Date <DataFieldMap>
        /// </summary>
        public Dictionary<Security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>> DicSecToData = new Dictionary<Security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>>();

        /// <summary>
        /// 是否是全量数据
        /// </summary>
        Dictionary<Security, bool> DicIsFullData = new Dictionary<Security, bool>();
        public void Clear()
        {
            DicIsFullData.Clear();
            DicSecToData.Clear();
            ListSecurity.Clear();
            // Resetting the index makes refilling start again at slot 0.
            cur_index = 0;
        }
        public void SetCacheData(Security sec, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_dic)
        {
            if (ListSecurity.Contains(sec))
            {
                SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic;
                if (DicSecToData.TryGetValue(sec, out dic))
                {
                    // Existing data is kept only when it has strictly more entries than the
                    // incoming map. An equal or larger map replaces it, and the full-data flag is
                    // left unchanged.
                    if (dic.Count > cache_dic.Count) //说明服务器 传的都是之前已经有的
                    {
                        return;
                    }
                }
                DicSecToData[sec] = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(cache_dic);
            }
            else
            {
                if (ListSecurity.Count < max_count)
                {
                    ListSecurity.Add(sec);
                    DicSecToData[sec] = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(cache_dic);
                }
                else
                {
                    // Example: when a 31st security arrives, cur_index is 30, so it resets to 0
                    // and slot 0's security is evicted along with its flag. cur_index then becomes
                    // 1, so a 32nd security evicts slot 1.
                    if (cur_index >= max_count)
                    {
                        cur_index = 0;
                    }
                    var old_sec = ListSecurity[cur_index];
                    DicSecToData.Remove(old_sec);
                    DicIsFullData.Remove(old_sec);
                    ListSecurity[cur_index] = sec;
                    DicSecToData[sec] = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(cache_dic);
                }
                cur_index++;
            }
        }

        public bool IsHasNeedData(Weldalio.Core.Security sec, int request_count, DateTime endtime)
        {
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic;
            if (ListSecurity.Contains(sec) && DicSecToData.TryGetValue(sec, out dic))
            {
                var keys = dic.Keys.ToList();
                // The keys are already sorted, so BinarySearch returns the position of endtime,
                // which equals the number of entries before it. For keys on days 1 to 10 and an
                // endtime of day 6, the index is 5: that satisfies request_count 5 but not 6. An
                // endtime that is not a key gives a negative index, which fails the test and falls
                // through to the full-data flag.
                int index = keys.BinarySearch(endtime);
                if (index >= request_count) //已有的数据能够 截取 到需要的数据
                {
                    return true;
                }
                else
                {
                    if (DicIsFullData.TryGetValue(sec, out bool isfull))
                    {
                        if(isfull)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetCacheData(Weldalio.Core.Security sec, int request_count, string endtime)
        {
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic;
            if (ListSecurity.Contains(sec))
            {
                if (DicSecToData.TryGetValue(sec, out dic))
                {
                    // "0" asks for the newest data, so only the total count is checked. The
                    // full-data flag is not consulted in that case.
                    if (endtime == "0")
                    {
                        if (dic.Count >= request_count)
                        {
                            return new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(dic);
                        }
                    }
                    else
                    {
                        // endtime must be eight digits in year-month-day form. Parsing failure
                        // returns null, and the parsed midnight value is found only if a key has
                        // exactly that value.
                        var result = DateTime.TryParseExact(endtime, "yyyyMMdd",
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out DateTime endDate);
                        if (result)
                        {
                            var keys = dic.Keys.ToList();
                            int index = keys.BinarySearch(endDate);
                            if (index >= request_count) //已有的数据能够 截取 到需要的数据
                            {
                                // The copy is a new outer dictionary, but the inner field maps are
                                // the same objects as in the cache.
                                return new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(dic);
                            }
                            else
                            {
                                if (DicIsFullData.TryGetValue(sec, out bool isfull))
                                {
                                    if (isfull)
                                    {
                                        return new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(dic);
                                    }
                                }
                            }
                        }
                    }

                }

            }
            return null;
        }
        /// <summary>
        /// Returns a copy whenever the security is cached, with no count or date check.
        /// </summary>
        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetCacheData(Weldalio.Core.Security sec)
        {
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic;
            if (ListSecurity.Contains(sec))
            {
                if (DicSecToData.TryGetValue(sec, out dic))
                {
                    return new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(dic);
                }
            }
            return null;
        }
        /// <summary>
        /// Removes the security from all three collections. It does nothing if the security is not
        /// in ListSecurity or has no stored data.
        /// </summary>
        public void ClearCacheData(Weldalio.Core.Security sec)
        {
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic;
            if (ListSecurity.Contains(sec))
            {
                if (DicSecToData.TryGetValue(sec, out dic))
                {
                    DicSecToData.Remove(sec);
                    ListSecurity.Remove(sec);
                    DicIsFullData.Remove(sec);
                }
            }
        }
        public void ClearCacheData()
        {
            Clear();
        }
        /// <summary>
        /// The flag can be set for a security that is not cached yet. It then lasts until Clear,
        /// eviction of that security, or ClearCacheData for it.
        /// </summary>
        public void SetIsToLeftEnd(Security sec, bool isEnd)
        {
            DicIsFullData[sec] = isEnd;
        }
        public bool IsToLeftEnd(Security sec)
        {
            // A security with no recorded flag counts as not having reached the left end.
            if (!DicIsFullData.TryGetValue(sec, out bool isEnd))
            {
                return false;
            }
            return isEnd;
        }

    }
}
