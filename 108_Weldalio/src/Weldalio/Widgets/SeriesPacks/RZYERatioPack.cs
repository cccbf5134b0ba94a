using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// 融资余额占流通市值 以日为单位: the full-screen financing-ratio chart's series. The chart has no
    /// security, so the pack covers the Shanghai and Shenzhen markets together (their indexes' day
    /// rows, as RZYEpack merges them): on each day that both report, the two financing balances
    /// over the two circulating market values. It draws as RZYEpack does, so it takes its drawing.
    /// </summary>
    public class RZYERatioPack : RZYEpack, GalvoLin.Charting.ISeriesRequestable
    {
        private static readonly List<QuoteField> ratioFields = new List<QuoteField>() { QuoteFields.rz_money, QuoteFields.LTSZ, QuoteFields.date_time };

        public RZYERatioPack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {
        }

        public new async Task<GalvoLin.Charting.SeriesReplyData> DoRequest(CancellationToken token)
        {
            var reply = this.BadReplyData as GalvoLin.Charting.SingleReplyData<DateTime>;
            var shanghai = await RequestDays(releated_securites.sh_index);
            if (token.IsCancellationRequested)
            {
                return reply;
            }
            var shenzhen = await RequestDays(releated_securites.sz_index);
            if (token.IsCancellationRequested)
            {
                return reply;
            }
            var items = new Dictionary<DateTime, double>();
            foreach (var day in shanghai)
            {
                if (!shenzhen.TryGetValue(day.Key, out var other))
                {
                    continue;
                }
                var marketValue = day.Value.Item2 + other.Item2;
                if (marketValue > 0)
                {
                    items[day.Key] = (day.Value.Item1 + other.Item1) / marketValue;
                }
            }
            reply.Data = items;
            reply.Success = true;
            return reply;
        }

        /// <summary>
        /// An index's last 60 day rows: financing balance and circulating market value by trade
        /// date; rows missing either value are left out.
        /// </summary>
        private static async Task<Dictionary<DateTime, Tuple<double, double>>> RequestDays(Security security)
        {
            var days = new Dictionary<DateTime, Tuple<double, double>>();
            var re = await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, 60, "0", fields: ratioFields, new RightArgs { Status = RightStatus.backward, IsVolumeExclude = false });
            foreach (var m in new CandleReplyDataV2(re, Periods.day).data)
            {
                if (!m.TryGetValue(QuoteFields.date_time, out var date_time) || date_time.Equals(FieldValue.bad_value)
                    || !m.TryGetValue(QuoteFields.rz_money, out var rz_money) || rz_money.Equals(FieldValue.bad_value)
                    || !m.TryGetValue(QuoteFields.LTSZ, out var ltsz) || ltsz.Equals(FieldValue.bad_value))
                {
                    continue;
                }
                if (!DateTime.TryParseExact(date_time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var date))
                {
                    continue;
                }
                days[date] = Tuple.Create(rz_money.ValueAsDouble(), ltsz.ValueAsDouble());
            }
            return days;
        }
    }
}
