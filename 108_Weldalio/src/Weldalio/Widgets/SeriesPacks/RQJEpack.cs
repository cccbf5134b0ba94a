/*
 * Builds a daily series of day-on-day changes in the balance named by money_field, so a chart can
 * draw it. DoRequest snapshots the security and fetches daily candles carrying that balance and
 * the trade date. It turns each pair of consecutive valid balances into a delta keyed by date. For
 * sh_index it also fetches sz_index and adds those deltas onto dates already present. After each
 * await it checks whether the security was swapped or the token cancelled, and if so returns the
 * unsuccessful reply; OnDataGot then converts the date-keyed result under its read lock and gives
 * it to every attached visual.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Util;
using GalvoLin;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// 融券净额
    /// </summary>
    public class RQJEpack : SeriesPackBase, ISeriesRequestable
    {
        public RQJEpack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {

        }

        public DateTime Datetime { get; set; }
        public Security security { get; set; }
        /// <summary>
        /// Only the short-selling balance and the trade date are requested. The change is computed
        /// here from consecutive balances.
        /// </summary>
        /// <summary>The balance whose day-on-day change the pack draws: the securities-lending balance here.</summary>
        protected virtual Weldalio.Core.QuoteField money_field => QuoteFields.rq_money;
        /// <summary>
        /// Expression-bodied, so the list is rebuilt on every access and always reflects an
        /// overridden money_field.
        /// </summary>
        List<Weldalio.Core.QuoteField> fields => new List<Weldalio.Core.QuoteField>() { money_field, QuoteFields.date_time };

        /// <summary>
        /// True when the security property was reassigned while a request awaited, so a reply
        /// computed for the old security is thrown away.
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
            // The security is snapshotted so every request and comparison in this call uses one
            // value even if the property changes during an await.
            var _security = security;
            // Starts as the unsuccessful reply, and Success is only set at the very end, so every
            // early return hands back a bad result.
            var reply = this.BadReplyData as SingleReplyData<DateTime>;
            if (Security.IsNullOrBad(security))
            {
                return reply;
            }
            if (token.IsCancellationRequested)
            {
                return reply;
            }
            var re = await Weldalio.Sdk.NewProtocol.DataCenter.RequestCandleV2(_security, Periods.day, 61, "0", fields: fields, new Weldalio.Core.RightArgs { Status = Weldalio.Core.RightStatus.backward, IsVolumeExclude = false });
            if (IsParamsChanged(_security))
            {
                return reply;
            }
            if (token.IsCancellationRequested)
            {
                return reply;
            }
            var candles = new Weldalio.Core.CandleReplyDataV2(re, Weldalio.Core.Periods.day);
            // These carry the previous and current balance across loop iterations; a bad value in
            // either suppresses that date's delta.
            FieldValue last_money = FieldValue.bad_value;
            FieldValue current_money = FieldValue.bad_value;
            if (candles.data.Count == 0) { return reply; }
            foreach (var m in candles.data)
            {
                FieldValue date_time = FieldValue.bad_value;
                FieldValue rq_money = FieldValue.bad_value;
                m.TryGetValue(QuoteFields.date_time, out date_time);
                m.TryGetValue(money_field, out rq_money);
                // The shift happens before the validity checks. A candle with a bad date still
                // becomes the previous balance, and a bad balance blocks the next candle's delta.
                last_money = current_money;
                current_money = rq_money;

                if (date_time.Equals(FieldValue.bad_value)) { continue; }
                // String dates converting to zero or less are skipped; a non-numeric string makes
                // Convert.ToInt32 throw.
                if (date_time.value is string && System.Convert.ToInt32(date_time.value) <= 0) { continue; }
                if (rq_money.Equals(FieldValue.bad_value)) { continue; }

                // Needs exactly eight-digit yyyyMMdd text, otherwise ParseExact throws
                // FormatException.
                DateTime datatime = DateTime.ParseExact(date_time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                // Balances 100, 130 and 120 give no entry for the first candle, then +30 and -10
                // for the next two dates.
                if (!last_money.IsBad && !current_money.IsBad)
                {
                    double delta = current_money.ValueAsDouble() - last_money.ValueAsDouble();
                    // Add throws ArgumentException if two candles in one reply carry the same
                    // date.
                    items.Add(datatime, delta);
                }
            }

            if (_security == releated_securites.sh_index)
            {
                re = await Weldalio.Sdk.NewProtocol.DataCenter.RequestCandleV2(releated_securites.sz_index, Periods.day, 61, "0", fields: fields, new Weldalio.Core.RightArgs { Status = Weldalio.Core.RightStatus.backward, IsVolumeExclude = false });
                if (IsParamsChanged(_security))
                {
                    return reply;
                }
                if (token.IsCancellationRequested)
                {
                    return reply;
                }
                // The latest date produced by the first security; with no entries DefaultIfEmpty
                // yields DateTime.MinValue, which is never matched, so the later Remove is a
                // no-op.
                var time_list = items.Keys.ToList().DefaultIfEmpty().Max();
                var mylist = new List<DateTime>();
                foreach (var m in new Weldalio.Core.CandleReplyDataV2(re, Weldalio.Core.Periods.day).data)
                {
                    FieldValue date_time = FieldValue.bad_value;
                    FieldValue rq_money = FieldValue.bad_value;
                    m.TryGetValue(QuoteFields.date_time, out date_time);
                    m.TryGetValue(money_field, out rq_money);
                    // last_money continues from the final candle of the first loop. The first
                    // sz_index delta is therefore taken against the last sh_index balance.
                    last_money = current_money;
                    current_money = rq_money;

                    if (date_time.Equals(FieldValue.bad_value)) { continue; }
                    if (date_time.value is string && System.Convert.ToInt32(date_time.value) <= 0) { continue; }
                    if (rq_money.Equals(FieldValue.bad_value)) { continue; }

                    DateTime datatime = DateTime.ParseExact(date_time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                    if (!last_money.IsBad && !current_money.IsBad)
                    {
                        double delta = current_money.ValueAsDouble() - last_money.ValueAsDouble();
                        // Dates that only appear in the sz_index reply are ignored; matched dates
                        // are recorded so the latest one can be checked below.
                        if (items.ContainsKey(datatime))
                        {
                            items[datatime] += delta;
                            mylist.Add(datatime);
                        }
                    }
                }
                // The latest date stays only if sz_index added to it. If sh_index ends on day D
                // and sz_index has no delta for D, D is dropped.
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
                if (dict.IsBad)
                {
                    return;
                }

                ContextData data;
                // The read lock covers only the conversion; the resulting ContextData instance is
                // shared by every visual in the loop.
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
