/*
 * Builds a per-date financial series for one security. DoRequest snapshots the security, field and
 * interval properties and requests candle data for those fields. It parses each row's yyyyMMdd
 * date into a date-to-value map and, in most cases, keeps only the report dates listed in
 * interval. It then returns the latest five points with their year-on-year change. OnDataGot gives
 * each visual whose SeriesType is a QuoteField the points that carry that field, reading the reply
 * under its read lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;

namespace Weldalio.Widgets.SeriesPacks {
	public class FinanceDataPack : SeriesPackBase, ISeriesRequestable {

		/// <summary>
		/// Compares the snapshot taken before the await with the current property, so a reply built
		/// for a security that was since reassigned is dropped.
		/// </summary>
		private bool IsParamsChanged(Security oldSecurity) {
			return !(oldSecurity == security);
		}

		public FinanceDataPack(params SeriesVisual[] packs) : base(packs) {

		}

		public override SeriesReplyData BadReplyData => ResultExtension.MakeBadReplyData<MultiReplyData<DateTime>>(this);

		public List<QuoteField> fields { get; set; }
		public Security security { get; set; } 
		public List<string> interval { get; set; }

		public async Task<SeriesReplyData> DoRequest(CancellationToken token) {
			var items = new Dictionary<DateTime, double>();
			// Local copies keep one consistent set of parameters for the whole request even if the
			// properties change during the await.
			var _security = security;
			var _fields = fields;
			var _interval = interval;
			var reply = BadReplyData as MultiReplyData<DateTime>;
			if (Security.IsNullOrBad(security)) {
				return reply;
			}
			if (fields == null) {
				return reply;
			}
			if (_interval == null) {
				return reply;
			}

			// Asking for JLR widens the request to JLR plus zxjlr, which also decides whether the
			// interval filter below runs.
			if (_fields.Contains(QuoteFields.JLR)) {
				_fields = new List<QuoteField> { QuoteFields.JLR, QuoteFields.zxjlr };
			}
			if (token.IsCancellationRequested) {
				return reply;
			}
			var responses = await Sdk.NewProtocol.DataCenter.RequestCandleV2(_security, 16384u, 0, 0, _fields, string.Empty, string.Empty, "");
			if (IsParamsChanged(_security)) {
				return reply;
			}

			if (token.IsCancellationRequested) {
				return reply;
			}
			var series = new CandleReplyDataV2(responses, Periods.day);
			// The map is keyed by date only, so a later field in _fields overwrites an earlier
			// field's value on the same date.
			foreach (var query in _fields) {
				foreach (var it in series.data) {
					it.TryGetValue(QuoteFields.date_time, out var date);
					it.TryGetValue(query, out var valueStr);
					if (!date.Equals(FieldValue.bad_value) && !valueStr.Equals(FieldValue.bad_value)) {
						var tt = DateTime.ParseExact(date.ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
						items[tt] = valueStr.ValueAsDouble();
					}
				}
			}
			// The filter is skipped only when zxjlr is requested and interval has two or more
			// entries; for example, interval {"1231"} keeps only December 31 points.
			if (!_fields.Contains(QuoteFields.zxjlr) || _interval.Count <= 1) {
				// 过滤掉非财报时间的点
				items = items.Where(it => _interval.Contains(it.Key.ToString("MMdd"))).ToDictionary(x => x.Key, y => y.Value);
			}
			items = items.OrderBy(it => it.Key).ToDictionary(x => x.Key, y => y.Value);

			// With 8 sorted points, i runs from 3 to 7, the last five; with fewer than five, all
			// are used.
			for (int i = Math.Max(0, items.Count() - 5); i < items.Count(); i++) {
				var key = items.Keys.ToList()[i];
				var preYearKey = items.Keys.ToList()[i].AddYears(-1);
				reply.Data[key] = new Dictionary<QuoteField, double>();
				reply.Data[key][QuoteFields.FinanceData] = items[key];
				// Growth is measured against the exact same date one year earlier: 100 to 120
				// gives 0.2, and -100 to -50 gives 0.5 because of the absolute base. A missing or
				// zero base gives 0.
				reply.Data[key][QuoteFields.FinanceDataYearOnYear] = (!items.ContainsKey(preYearKey) || items[preYearKey] == 0) ? 0 : (items[key] - items[preYearKey]) / Math.Abs(items[preYearKey]);
			}

			reply.Success = true;
			return reply;
		}

		public override async Task OnDataGot(ChartContext context, SeriesReplyData result) {
			if (result.IsBad()) {
				return;
			}
			if (result is MultiReplyData<DateTime> series) {
				foreach (var visual in SeriesVisuals) {
					if (visual.SeriesType is QuoteField type) {
						series.SyncRoot.EnterReadLock();
						ContextData visualData;
						try {
							// Points lacking the visual's field are left out rather than filled
							// with a default.
							visualData = series.Data.Where(it => it.Value.ContainsKey(type)).ToDictionary(it => it.Key, it => it.Value[type]).ToFormatVisualData();
						} finally {
							series.SyncRoot.ExitReadLock();
						}
						visual.VisualData = visualData;
					}
				}
			}
		}
	}
}
