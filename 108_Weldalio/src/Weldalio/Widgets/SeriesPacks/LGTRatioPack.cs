using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Widgets.Charting;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// 陆股通资金占比流通市值 by day: the Stock Connect holdings' share of the free float from the
    /// holdings service that the candle chart's holdings pane reads (WeldalioHttpUrl.ShareinfoUrl2, id 2,
    /// in percent), over the twelve months up to Datetime (the server's day when none is set). The
    /// full-screen chart has no security, so the pack stands for the market through the Stock Connect
    /// index (HSGTindex.IndexSecurity) unless one is set. It draws as LGTPack.
    /// </summary>
    public class LGTRatioPack : LGTPack, ISeriesRequestable
    {
        public LGTRatioPack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {
            security = HSGTindex.IndexSecurity;
        }

        public new async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            var reply = this.BadReplyData as SingleReplyData<DateTime>;
            var _security = security;
            if (Security.IsNullOrBad(_security) || token.IsCancellationRequested)
            {
                return reply;
            }
            var day = Datetime == default(DateTime) ? DataCenter.Current.ServerTimeV2 : Datetime;
            var text = await Globals.HttpGetStringAsync(string.Format(WeldalioHttpUrl.ShareinfoUrl2,
                _security.Code, day.AddMonths(-12).ToString("yyyyMMdd"), day.ToString("yyyyMMdd")), false);
            if (_security != security || token.IsCancellationRequested || string.IsNullOrEmpty(text))
            {
                return reply;
            }
            reply.Data = ToRatios(CandleLgtBaseHandler.ParseLgtReply(text));
            reply.Success = true;
            return reply;
        }

        /// <summary>
        /// The days that hold a share of the float (id 2, in percent), as fractions.
        /// </summary>
        public static Dictionary<DateTime, double> ToRatios(SortedDictionary<DateTime, Dictionary<string, double>> days)
        {
            return days.Where(it => it.Value.ContainsKey("2")).ToDictionary(it => it.Key, it => it.Value["2"] / 100);
        }
    }
}
