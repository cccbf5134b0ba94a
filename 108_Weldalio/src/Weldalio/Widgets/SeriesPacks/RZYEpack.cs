/*
 * Builds a daily series of the rz_money balance so a chart can draw it. DoRequest snapshots the
 * security, fetches daily candles with that balance and the trade date, and keys each valid
 * balance by its parsed date. For sh_index it fetches sz_index too and adds matching-date balances
 * into the totals. Between steps it checks for a swapped security or a cancelled token and returns
 * the unsuccessful reply if either occurred. OnDataGot converts the dictionary under its read lock
 * and assigns the result to all attached visuals.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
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
    /// 融资余额 以日为单位
    /// </summary>
    public class RZYEpack : SeriesPackBase, ISeriesRequestable
    {
        public RZYEpack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {

        }

        public Security security { get; set; }
        public DateTime Datetime { get; set; }
        /// <summary>
        /// The balance to plot plus the trade date that becomes each dictionary key.
        /// </summary>
        List<Weldalio.Core.QuoteField> fields = new List<Weldalio.Core.QuoteField>() { QuoteFields.rz_money, QuoteFields.date_time };

        /// <summary>
        /// Compares the snapshot with the current property so results fetched for a replaced
        /// security are dropped.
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
            // One snapshot drives both fetches and every staleness check in this call.
            var _security = security;
            // Success is set only at the end, so early returns give back the bad reply.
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
            // No empty check precedes this loop. An empty reply leaves items empty and the call
            // still ends successfully with no points.
            foreach (var m in new Weldalio.Core.CandleReplyDataV2(re, Weldalio.Core.Periods.day).data)
            {
                FieldValue date_time = FieldValue.bad_value;
                FieldValue rz_money = FieldValue.bad_value;
                m.TryGetValue(QuoteFields.date_time, out date_time);
                m.TryGetValue(QuoteFields.rz_money, out rz_money);

                if (date_time.Equals(FieldValue.bad_value)) { continue; }
                // String dates converting to zero or less are skipped; a non-numeric string throws
                // from Convert.ToInt32.
                if (date_time.value is string && System.Convert.ToInt32(date_time.value) <= 0) { continue; }
                if (rz_money.Equals(FieldValue.bad_value)) { continue; }

                // Expects eight-digit yyyyMMdd text, otherwise FormatException.
                DateTime datatime = DateTime.ParseExact(date_time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                // Add throws ArgumentException if a date repeats within the reply.
                items.Add(datatime, rz_money.ValueAsDouble());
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
                // Latest parsed date; DateTime.MinValue when items is empty, which mylist never
                // contains, so the later Remove does nothing.
                var time_list = items.Keys.ToList().DefaultIfEmpty().Max();
                var mylist = new List<DateTime>();
                foreach (var m in new Weldalio.Core.CandleReplyDataV2(re, Weldalio.Core.Periods.day).data)
                {
                    FieldValue date_time = FieldValue.bad_value;
                    FieldValue rz_money = FieldValue.bad_value;
                    m.TryGetValue(QuoteFields.date_time, out date_time);
                    m.TryGetValue(QuoteFields.rz_money, out rz_money);

                    if (date_time.Equals(FieldValue.bad_value)) { continue; }
                    if (date_time.value is string && System.Convert.ToInt32(date_time.value) <= 0) { continue; }
                    if (rz_money.Equals(FieldValue.bad_value)) { continue; }

                    DateTime datatime = DateTime.ParseExact(date_time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                    // Dates missing from the first series are ignored; for example 900 plus 400 on
                    // a shared date becomes 1300, and that date is recorded in mylist.
                    if (items.ContainsKey(datatime))
                    {
                        items[datatime] += rz_money.ValueAsDouble();
                        mylist.Add(datatime);
                    }
                }
                // The final date survives only if sz_index also supplied it; otherwise it is
                // removed so the series ends on a combined value.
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
                // The read lock protects only the conversion; the same ContextData object is then
                // assigned to each visual.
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
