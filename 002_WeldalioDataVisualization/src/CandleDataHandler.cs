using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The candle chart's data: the K-line cache of one security and period (date order), the
    /// window of it that the chart shows (IndexOfFirstKlineInCache and the number of sticks the
    /// plot width holds), the candles of that window and the price range they span. The candle
    /// indicators read the cache and share its x axis; the candle pack asks it for the history
    /// and hands it the pushes.
    /// </summary>
    public class CandleDataHandler : BaseDataHandler, ICandleInnerDataProvider
    {
        /// <summary>
        /// The fields every candle request carries; the indicators' extra fields come on top
        /// (AdditionFieldList).
        /// </summary>
        private static readonly List<QuoteField> CandleFields = new List<QuoteField>
        {
            QuoteFields.date_time, QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.close,
            QuoteFields.transaction_volume, QuoteFields.transaction_amount
        };

        private readonly CandleXAxisHandler candleXAxisHandler = new CandleXAxisHandler();
        private readonly CandleYAxisHandler candleYAxisHandler = new CandleYAxisHandler();
        private readonly SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleCache = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
        private readonly Dictionary<Security, Dictionary<Field, FieldValue>> realtimeCache = new Dictionary<Security, Dictionary<Field, FieldValue>>();
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private List<DateTime> cacheKeys = new List<DateTime>();
        private double _stickWidth = 5;
        private double _stickInterval = 2;

        /// <summary>
        /// Raised when the dates on the x axis change (another window, new candles).
        /// </summary>
        public event ChartNotifyEventHandler OnXAxisSessionDataChanged;

        /// <summary>
        /// Candles asked for beyond those shown, so that indicators have their history.
        /// </summary>
        public int additional_request_count = ChartHelpers.KDefaultAdditionCount;

        /// <summary>
        /// The server has no older candle than the first cached one.
        /// </summary>
        public bool isDataToLeftEnd { get; set; }

        public CandleLineDataSet MainCandleSeriesData { get; } = new CandleLineDataSet();

        public override XAxisHandler BaseXAxisHandler => candleXAxisHandler;

        public override YAxisHandler BaseYAxisHandler => candleYAxisHandler;

        public IXAxisHandler XAxisDataHandler => candleXAxisHandler;

        public Security curSecurity { get; set; } = Security.BadSecurity;

        public Period KlinePeriod { get; set; } = Periods.day;

        public RightArgs RightOpt { get; set; } = new RightArgs();

        /// <summary>
        /// Index in the cache of the first candle shown; -1 pins the window to the newest candles.
        /// </summary>
        public int IndexOfFirstKlineInCache { get; set; } = -1;

        public double minPrice { get; set; } = double.NaN;

        public double maxPrice { get; set; } = double.NaN;

        public double LeftDefaultMargin { get; set; } = ChartHelpers.KlineDefaultMargin;

        public double stickWidth
        {
            get => _stickWidth;
            set { _stickWidth = value; candleXAxisHandler.StickWidth = value; }
        }

        public double stickInterval
        {
            get => _stickInterval;
            set { _stickInterval = value; candleXAxisHandler.StickInterval = value; }
        }

        public CandleDataHandler()
        {
            candleXAxisHandler.StickWidth = _stickWidth;
            candleXAxisHandler.StickInterval = _stickInterval;
        }

        #region cache

        /// <summary>
        /// Puts a candle reply's rows into the cache by their time: a row whose time is already
        /// cached replaces it; rows without a time are dropped. Returns the number of new times.
        /// </summary>
        public static int MergeCandleRows(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache, ITimeTableReplyData reply)
        {
            if (reply == null || reply.IsBad)
            {
                return 0;
            }
            int before = cache.Count;
            IEnumerable<KeyValuePair<DateTime, IDictionary<QuoteField, object>>> rows = reply.TimeToDictionary;
            if (rows == null || !rows.Any())
            {
                rows = (reply.Data ?? new List<IDictionary<QuoteField, object>>())
                    .Where(row => row != null && row.TryGetValue(QuoteFields.date_time, out var t) && t is DateTime)
                    .Select(row => new KeyValuePair<DateTime, IDictionary<QuoteField, object>>((DateTime)row[QuoteFields.date_time], row));
            }
            foreach (var row in rows)
            {
                if (row.Value == null || row.Key == DateTime.MinValue)
                {
                    continue;
                }
                cache[row.Key] = row.Value.ToDictionary(p => (Field)p.Key, p => ToFieldValue(p.Value));
            }
            return cache.Count - before;
        }

        private static FieldValue ToFieldValue(object value)
        {
            return value is FieldValue fieldValue ? fieldValue : new FieldValue(value);
        }

        /// <summary>
        /// A cached row as a candle; null when it lacks one of the four prices.
        /// </summary>
        public static CandlePoint ToCandlePoint(DateTime time, Dictionary<Field, FieldValue> row)
        {
            double Read(QuoteField field) => row.TryGetValue(field, out var v) && !v.IsBad ? v.ValueAsDouble() : double.NaN;
            double open = Read(QuoteFields.open), high = Read(QuoteFields.high), low = Read(QuoteFields.low), close = Read(QuoteFields.close);
            if (double.IsNaN(open) || double.IsNaN(high) || double.IsNaN(low) || double.IsNaN(close))
            {
                return null;
            }
            double volume = Read(QuoteFields.transaction_volume);
            return new CandlePoint(time, high, low, open, close, double.IsNaN(volume) ? 0.0 : volume);
        }

        /// <summary>
        /// An overlaid security's candles on the shown days, scaled so that its close on the first
        /// shown day it holds meets the shown candle's close (the two lines start together).
        /// </summary>
        public static List<CandlePoint> ScaleOverlapCandles(IEnumerable<CandlePoint> shown, IDictionary<DateTime, Dictionary<Field, FieldValue>> rows)
        {
            var result = new List<CandlePoint>();
            double factor = double.NaN;
            foreach (var candle in shown)
            {
                var p = rows.TryGetValue(candle.date_time, out var row) ? ToCandlePoint(candle.date_time, row) : null;
                if (p == null || (double.IsNaN(factor) && p.close == 0))
                {
                    continue;
                }
                if (double.IsNaN(factor))
                {
                    factor = candle.close / p.close;
                }
                result.Add(new CandlePoint(p.date_time, p.high * factor, p.low * factor, p.open * factor, p.close * factor, p.transaction));
            }
            return result;
        }

        /// <summary>
        /// An overlaid security's candles of this period and rights from the first cached day on
        /// (none before a candle is cached).
        /// </summary>
        public async Task<SortedDictionary<DateTime, Dictionary<Field, FieldValue>>> RequestOverlapRowsAsync(Security security)
        {
            var rows = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
            if (cacheKeys.Count == 0 || Security.IsNullOrBad(security))
            {
                return rows;
            }
            var parameters = DataAccessor.ParameterFactory.Candle.Create(security, CandleFields, RightOpt.Status, KlinePeriod, cacheKeys[0], DateTime.Now);
            parameters.IsExcludeAdjustVolume = RightOpt.IsVolumeExclude;
            MergeCandleRows(rows, await DataAccessor.RequestCandleDataAsync(parameters));
            return rows;
        }

        public void ClearData()
        {
            candleCache.Clear();
            cacheKeys.Clear();
            MainCandleSeriesData.Clear();
            IndexOfFirstKlineInCache = -1;
            isDataToLeftEnd = false;
            minPrice = maxPrice = double.NaN;
        }

        public List<QuoteField> get_request_fields()
        {
            return CandleFields.Concat(AdditionFieldList).Distinct().ToList();
        }

        /// <summary>
        /// Asks for the count newest candles up to endTime and caches them; a reply shorter than
        /// asked means the history ends there.
        /// </summary>
        public async Task RequestCandleData(Security security, int count, DateTime endTime)
        {
            if (Security.IsNullOrBad(security) || count <= 0)
            {
                return;
            }
            var parameters = DataAccessor.ParameterFactory.Candle.Create(security, get_request_fields(), RightOpt.Status, KlinePeriod, (uint)count, endTime);
            parameters.IsExcludeAdjustVolume = RightOpt.IsVolumeExclude;
            var reply = await DataAccessor.RequestCandleDataAsync(parameters);
            if (!security.Equals(curSecurity))
            {
                return;
            }
            CacheReply(reply, count);
        }

        /// <summary>
        /// Older candles before the first cached one, count of them; the window keeps showing
        /// the same candles.
        /// </summary>
        public async Task RequestFrontCandleData(Security security, int count)
        {
            if (cacheKeys.Count == 0)
            {
                await RequestCandleData(security, count, DateTime.Now);
                return;
            }
            await RequestFrontCandleData(security, count, cacheKeys[0].AddSeconds(-1));
        }

        /// <summary>
        /// Older candles from date up to the first cached one.
        /// </summary>
        public async Task RequestFrontCandleData(Security security, DateTime date)
        {
            if (Security.IsNullOrBad(security) || (cacheKeys.Count > 0 && date >= cacheKeys[0]))
            {
                return;
            }
            var end = cacheKeys.Count > 0 ? cacheKeys[0].AddSeconds(-1) : DateTime.Now;
            var parameters = DataAccessor.ParameterFactory.Candle.Create(security, get_request_fields(), RightOpt.Status, KlinePeriod, date, end);
            parameters.IsExcludeAdjustVolume = RightOpt.IsVolumeExclude;
            var reply = await DataAccessor.RequestCandleDataAsync(parameters);
            if (security.Equals(curSecurity))
            {
                int added = CacheReply(reply, 0);
                // A range that reaches no candle before date has reached the start of the history.
                isDataToLeftEnd = added == 0;
            }
        }

        private async Task RequestFrontCandleData(Security security, int count, DateTime end)
        {
            var parameters = DataAccessor.ParameterFactory.Candle.Create(security, get_request_fields(), RightOpt.Status, KlinePeriod, (uint)count, end);
            parameters.IsExcludeAdjustVolume = RightOpt.IsVolumeExclude;
            var reply = await DataAccessor.RequestCandleDataAsync(parameters);
            if (security.Equals(curSecurity))
            {
                CacheReply(reply, count);
            }
        }

        /// <summary>
        /// Caches a reply; when it holds fewer rows than the count asked for, no older candle
        /// exists. A shown window keeps its candles, moving by the number of older ones added.
        /// </summary>
        public int CacheReply(ICandleReplyData reply, int requestCount)
        {
            DateTime firstShown = IndexOfFirstKlineInCache >= 0 && IndexOfFirstKlineInCache < cacheKeys.Count ? cacheKeys[IndexOfFirstKlineInCache] : DateTime.MinValue;
            int added = MergeCandleRows(candleCache, reply);
            cacheKeys = candleCache.Keys.ToList();
            if (requestCount > 0 && (reply?.Data?.Count ?? 0) < requestCount)
            {
                isDataToLeftEnd = true;
            }
            if (firstShown != DateTime.MinValue)
            {
                IndexOfFirstKlineInCache = cacheKeys.BinarySearch(firstShown);
            }
            return added;
        }

        /// <summary>
        /// A pushed candle: the candle of its time is replaced or, for a new time, added at the
        /// end; a window showing the newest candle moves along with it.
        /// </summary>
        public void CachePushedCandle(IDictionary<QuoteField, object> row)
        {
            if (row == null || !row.TryGetValue(QuoteFields.date_time, out var t) || !(t is DateTime time))
            {
                return;
            }
            bool atRightEnd = IndexOfFirstKlineInCache < 0 || IndexOfFirstKlineInCache + GetShowCount() >= cacheKeys.Count;
            bool isNew = !candleCache.ContainsKey(time);
            candleCache[time] = row.ToDictionary(p => (Field)p.Key, p => ToFieldValue(p.Value));
            if (isNew)
            {
                cacheKeys = candleCache.Keys.ToList();
                if (atRightEnd && IndexOfFirstKlineInCache >= 0 && cacheKeys.Count > GetShowCount())
                {
                    IndexOfFirstKlineInCache++;
                }
            }
        }

        /// <summary>
        /// The latest realtime values of a security (its name, issue price).
        /// </summary>
        public void CacheRealtimeData(Security security, IDictionary<QuoteField, object> values)
        {
            if (Security.IsNullOrBad(security) || values == null)
            {
                return;
            }
            if (!realtimeCache.TryGetValue(security, out var cached))
            {
                realtimeCache[security] = cached = new Dictionary<Field, FieldValue>();
            }
            foreach (var pair in values)
            {
                cached[pair.Key] = ToFieldValue(pair.Value);
            }
        }

        /// <summary>
        /// Stores a candle reply's rows in cache (the caller's own) under their times: day and longer candles carry
        /// their yyyyMMdd date, the others their time stamp. A reply for another security than security is not
        /// stored. isClear empties cache first; toHandlerCache also stores the rows in this handler's cache, its
        /// shown candles kept (as CacheReply), and isNotify then tells OnXAxisSessionDataChanged when dates were
        /// added; an isFront (older candles) reply with fewer rows than requestCount reaches the oldest candle.
        /// </summary>
        public void CacheCandleData(CandleReplyDataV2 reply, Security security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache,
            bool isClear, bool isFront, bool toHandlerCache, bool isNotify, int requestCount)
        {
            if (reply?.data == null || (!Security.IsNullOrBad(reply.RequestSecurity) && !reply.RequestSecurity.Equals(security)))
            {
                return;
            }
            if (isClear)
            {
                cache.Clear();
            }
            DateTime firstShown = IndexOfFirstKlineInCache >= 0 && IndexOfFirstKlineInCache < cacheKeys.Count ? cacheKeys[IndexOfFirstKlineInCache] : DateTime.MinValue;
            int added = 0;
            foreach (var row in reply.data)
            {
                if (row == null || !row.TryGetValue(QuoteFields.date_time, out var value))
                {
                    continue;
                }
                string text = value.ValueAsString();
                DateTime time;
                if (reply.period.IsMinute || reply.period.IsSecond)
                {
                    if (!long.TryParse(text, out long stamp))
                    {
                        continue;
                    }
                    time = Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(stamp);
                }
                else if (!DateTime.TryParseExact(text, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out time))
                {
                    continue;
                }
                cache[time] = row;
                if (toHandlerCache)
                {
                    added += candleCache.ContainsKey(time) ? 0 : 1;
                    candleCache[time] = row;
                }
            }
            if (toHandlerCache)
            {
                cacheKeys = candleCache.Keys.ToList();
                if (firstShown != DateTime.MinValue)
                {
                    IndexOfFirstKlineInCache = cacheKeys.BinarySearch(firstShown);
                }
                if (isNotify && added > 0)
                {
                    OnXAxisSessionDataChanged?.Invoke(EventType.XAxisSessionDataChanged, EventArgs.Empty);
                }
            }
            if (isFront && requestCount > 0 && reply.data.Count < requestCount)
            {
                isDataToLeftEnd = true;
            }
        }

        public int GetCacheCount()
        {
            return cacheKeys.Count;
        }

        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetAllCandleCacheData()
        {
            return candleCache;
        }

        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetAllCandleCacheData(out int beginIndex, out int endIndex)
        {
            beginIndex = Math.Max(0, IndexOfFirstKlineInCache);
            endIndex = Math.Min(cacheKeys.Count, beginIndex + MainCandleSeriesData.points.Count) - 1;
            return candleCache;
        }

        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0)
        {
            return GetPartialCacheData(MoreCount, out _, out _);
        }

        /// <summary>
        /// The shown candles and up to MoreCount before them; firstIndex and lastindex place the
        /// shown ones in the result.
        /// </summary>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount, out int firstIndex, out int lastindex)
        {
            firstIndex = 0;
            lastindex = -1;
            var ret = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
            if (cacheKeys.Count == 0 || MainCandleSeriesData.is_empty)
            {
                return ret;
            }
            int first = Math.Max(0, IndexOfFirstKlineInCache);
            int start = Math.Max(0, first - MoreCount);
            int last = Math.Min(cacheKeys.Count - 1, first + MainCandleSeriesData.points.Count - 1);
            firstIndex = first - start;
            lastindex = last - start;
            for (int i = start; i <= last; i++)
            {
                ret.Add(cacheKeys[i], candleCache[cacheKeys[i]]);
            }
            return ret;
        }

        /// <summary>
        /// The count newest cached candles.
        /// </summary>
        public Task<Dictionary<DateTime, Dictionary<Field, FieldValue>>> GetCandleAmountData(int count)
        {
            var result = cacheKeys.Skip(Math.Max(0, cacheKeys.Count - count)).ToDictionary(k => k, k => candleCache[k]);
            return Task.FromResult(result);
        }

        public Dictionary<Security, Dictionary<Field, FieldValue>> GetRealtimeCacheData()
        {
            return realtimeCache;
        }

        public double GetIssuePrice()
        {
            if (realtimeCache.TryGetValue(curSecurity, out var values) && values.TryGetValue(QuoteFields.FXJ, out var price) && !price.IsBad)
            {
                return price.ValueAsDouble();
            }
            return double.NaN;
        }

        public double GetOpenPriceByDateTime(DateTime date)
        {
            return candleCache.TryGetValue(date, out var row) ? GetValue(row, QuoteFields.open) : double.NaN;
        }

        public int GetIndexByDatetimeInCache(DateTime dateTime)
        {
            int index = cacheKeys.BinarySearch(dateTime);
            return index < 0 ? -1 : index;
        }

        public bool CheckDateInCache(DateTime date)
        {
            return cacheKeys.Count > 0 && cacheKeys[0] <= date;
        }

        /// <summary>
        /// The last cached candle before curTime; curTime itself when none is older.
        /// </summary>
        public DateTime GetPreDatetimeInCache(DateTime curTime)
        {
            int index = cacheKeys.BinarySearch(curTime);
            index = index < 0 ? ~index - 1 : index - 1;
            return index >= 0 ? cacheKeys[index] : curTime;
        }

        /// <summary>
        /// The candle that holds date (the first one at or after it): its index among the shown
        /// candles, or in the cache when inCache; -1 when there is none.
        /// </summary>
        public int GetDatePointIndex(Period period, DateTime date, bool inCache = false)
        {
            int index = cacheKeys.BinarySearch(date);
            index = index < 0 ? ~index : index;
            if (index >= cacheKeys.Count)
            {
                return -1;
            }
            if (inCache)
            {
                return index;
            }
            int first = Math.Max(0, IndexOfFirstKlineInCache);
            int shown = index - first;
            return shown >= 0 && shown < MainCandleSeriesData.points.Count ? shown : -1;
        }

        /// <summary>
        /// The cache index of the candle linked on the left of a date range: preData's candle,
        /// else beginDate's.
        /// </summary>
        public int GetDateRangeLinkLeftIndex(Period period, DateTime preData, DateTime beginDate)
        {
            int index = GetDatePointIndex(period, preData, true);
            return index >= 0 ? index : GetDatePointIndex(period, beginDate, true);
        }

        #endregion

        #region window

        /// <summary>
        /// The number of sticks the plot width holds.
        /// </summary>
        public int GetShowCount()
        {
            if (plotAreaData == null || !plotAreaData.IsValid() || stickWidth + stickInterval <= 0)
            {
                return ChartHelpers.KDefaultAdditionCount;
            }
            return Math.Max(1, (int)((plotAreaData.PlotAreaWidth - LeftDefaultMargin) / (stickWidth + stickInterval)));
        }

        public int GetXAxisCount()
        {
            return candleXAxisHandler.GetScalesCount();
        }

        /// <summary>
        /// Moves the window by offset candles (negative: older), within the cache.
        /// </summary>
        public void MoveShowWindow(int offset)
        {
            int showCount = GetShowCount();
            int first = IndexOfFirstKlineInCache < 0 ? Math.Max(0, cacheKeys.Count - showCount) : IndexOfFirstKlineInCache;
            IndexOfFirstKlineInCache = Math.Max(0, Math.Min(Math.Max(0, cacheKeys.Count - showCount), first + offset));
        }

        /// <summary>
        /// Shows the window ending at the cache index lastIndex.
        /// </summary>
        public void SetShowWindowEnd(int lastIndex)
        {
            IndexOfFirstKlineInCache = Math.Max(0, Math.Min(lastIndex, cacheKeys.Count - 1) - GetShowCount() + 1);
        }

        /// <summary>
        /// The shown candles from the window: the x axis takes their dates, the y axis their
        /// price range; OnXAxisSessionDataChanged is raised when the dates changed.
        /// </summary>
        public void CalcPlotData(Security security = null)
        {
            MainCandleSeriesData.Clear();
            MainCandleSeriesData.stickWidth = stickWidth;
            MainCandleSeriesData.stickInterval = stickInterval;
            MainCandleSeriesData.leftDefaultMargin = LeftDefaultMargin;
            candleXAxisHandler.LeftDefaultMargin = LeftDefaultMargin;
            candleXAxisHandler.Candle_period = KlinePeriod;
            var oldDates = candleXAxisHandler.GetScales().ToList();
            var dates = new List<DateTime>();
            if (cacheKeys.Count > 0)
            {
                int showCount = GetShowCount();
                if (IndexOfFirstKlineInCache < 0 || IndexOfFirstKlineInCache + showCount > cacheKeys.Count)
                {
                    IndexOfFirstKlineInCache = Math.Max(0, cacheKeys.Count - showCount);
                }
                int last = Math.Min(cacheKeys.Count, IndexOfFirstKlineInCache + showCount);
                for (int i = IndexOfFirstKlineInCache; i < last; i++)
                {
                    var point = ToCandlePoint(cacheKeys[i], candleCache[cacheKeys[i]]);
                    if (point != null)
                    {
                        MainCandleSeriesData.Append(point);
                        dates.Add(point.date_time);
                    }
                }
            }
            if (MainCandleSeriesData.is_empty)
            {
                minPrice = maxPrice = double.NaN;
            }
            else
            {
                minPrice = MainCandleSeriesData.lowest;
                maxPrice = MainCandleSeriesData.highest;
                candleYAxisHandler.SetYSingleRange(minPrice, maxPrice);
                candleYAxisHandler.SetYaSingleRange(minPrice, maxPrice);
            }
            candleXAxisHandler.SetScales(dates);
            if (!oldDates.SequenceEqual(dates))
            {
                OnXAxisSessionDataChanged?.Invoke(EventType.XAxisSessionDataChanged, EventArgs.Empty);
            }
        }

        #endregion

        #region axes

        public DateTimeDiscreteAxis GetXAxis()
        {
            return candleXAxisHandler.GetXAxis();
        }

        public CandleLineDataSet GetCandleSeriesData()
        {
            return MainCandleSeriesData;
        }

        public RightArgs GetRightArgs()
        {
            return RightOpt;
        }

        public DateTime GetDatetimeByMouseX(double mouseX)
        {
            return candleXAxisHandler.GetDatetimeByMouseX(mouseX);
        }

        /// <summary>
        /// The x of a date's candle; with drawUnvisble a cached candle outside the window gets
        /// the x it would stand at.
        /// </summary>
        public double GetMouseXByDatetime(DateTime dateTime, bool drawUnvisble = false)
        {
            if (drawUnvisble)
            {
                int index = GetIndexByDatetimeInCache(dateTime);
                if (index >= 0)
                {
                    return candleXAxisHandler.GetMouseXByIndex(index - Math.Max(0, IndexOfFirstKlineInCache));
                }
            }
            return candleXAxisHandler.GetMouseXByDatetime(dateTime);
        }

        public DateTime GetDatetimeByIndex(int index)
        {
            return candleXAxisHandler.GetDatetimeByIndex(index);
        }

        public int GetIndexByDatetime(DateTime dateTime)
        {
            return candleXAxisHandler.GetIndexByDatetime(dateTime);
        }

        public double GetMouseXByIndex(int index)
        {
            return candleXAxisHandler.GetMouseXByIndex(index);
        }

        public int GetIndexByMouseX(double mouseX)
        {
            return candleXAxisHandler.GetIndexByMouseX(mouseX);
        }

        public DateTime GetDatetimeByMouseRenteTiaMutilPeriod(double mouseX)
        {
            return candleXAxisHandler.GetDatetimeByMouseRenteTiaMutilPeriod(mouseX);
        }

        public double FixPointToKLineCenter(double mouseX)
        {
            return candleXAxisHandler.GetMouseXByIndex(candleXAxisHandler.GetIndexByMouseX(mouseX));
        }

        public double AddCrossLineToCenter(double MouseX)
        {
            return FixPointToKLineCenter(MouseX);
        }

        /// <summary>
        /// Day and longer candles show their date, shorter ones the date and time.
        /// </summary>
        public string ConvertXSliderFormmat(DateTime date)
        {
            return KlinePeriod.IsOverDay ? date.ToString("yyyy/MM/dd") : date.ToString("MM/dd HH:mm");
        }

        public Tuple<string, string> ConvertYSliderFormmat(Point point)
        {
            var slider = GetYSliderValue(point);
            return Tuple.Create(slider[0], slider[1]);
        }

        /// <summary>
        /// The visuals are cached when the sticks are a pixel wide or less, the widest zoom.
        /// </summary>
        public bool IsUseCacheMode => stickWidth <= 1;

        /// <summary>
        /// The newest candle's values.
        /// </summary>
        public Dictionary<QuoteField, object> GetComponentExtFieldData()
        {
            if (cacheKeys.Count == 0)
            {
                return null;
            }
            return candleCache[cacheKeys[cacheKeys.Count - 1]]
                .Where(p => p.Key is QuoteField)
                .ToDictionary(p => (QuoteField)p.Key, p => (object)p.Value);
        }

        #endregion

        /// <summary>
        /// The title for the candle at date (the newest shown one when the date has none): the
        /// name, then open, high, low and close, each in the colour of its move from the previous
        /// close.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            titleArgsList.Clear();
            if (!candleCache.TryGetValue(date, out var row))
            {
                if (MainCandleSeriesData.is_empty)
                {
                    return titleArgsList;
                }
                date = MainCandleSeriesData.points.Last().date_time;
                row = candleCache[date];
            }
            string name = realtimeCache.TryGetValue(curSecurity, out var realtime) && realtime.TryGetValue(QuoteFields.security_name, out var n) && !n.IsBad
                ? n.ToString() : curSecurity.Code.ToString();
            titleArgsList.Add(new MainTitleArgs(name, Helpers.GetSelfStockBrushColorKey(curSecurity)));
            DateTime pre = GetPreDatetimeInCache(date);
            double preClose = pre != date ? GetValue(candleCache[pre], QuoteFields.close) : double.NaN;
            string digit = BaseYAxisHandler.GetDigit();
            foreach (var item in new[] { ("开", QuoteFields.open), ("高", QuoteFields.high), ("低", QuoteFields.low), ("收", QuoteFields.close) })
            {
                double value = GetValue(row, item.Item2);
                string text = double.IsNaN(value) ? "--" : value.ToString(digit);
                titleArgsList.Add(new MainTitleArgs(item.Item1 + text, BrushKeys.DataUnchanged, IsRise(value, preClose)));
            }
            return titleArgsList;
        }

        /// <summary>
        /// The candle offest steps from date (the end keys: the first or last shown) at its close.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            var points = MainCandleSeriesData.points;
            DateTime next = GetXAxis().GetPerNextDate(date, offest);
            var candle = points.Find(p => p.date_time == next);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                candle = offest == CandleConfig.KeyRightEnd ? points.LastOrDefault() : points.FirstOrDefault();
            }
            candle ??= offest > 0 ? points.LastOrDefault() : points.FirstOrDefault();
            if (candle == null || plotAreaData == null)
            {
                return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }
            double x = candleXAxisHandler.GetMouseXByIndex(GetXAxis().value_to_index(candle.date_time));
            GetMouseYbyYValue(candle.close, out double y);
            return new Tuple<Point, DateTime>(new Point(x, y), candle.date_time);
        }
    }
}
