using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.Sdk;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// What an LGT chart shows of the Stock Connect service: each day's net buying (资金流向) or its
    /// running total (资金累计).
    /// </summary>
    public enum LGTType
    {
        ZJLX,
        ZJLJ,
    }

    /// <summary>
    /// The side an LGT chart stands for: one security's own chart, the northbound or the southbound side.
    /// </summary>
    public enum DataMode
    {
        Part,
        North,
        South,
    }

    /// <summary>
    /// The Stock Connect money of one security by day, from the holdings service that the candle
    /// chart's LGT panes read (WeldalioHttpUrl.ZJLJUrl with ShareinfoUrl's query: id 3, the day's net
    /// buying), over the twelve months up to Datetime. It draws dated values as RZYEpack does, so it
    /// takes its security, date and drawing.
    /// </summary>
    public class LGTPack : RZYEpack, ISeriesRequestable
    {
        public LGTPack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {
        }

        public LGTType type { get; set; }

        public DataMode mode { get; set; }

        public new async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            var reply = this.BadReplyData as SingleReplyData<DateTime>;
            var _security = security;
            var _type = type;
            if (Security.IsNullOrBad(_security) || token.IsCancellationRequested)
            {
                return reply;
            }
            var text = await Globals.HttpGetStringAsync(WeldalioHttpUrl.ZJLJUrl + string.Format("stockcode={0}&id=3&startdate={1}&enddate={2}",
                _security.Code, Datetime.AddMonths(-12).ToString("yyyyMMdd"), Datetime.ToString("yyyyMMdd")), false);
            if (_security != security || token.IsCancellationRequested || string.IsNullOrEmpty(text))
            {
                return reply;
            }
            reply.Data = ToPoints(CandleLgtBaseHandler.ParseLgtReply(text), _type);
            reply.Success = true;
            return reply;
        }

        /// <summary>
        /// The days that hold a net buying value (id 3), in date order: the value itself (ZJLX) or
        /// the sum of it over the days up to that one (ZJLJ).
        /// </summary>
        public static Dictionary<DateTime, double> ToPoints(SortedDictionary<DateTime, Dictionary<string, double>> days, LGTType type)
        {
            var points = new Dictionary<DateTime, double>();
            double total = 0;
            foreach (var day in days.Where(it => it.Value.ContainsKey("3")))
            {
                total = type == LGTType.ZJLJ ? total + day.Value["3"] : day.Value["3"];
                points[day.Key] = total;
            }
            return points;
        }
    }
}
