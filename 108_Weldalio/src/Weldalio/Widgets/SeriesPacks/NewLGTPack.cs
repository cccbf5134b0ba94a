using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.Sdk.DataApi;
using Weldalio.Sdk.MCP.ToosEngine.Tools;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// What a Stock Connect money chart asks of the data service.
    /// </summary>
    public enum ReplyParseType
    {
        /// <summary>The daily main-money net buying of the Stock Connect index's stocks.</summary>
        HistoryNetBuy,
        /// <summary>The day's net buying by minute: it asks nothing.</summary>
        NetBuy,
        /// <summary>The day's net inflow by minute: OffShoreFundPack's file (each link) and their sum under lgt_money.</summary>
        NetInflow,
        /// <summary>The day's main-money net inflow by minute: it asks nothing.</summary>
        MainNetInflow,
    }

    /// <summary>
    /// The Stock Connect money of one side (Direction) by field: the northbound history chart's daily
    /// net buying, which the data service gives as the main-money net buying (lgt_main_money) of the
    /// Stock Connect index (the request and reply of the northbound capital-flow tool), the 60 days
    /// up to Datetime under lgt_money. South asks
    /// nothing. It draws each series by its field as OffShoreFundPack does, so it takes its date and
    /// drawing.
    /// </summary>
    public class NewLGTPack : OffShoreFundPack, ISeriesRequestable
    {
        public NewLGTPack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {
        }

        public DataMode Direction { get; set; }

        public ReplyParseType ReplyParse { get; set; }

        public new async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            if (ReplyParse != ReplyParseType.HistoryNetBuy)
            {
                // The today charts show the trade day's minutes and read the day back from Datetime.
                Datetime = await BusinessDataExtension.RequestTradeTime();
            }
            if (ReplyParse == ReplyParseType.NetInflow)
            {
                var inflow = await base.DoRequest(token);
                if (inflow is MultiReplyData<DateTime> minutes && !minutes.IsBad)
                {
                    AddTotal(minutes.Data);
                }
                return inflow;
            }
            var reply = this.BadReplyData as MultiReplyData<DateTime>;
            if (ReplyParse == ReplyParseType.NetBuy || ReplyParse == ReplyParseType.MainNetInflow)
            {
                return reply;
            }
            var end = Datetime.Date;
            if (Direction != DataMode.North || token.IsCancellationRequested)
            {
                return reply;
            }
            var text = await DataApiHelper.RequestTelsatixIntervalDataStringAsync(
                QueryNorthboundCapitalFlowTool.BuildRequest(end.AddMonths(-6), end), "b2cweb-hsgtconnect");
            if (token.IsCancellationRequested)
            {
                return reply;
            }
            try
            {
                reply.Data = ToPoints(text);
            }
            catch (Exception)
            {
                return reply;
            }
            reply.Success = true;
            return reply;
        }

        /// <summary>
        /// The reply's last 60 days as the tool reads them (date, mainNetBuy), each day's under lgt_money.
        /// </summary>
        public static Dictionary<DateTime, Dictionary<QuoteField, double>> ToPoints(string reply)
        {
            var points = new Dictionary<DateTime, Dictionary<QuoteField, double>>();
            foreach (var item in QueryNorthboundCapitalFlowTool.ParseResponse(reply, 60, nameof(NewLGTPack)))
            {
                var date = DateTime.ParseExact(item.Value<string>("date"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                points[date] = new Dictionary<QuoteField, double> { [QuoteFields.lgt_money] = item.Value<double>("mainNetBuy") };
            }
            return points;
        }

        /// <summary>
        /// Each minute's northbound total under lgt_money: the sum of the links (hgt_money, sgt_money) it holds.
        /// </summary>
        public static void AddTotal(Dictionary<DateTime, Dictionary<QuoteField, double>> minutes)
        {
            foreach (var minute in minutes.Values)
            {
                double total = 0;
                foreach (var link in new[] { QuoteFields.hgt_money, QuoteFields.sgt_money })
                {
                    if (minute.TryGetValue(link, out var value))
                    {
                        total += value;
                    }
                }
                minute[QuoteFields.lgt_money] = total;
            }
        }
    }
}
