/*
 * Serves the points held in PointData, mapping double to double, as a chart series. DoRequest
 * waits briefly, copies PointData into the reply and marks it successful. OnDataGot converts a
 * good reply into visual data under the reply's read lock and gives that one object to every
 * series visual. It falls back to empty data when the reply is missing or bad. The security is
 * also exposed through ISecuritySettable.
 */
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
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
using Weldalio.Util;

namespace Weldalio.Widgets.SeriesPacks
{

    public class OptionProfitPack : SeriesPackBase, ISeriesRequestable, ISecuritySettable
    {
        public Security security { get; set; }
        /// <summary>
        /// Explicit implementation that reads and writes the same security property.
        /// </summary>
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public override SeriesReplyData BadReplyData
        {
            get
            {
                return this.MakeBadReplyData<SingleReplyData<double>>();
            }
        }
        /// <summary>
        /// Public and read at request time; changes made after DoRequest copied it do not appear in
        /// that reply.
        /// </summary>
        public Dictionary<double, double> PointData = new Dictionary<double, double>();
        public OptionProfitPack(params SeriesVisual[] packs) : base(packs) { }
        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            await Task.Delay(100);
            //收到回复
            SingleReplyData<double> result = BadReplyData as SingleReplyData<double>;
            // A copy, so later edits to PointData do not alter a reply already handed out.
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

                // The read lock is held only while the reply data is converted.
                contextData = reply.Data.ToFormatVisualData();
                reply.SyncRoot.ExitReadLock();
            }
            if (contextData == null)
            {
                contextData = new Dictionary<double, double>().ToFormatVisualData();
            }

            foreach (var pack in SeriesVisuals)
            {
                // Each visual gets the same ContextData instance.
                pack.VisualData = contextData;
            }
            return Task.FromResult(true);
        }
    }
}
