using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalvoLin.Abstractions;
using GalvoLin.Charting;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// The security's historical peak by day: the highest daily close up to and including each day,
    /// over the closes that CandlePack60 reads (its last 60 days). HistoricalPeak draws it over the
    /// closes.
    /// </summary>
    public class HistoricalPeakPack : CandlePack60, ISeriesRequestable
    {
        public HistoricalPeakPack(params SeriesVisual[] packs) : base(packs)
        {
        }

        public new async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            var reply = await base.DoRequest(token);
            if (reply is SingleReplyData<DateTime> single && !single.IsBad)
            {
                single.Data = RunningPeak(single.Data);
            }
            return reply;
        }

        /// <summary>
        /// Each day's value is the highest close from the first day up to that day.
        /// </summary>
        public static Dictionary<DateTime, double> RunningPeak(IDictionary<DateTime, double> closes)
        {
            var peaks = new Dictionary<DateTime, double>();
            var peak = double.MinValue;
            foreach (var day in closes.OrderBy(p => p.Key))
            {
                peak = Math.Max(peak, day.Value);
                peaks.Add(day.Key, peak);
            }
            return peaks;
        }
    }
}
