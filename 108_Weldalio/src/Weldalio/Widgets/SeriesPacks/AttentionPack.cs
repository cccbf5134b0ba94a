using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Newtonsoft.Json.Linq;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// Daily attention (关注度, the number of watch lists holding a block's stocks, in 万) of one
    /// block or of the whole A-share market, from the attention service that 108's
    /// AttentionChartContainer reads: one JSON object whose properties are yyyyMMdd dates, each
    /// holding values by "market" or by block id.
    /// </summary>
    public class AttentionPack : SeriesPackBase, ISeriesRequestable
    {
        const string ZXBaseUrl = "http://zx.attention-data.example";

        /// <summary>The market's average is asked for under the Shanghai composite's block id.</summary>
        const string MarketBlockId = "000001";

        public AttentionPack(params SeriesVisual[] series) : base(series)
        {
        }

        /// <summary>The block whose attention is shown.</summary>
        public string BlockId { get; set; }

        /// <summary>True: the pack shows the market's average attention, not the block's.</summary>
        public bool IsMarket { get; set; }

        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<SingleReplyData<DateTime>>();

        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            var reply = BadReplyData as SingleReplyData<DateTime>;
            bool isMarket = IsMarket;
            string blockId = isMarket ? MarketBlockId : BlockId;
            if (string.IsNullOrEmpty(blockId) || token.IsCancellationRequested)
                return reply;
            string text = await Weldalio.Core.Globals.HttpGetStringAsync($"{ZXBaseUrl}/hotevent/api/getselfstocknum?blockid={blockId}");
            if (token.IsCancellationRequested || string.IsNullOrEmpty(text))
                return reply;
            try
            {
                reply.Data = Parse(text, isMarket ? "market" : blockId);
            }
            catch (Exception)
            {
                return reply;
            }
            reply.Success = true;
            return reply;
        }

        /// <summary>
        /// The values under the key, by date, in 万 (divided by 10000); a day whose value is
        /// missing or empty counts as 0.
        /// </summary>
        public static Dictionary<DateTime, double> Parse(string json, string key)
        {
            var result = new Dictionary<DateTime, double>();
            foreach (var day in JObject.Parse(json).Properties())
            {
                var date = DateTime.ParseExact(day.Name, "yyyyMMdd", CultureInfo.InvariantCulture);
                double value = 0;
                if (day.Value is JObject values && values[key] is JValue v && !string.IsNullOrEmpty(v.Value?.ToString()))
                    value = v.Value<double>();
                result[date] = value / 10000.0;
            }
            return result.OrderBy(it => it.Key).ToDictionary(it => it.Key, it => it.Value);
        }

        public override async Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            if (result.IsBad())
                return;
            if (result is SingleReplyData<DateTime> dict)
            {
                ContextData data;
                dict.SyncRoot.EnterReadLock();
                try
                {
                    data = dict.Data.ToFormatVisualData();
                }
                finally
                {
                    dict.SyncRoot.ExitReadLock();
                }
                foreach (var series in SeriesVisuals)
                    series.VisualData = data;
            }
            await Task.FromResult(0);
        }
    }
}
