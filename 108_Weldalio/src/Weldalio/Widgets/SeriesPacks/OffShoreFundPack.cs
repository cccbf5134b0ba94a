/*
 * Fetches one day's intraday fund-flow file from an info server, parses two time series out of its
 * JSON, and hands them to the chart visuals. DoRequest snapshots Datetime, builds the file path
 * from its date, and awaits the download. It gives up with the unsuccessful reply if the date
 * changed, the request failed or the token was cancelled, and checks again after decoding. Points
 * are keyed by the requested date plus each entry's HH:mm time. OnDataGot then fills each visual
 * whose series type is a QuoteField with the points carrying that field.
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
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Widgets.SeriesPacks
{
    public class LGgtTrendMarketStatus
    {
        public int MarketStatus;
        public string CloseMarketReason;
        public DateTime ClosedMarketDateTime;
    }

    public class OffShoreFundPack : SeriesPackBase, ISeriesRequestable, IDatetimeSettable
    {
        /// <summary>
        /// Only the date parts are compared, so a change of time within the same day does not count
        /// as a change.
        /// </summary>
        private bool IsParamsChanged(DateTime oldSecurity)
        {
            return !(oldSecurity.Date == Datetime.Date);
        }

        public OffShoreFundPack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {
        }

        public DateTime Datetime { get; set; }
        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<MultiReplyData<DateTime>>();

        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            // Snapshot taken so later checks can detect that the property moved to another day
            // while awaiting.
            var _datetime = this.Datetime;
            var format = _datetime.ToString("yyyyMMdd", null);
            // Starts as the unsuccessful reply; Success is set only after both arrays parse.
            var reply = this.BadReplyData as MultiReplyData<DateTime>;


            // The file name is the eight-digit year, month and day of the snapshot.
            var task = await NewProtocol.DataCenter.RequestInfoServerFileV2("/zx/freeclient/homepage/hsgtdata/" + format + ".json");

            if(IsParamsChanged(_datetime))
            {
                return reply;
            }

            if (task.IsBad)
            {
                return reply;
            }

            if (token.IsCancellationRequested)
            {
                return reply;
            }

            // Decoding runs on the thread pool, and the checks repeat because the wait opens
            // another window for a date change or cancellation.
            var fileContent = await Task.Run(
                () => new InfoServerFileReplyData(task)
                );

            
            if (IsParamsChanged(_datetime))
            {
                return reply;
            }

            if (token.IsCancellationRequested)
            {
                return reply;
            }

            var json = fileContent.data;

            // The substring test is a cheap guard before parsing. A missing property or bad number
            // throws and is caught, so Success stays false, though points added before the throw
            // remain in Data.
            if (!string.IsNullOrEmpty(json) && json.IndexOf("sgt") >= 0)
            {
                try
                {
                    using var jdoc = JsonDocument.Parse(json);

                    var root = jdoc.RootElement;
                    JsonElement data;
                    var hgt = root.GetProperty("hgt");
                    data = hgt.GetProperty("data");

                    foreach (var kv in data.EnumerateArray())
                    {
                        var time = kv.GetProperty("time");
                        var value = kv.GetProperty("value");

                        // Only hour and minute are kept and reattached to the requested date, so
                        // "09:31" becomes that day at 09:31:00.
                        var dt = DateTime.ParseExact(time.ToString(), "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                        dt = new DateTime(_datetime.Year, _datetime.Month, _datetime.Day, dt.Hour, dt.Minute, 0);
                        // A minute present in both arrays shares one inner dictionary holding both
                        // fields, and a repeated time within one array overwrites the earlier
                        // value.
                        if (!reply.Data.ContainsKey(dt))
                        {
                            reply.Data[dt] =
                                new Dictionary<QuoteField, double>();
                        }

                        double rate = Convert.ToDouble(value.ToString());
                        reply.Data[dt][QuoteFields.hgt_money] = rate;
                    }

                    var sgt = root.GetProperty("sgt");
                    data = sgt.GetProperty("data");
                    foreach (var kv in data.EnumerateArray())
                    {
                        var time = kv.GetProperty("time");
                        var value = kv.GetProperty("value");

                        var dt = DateTime.ParseExact(time.ToString(), "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                        dt = new DateTime(_datetime.Year, _datetime.Month, _datetime.Day, dt.Hour, dt.Minute, 0);
                        if (!reply.Data.ContainsKey(dt))
                        {
                            reply.Data[dt] =
                                new Dictionary<QuoteField, double>();
                        }

                        double rate = Convert.ToDouble(value.ToString());
                        reply.Data[dt][QuoteFields.sgt_money] = rate;
                    }
                }
                catch (Exception)
                {
                    return reply;
                }

                reply.Success = true;

                return reply;
            }

            return reply;

        }

        public override async Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            if (result.IsBad()) return;
            if (result is MultiReplyData<DateTime> panel)
            {
                foreach (var it in this.SeriesVisuals)
                {
                    if (it.SeriesType is QuoteField type)
                    {
                        // The read lock covers only the snapshot, and VisualData is assigned after
                        // it is released.
                        panel.SyncRoot.EnterReadLock();
                        ContextData data;
                        try
                        {
                            // Timestamps lacking this visual's field are dropped, so each series
                            // gets points only where its own array had them.
                            data = panel.Data.Where(it => it.Value.ContainsKey(type))
                                .ToDictionary(it => it.Key, it => it.Value[type]).ToFormatVisualData();
                        }
                        finally
                        {
                            panel.SyncRoot.ExitReadLock();
                        }

                        it.VisualData = data;
                    }
                }
            }
        }
    }
}
