/*
 * Builds a daily series of the rq_money balance so a chart can draw it. DoRequest snapshots the
 * security, fetches daily candles with that balance and the trade date, and keys each valid
 * balance by its parsed date. For sh_index it also fetches sz_index and adds its balances onto
 * dates already present, giving a combined figure. After each await it checks for a swapped
 * security or a cancelled token and returns the unsuccessful reply if either occurred. OnDataGot
 * converts the result under its read lock and assigns it to every attached visual.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using GalvoLin;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Sdk;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// 融券余额
    /// </summary>
    public class RQYEpack : SeriesPackBase, ISeriesRequestable
    {
        public RQYEpack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {
        }

        public Security security { get; set; }

        /// <summary>
        /// Fixed request fields: the balance and the trade date that keys it.
        /// </summary>
        List<Weldalio.Core.QuoteField> fields = new List<Weldalio.Core.QuoteField>() { QuoteFields.rq_money, QuoteFields.date_time };

        /// <summary>
        /// Detects a reassignment of security during an await so stale results are discarded.
        /// </summary>
        private bool IsParamsChanged(Security oldSecurity)
        {
            return oldSecurity != security;
        }

        public override SeriesReplyData BadReplyData
        {
            get
            {
                return this.MakeBadReplyData<SingleReplyData<DateTime>>();
            }
        }

        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            Dictionary<DateTime, double> items = new Dictionary<DateTime, double>();
            // Snapshot used for both fetches and for the staleness checks.
            var _security = security;
            // Only marked successful at the end, so each early return yields the bad reply.
            var reply = this.BadReplyData as SingleReplyData<DateTime>;

            if (Security.IsNullOrBad(security))
            {
                return reply;
            }
            if (token.IsCancellationRequested)
            {
                return reply;
            }
            var re = await Weldalio.Sdk.NewProtocol.DataCenter.RequestCandleV2(_security, Periods.day, 60, "0", fields: fields, new Weldalio.Core.RightArgs { Status = Weldalio.Core.RightStatus.backward, IsVolumeExclude = false });

            if (IsParamsChanged(_security))
            {
                return reply;
            }
            if (token.IsCancellationRequested)
            {
                return reply;
            }
            // An empty first reply ends the call unsuccessfully, before any sz_index fetch.
            if (new Weldalio.Core.CandleReplyDataV2(re, Weldalio.Core.Periods.day).data.Count == 0) { return reply; }
            foreach (var m in new Weldalio.Core.CandleReplyDataV2(re, Weldalio.Core.Periods.day).data)
            {
                FieldValue date_time = FieldValue.bad_value;
                FieldValue rq_money = FieldValue.bad_value;
                m.TryGetValue(QuoteFields.date_time, out date_time);
                m.TryGetValue(QuoteFields.rq_money, out rq_money);

                if (date_time.Equals(FieldValue.bad_value)) { continue; }
                // String dates converting to zero or less are skipped; non-numeric strings throw
                // in Convert.ToInt32.
                if (date_time.value is string && System.Convert.ToInt32(date_time.value) <= 0) { continue; }
                if (rq_money.Equals(FieldValue.bad_value)) { continue; }

                // Requires eight-digit yyyyMMdd text or ParseExact throws.
                DateTime datatime = DateTime.ParseExact(date_time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                // A repeated date within one reply makes Add throw ArgumentException.
                items.Add(datatime, rq_money.ValueAsDouble());
            }

            if (_security == releated_securites.sh_index)
            {
                re = await Weldalio.Sdk.NewProtocol.DataCenter.RequestCandleV2(releated_securites.sz_index, Periods.day, 60, "0", fields: fields, new Weldalio.Core.RightArgs { Status = Weldalio.Core.RightStatus.backward, IsVolumeExclude = false });
                if (IsParamsChanged(_security))
                {
                    return reply;
                }
                if (token.IsCancellationRequested)
                {
                    return reply;
                }
                // Latest sh_index date, or DateTime.MinValue when nothing was parsed.
                var time_list = items.Keys.ToList().DefaultIfEmpty().Max();
                var mylist = new List<DateTime>();
                foreach (var m in new Weldalio.Core.CandleReplyDataV2(re, Weldalio.Core.Periods.day).data)
                {
                    FieldValue date_time = FieldValue.bad_value;
                    FieldValue rq_money = FieldValue.bad_value;
                    m.TryGetValue(QuoteFields.date_time, out date_time);
                    m.TryGetValue(QuoteFields.rq_money, out rq_money);

                    if (date_time.Equals(FieldValue.bad_value)) { continue; }
                    if (date_time.value is string && System.Convert.ToInt32(date_time.value) <= 0) { continue; }
                    if (rq_money.Equals(FieldValue.bad_value)) { continue; }

                    DateTime datatime = DateTime.ParseExact(date_time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                    // Only dates already present are summed: 500 from sh_index plus 300 from
                    // sz_index gives 800, and sz_index-only dates are ignored.
                    if (items.ContainsKey(datatime))
                    {
                        items[datatime] += rq_money.ValueAsDouble();
                        mylist.Add(datatime);
                    }
                }
                // Keeps the final date only when sz_index contributed to it, so the last point is
                // always a combined total.
                if (mylist.Contains(time_list))
                {

                }
                else
                {
                    items.Remove(time_list);
                }
            }
            reply.Data = items;
            reply.Success = true;
            return reply;
        }

        public override async Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            if (result.IsBad())
            {
                return;
            }
            if (result is SingleReplyData<DateTime> dict)
            {
                ContextData data;
                // The lock is held just while the dictionary is converted; every visual then
                // receives the same ContextData.
                dict.SyncRoot.EnterReadLock();
                try
                {
                    data = dict.Data.ToFormatVisualData();
                }
                finally
                {
                    dict.SyncRoot.ExitReadLock();
                }
                foreach (var pack in this.SeriesVisuals)
                {
                    pack.VisualData = data;
                }
            }
        }
    }
}
