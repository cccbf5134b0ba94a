/*
 * Sums the daily transaction amount of three fixed securities over their last 60 daily candles,
 * with forward rights adjustment, into one series keyed by date. DoRequest starts the three
 * requests together, waits for all of them, and adds the values per parsed date in a sorted
 * dictionary. OnDataGot formats that reply once under its read lock and assigns the same data to
 * every visual.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Context.Interface;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Sdk;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;

namespace Weldalio.Widgets.SeriesPacks {
	
	class HSTurnoverPack60 : SeriesPackBase, ISeriesRequestable {

		public HSTurnoverPack60(params SeriesVisual[] packs) : base(packs) {
		}

		private readonly List<QuoteField> Fields = new List<QuoteField> {
			QuoteFields.transaction_amount
		};

		private readonly List<Security> Securities = new List<Security>() {
			new Security("USHI1A0001"),
			new Security("USZI399001"),
			new Security("USTI899050"),
		};

		public override SeriesReplyData BadReplyData => ResultExtension.MakeBadReplyData<SingleReplyData<DateTime>>(this);

		public async Task<SeriesReplyData> DoRequest(CancellationToken token) {
			var sortedDateDic = new SortedDictionary<DateTime, double>();
			var reply = BadReplyData as SingleReplyData<DateTime>;
			if (token.IsCancellationRequested) {
				return reply;
			}
			var tasks = new List<Task<System.Collections.Generic.IEnumerable<Weldalio.Core.Protocols.DataResponseV2>>>();
			foreach (var security in Securities)
			{
				// Tasks are collected without awaiting so the three requests run concurrently;
				// WhenAll rethrows if any of them faults.
				var task = Sdk.NewProtocol.DataCenter.RequestCandleV2(security,Periods.day,60, "0", Fields,
				   new Weldalio.Core.RightArgs(){
					Status = RightStatus.Forward,
					IsVolumeExclude=false
				});
				tasks.Add(task);
			}
			var responses = await Task.WhenAll(tasks);
			if (token.IsCancellationRequested)
			{
				return reply;
			}
			// 三个指数的成交额按日期求和作为计算值
			foreach (var it in responses.Select(it => new CandleReplyDataV2(it, Periods.day)))
			{
				foreach (var dt in it.data)
				{
					dt.TryGetValue(QuoteFields.transaction_amount, out var valueStr);
					dt.TryGetValue(QuoteFields.date_time, out var date);
					if (!date.Equals(FieldValue.bad_value) && !valueStr.Equals(FieldValue.bad_value)) {
						// String dates whose integer value is zero or negative are skipped before
						// parsing.
						if ((date.value is string) && Convert.ToInt32(date.value) <= 0)
						{
							continue;
						}
						var tt = DateTime.ParseExact(date.ValueAsString(),"yyyyMMdd",System.Globalization.CultureInfo.CurrentCulture);
						// Values on the same date accumulate across responses: 100, 200 and 300
						// give 600. A date returned by only some of the securities holds a partial
						// sum.
						sortedDateDic[tt] = sortedDateDic.ContainsKey(tt) ? valueStr.ValueAsDouble() + sortedDateDic[tt]: valueStr.ValueAsDouble();
					}
				}
			}
			// Copied out of the SortedDictionary into the Dictionary type the reply holds.
			reply.Data = sortedDateDic.ToDictionary(it => it.Key, it => it.Value);
			reply.Success = true;
			return reply;
		}

		public override async Task OnDataGot(ChartContext context, SeriesReplyData result) {
			if (result.IsBad()) {
				return;
			}
			if (result is SingleReplyData<DateTime> series) {
				series.SyncRoot.EnterReadLock();
				ContextData sortedDatablesData;
				try {
					// Formatted once and shared, so every visual receives the identical data
					// object.
					sortedDatablesData = series.Data.ToFormatVisualData();
				} finally {
					series.SyncRoot.ExitReadLock();
				}
				foreach (var visual in SeriesVisuals) {
					visual.VisualData = sortedDatablesData;
				}
			}
		}
	}
}
