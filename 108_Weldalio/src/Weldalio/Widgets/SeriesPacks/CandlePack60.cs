/*
 * Fetches the last 60 daily candles for the configured security and turns them into a
 * date-to-close map for the chart. DoRequest asks the data center for the close and date_time
 * fields. It discards the result if the security property changed during the await or the token
 * was cancelled, and it drops bad rows and the current server day. OnDataGot converts that map
 * under its read lock and gives the same visual data to every series visual in the pack.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using static Weldalio.Core.QuoteFields;
namespace Weldalio.Widgets.SeriesPacks
{
    public class CandlePack60 : SeriesPackBase, ISeriesRequestable
    {
        /// <summary>
        /// Compares the security captured before the request with the current property using ==. A
        /// true result means the reply belongs to an outdated selection.
        /// </summary>
        bool IsParamsChanged(Security oldSecurity)
        {
            return !(oldSecurity == security);
        }
        System.Collections.Generic.List<Weldalio.Core.QuoteField> fields = new System.Collections.Generic.List<Weldalio.Core.QuoteField> { Weldalio.Core.QuoteFields.close, Weldalio.Core.QuoteFields.date_time };
        public CandlePack60(params SeriesVisual[] packs) : base(packs)
        {
        }

        public Security security
        {
            get;
            set;
        }

        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<SingleReplyData<DateTime>>();

        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            var items = new System.Collections.Generic.Dictionary<DateTime, double>();
            // Captured locally so the request and the later staleness check use the same security
            // even if the property is reassigned during the await.
            var security = this.security;
            var reply = BadReplyData as SingleReplyData<DateTime>;
            if (Security.IsNullOrBad(this.security))
                return reply;
            if (token.IsCancellationRequested)
                return reply;
            var task =
                    await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, 60, "0", fields, new RightArgs
                    {
                        Status = RightStatus.IncrRight,
                        IsVolumeExclude = false,
                    });
            if (IsParamsChanged(security))
                return reply;
            if (token.IsCancellationRequested)
                return reply;
            var data = new CandleReplyDataV2(task, Periods.day);
            if (data.data.Count == 0)
                return reply;
            foreach (var item in data.data)
            {
                item.TryGetValue(date_time, out var datetime);
                item.TryGetValue(close, out var closeValue);
                if (datetime.Equals(Core.FieldValue.bad_value))
                    continue;
                // A string date that converts to zero or less is skipped; a non-numeric string
                // would make Convert.ToInt32 throw instead.
                if (datetime.value is System.String && System.Convert.ToInt32(datetime.value) <= 0)
                    continue;
                if (closeValue.Equals(Core.FieldValue.bad_value))
                    continue;
                // Dates must be exactly eight digits in yyyyMMdd form, or ParseExact throws.
                var time = DateTime.ParseExact(datetime.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                // Today's candle, judged by the server clock, is left out of the series.
                if (time == Weldalio.Core.DataCenter.Current.ServerTimeV2.Date)
                    continue;
                // Dictionary.Add throws if two rows parse to the same day.
                items.Add(time, closeValue.ValueAsDouble());
            }

            reply.Data = items;
            reply.Success = true;
            return reply;
        }

        public override async Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            if (result.IsBad())
                return;
            if (result is SingleReplyData<DateTime> date)
            {
                ContextData data;
                date.SyncRoot.EnterReadLock();
                try
                {
                    // The conversion runs while the read lock is held, and only its result is used
                    // after the lock is released.
                    data = date.Data.ToFormatVisualData();
                }
                finally
                {
                    date.SyncRoot.ExitReadLock();
                }
                foreach (var pack in SeriesVisuals)
                {
                    pack.VisualData = data;
                }
            }
            else return;

        }
    }
}
