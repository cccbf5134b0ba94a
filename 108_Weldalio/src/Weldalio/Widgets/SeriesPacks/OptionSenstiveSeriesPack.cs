/*
 * Serves PointData as a chart series without a security. DoRequest yields, copies PointData into a
 * successful reply, and OnDataGot turns a good reply into visual data for all series visuals. A
 * missing or bad reply gives them empty data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using GalvoLin;
using GalvoLin.Charting;
using GalvoLin.Abstractions;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Interface;

namespace Weldalio.Widgets.SeriesPacks
{
    public class OptionSenstiveSeriesPack : SeriesPackBase, ISeriesRequestable
    {
        public override SeriesReplyData BadReplyData
        {
            get
            {
                return this.MakeBadReplyData<SingleReplyData<double>>();
            }
        }
        /// <summary>
        /// Read only when DoRequest runs; the reply holds a copy.
        /// </summary>
        public Dictionary<double, double> PointData = new Dictionary<double, double>();
        public OptionSenstiveSeriesPack(params SeriesVisual[] packs) : base(packs) { }
        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {

            // Awaiting the one-millisecond delay makes the method yield before it builds the
            // reply.
            await Task.Delay(1);
            //收到回复
            SingleReplyData<double> result = BadReplyData as SingleReplyData<double>;
            var dicts_temp = new Dictionary<double, double>(PointData);
            result.Success = true;
            result.Data = dicts_temp;
            return result;
        }
        public override Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            ContextData contextData = null;
            var reply = result as SingleReplyData<double>;
            if (reply != null
                && !reply.IsBad())
            {
                //通过slim锁定结果集
                reply.SyncRoot.EnterReadLock();

                contextData = reply.Data.ToFormatVisualData();
                reply.SyncRoot.ExitReadLock();
            }
            // A null, differently typed or bad reply all lead here, so the visuals get an empty
            // point set rather than keeping their old data.
            if (contextData == null)
            {
                contextData = new Dictionary<double, double>().ToFormatVisualData();
            }

            foreach (var pack in SeriesVisuals)
            {
                pack.VisualData = contextData;
            }
            return Task.FromResult(true);
        }
    }
}
