using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using ContextLimitState = Weldalio.Context.LimitState;
namespace Weldalio.Sdk
{
    /// <summary>
    /// The days on which a security's day candles met its price limits, as the candle chart's limit
    /// marks (063 CandlePriceLimits) and the context's ILimitStateManager read them. A day's state is
    /// its close, high and low against that day's limit prices (upperlim, lowerlim), by the rule of
    /// Helpers.LimitStateOf: closed at the upper limit UpLimit, at the lower limit DownLimit, the
    /// upper limit touched and left OpenUpLimit (a broken board), the lower limit touched and left
    /// UpWarpLimit (a board lifted). The dates are kept per security until the next computation.
    /// </summary>
    public class CandlePriceLimitsManager
    {
        /// <summary>A security's kept limit days and its latest realtime limit state.</summary>
        public class LimitCacheValue
        {
            /// <summary>The limit days were computed once for the security.</summary>
            public bool Resquested { get; internal set; }

            public ContextLimitState RealtimeState { get; internal set; }

            internal Dictionary<ContextLimitState, List<DateTime>> Dates { get; set; } = new Dictionary<ContextLimitState, List<DateTime>>();
        }

        static readonly ConcurrentDictionary<Security, LimitCacheValue> Cache = new ConcurrentDictionary<Security, LimitCacheValue>();

        static readonly List<QuoteField> CandleFields = new List<QuoteField>
        {
            QuoteFields.close, QuoteFields.high, QuoteFields.low, QuoteFields.upperlim, QuoteFields.lowerlim,
        };

        public Security CurSecurity { get; set; }

        public static LimitCacheValue GetCacheValue(Security security)
        {
            return Cache.GetOrAdd(security, _ => new LimitCacheValue());
        }

        /// <summary>The kept days of the state, earliest first; empty when none are kept.</summary>
        public static IReadOnlyList<DateTime> GetLimitDates(Security security, ContextLimitState state)
        {
            var dates = GetCacheValue(security).Dates;
            return dates.TryGetValue(state, out var list) ? list : new List<DateTime>();
        }

        /// <summary>Whether a day candle's values show the limit state.</summary>
        public static bool CheckUpDown(ContextLimitState state, Dictionary<Field, FieldValue> values)
        {
            return values != null && StateOfDay(field => values.TryGetValue(field, out var value) ? value.ValueAsDouble() : double.NaN) == state;
        }

        /// <summary>The limit days of the chart's day candles (other periods give none).</summary>
        public Task GetStockLimitUpDownData(Period period, Security security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candles)
        {
            if (candles != null && period == Periods.day)
            {
                Keep(security, candles.Select(row => (row.Key, (Func<QuoteField, double>)(field => row.Value.TryGetValue(field, out var value) ? value.ValueAsDouble() : double.NaN))));
            }
            return Task.CompletedTask;
        }

        /// <summary>The limit days of the day candles from the first day of startYear to the last of endYear.</summary>
        public async Task GetStockLimitUpDownData(Security security, int startYear, int endYear)
        {
            var accessor = DataCenter.DataAccessor;
            var range = accessor.ParameterFactory.Builders.CreateTimeRange()
                .From(new DateTime(startYear, 1, 1)).To(new DateTime(endYear, 12, 31, 23, 59, 59)).Build();
            var param = accessor.ParameterFactory.Candle.Create(security, CandleFields, RightStatus.SrcData, Periods.day, range);
            var reply = await accessor.RequestCandleDataAsync(param);
            if (reply?.TimeToDictionary == null)
            {
                return;
            }
            Keep(security, reply.TimeToDictionary.OrderBy(row => row.Key)
                .Select(row => (row.Key, (Func<QuoteField, double>)(field => row.Value.TryGetValue(field, out var value) && value != null ? value.ValueAsDouble() : double.NaN))));
        }

        /// <summary>Keeps the security's realtime limit state (Helpers.GetRealtimeLimitState) in its cache entry.</summary>
        public async Task GetRealtimeLimitState(Security security)
        {
            var state = await Helpers.GetRealtimeLimitState(security);
            GetCacheValue(security).RealtimeState = state;
        }

        static void Keep(Security security, IEnumerable<(DateTime day, Func<QuoteField, double> price)> days)
        {
            var dates = new Dictionary<ContextLimitState, List<DateTime>>();
            foreach (var (day, price) in days)
            {
                var state = StateOfDay(price);
                if (state == ContextLimitState.None)
                {
                    continue;
                }
                if (!dates.TryGetValue(state, out var list))
                {
                    dates[state] = list = new List<DateTime>();
                }
                list.Add(day);
            }
            var cache = GetCacheValue(security);
            cache.Dates = dates;
            cache.Resquested = true;
        }

        static ContextLimitState StateOfDay(Func<QuoteField, double> price)
        {
            switch (Helpers.LimitStateOf(price(QuoteFields.close), price(QuoteFields.high), price(QuoteFields.low),
                price(QuoteFields.upperlim), price(QuoteFields.lowerlim)))
            {
                case ContextLimitState.Up: return ContextLimitState.UpLimit;
                case ContextLimitState.Down: return ContextLimitState.DownLimit;
                case ContextLimitState.Bomb: return ContextLimitState.OpenUpLimit;
                case ContextLimitState.Upwarp: return ContextLimitState.UpWarpLimit;
                default: return ContextLimitState.None;
            }
        }
    }
}
