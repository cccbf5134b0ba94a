/*
 * Adapts the DataCenter real-time quote protocol to the alert engine's feed interface with two
 * operations: a one-shot cached query and a push subscription. Both produce QuoteTick values per
 * security. Field collections are cast to QuoteField arrays before either call. A subscription
 * attaches one shared handler to every push job and returns a disposable that detaches it and
 * stops the jobs. Reset is raised both when the market changes and when the data center comes back
 * online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.StockWarn.Core.Abstractions;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>
	/// IQuoteFeed 的生产实现。
	/// 查询走 DataCenter.RequestRealTimeV2WithCache；订阅走 DataCenter.SubscribeRealtimeV2 推送，
	/// 取消订阅 = 解除 Pushed 并 DataPushJob.Stop()。
	/// MarketChanged 与 Onlined 时触发 Reset。
	/// </summary>
	public sealed class LiveQuoteFeed : IQuoteFeed
	{
		public event Action Reset;

		public LiveQuoteFeed()
		{
			// Both sources only forward to Reset; with no subscribers the null-conditional call
			// does nothing.
			DataService.MarketChanged += (s, e) => Reset?.Invoke();
			NewProtocol.DataCenter.Onlined += () => Reset?.Invoke();
		}

		public async Task<IReadOnlyList<QuoteTick>> QueryAsync(
			FeedKind kind,
			IReadOnlyCollection<Security> securities,
			IReadOnlyCollection<Field> fields)
		{
			var secList = securities.ToList();
			// Fields are converted before the empty check, so a field that is not a QuoteField
			// throws InvalidCastException even when no securities are given.
			var fieldArr = ToQuoteFields(fields);
			// An empty request returns an empty list without contacting the data center.
			if (secList.Count == 0) return new List<QuoteTick>();
			var data = new RealtimeReplyDataWithCache(
				await NewProtocol.DataCenter.RequestRealTimeV2WithCache(secList, fieldArr), fieldArr);
			var ticks = new List<QuoteTick>();
			// Output follows the input order. Securities that are absent from the reply or have a
			// null entry are skipped, so the list can be shorter than the input.
			foreach (var sec in secList)
			{
				if (data.Data.ContainsKey(sec) && data.Data[sec] != null)
					ticks.Add(new QuoteTick(sec, data.Data[sec]));
			}
			return ticks;
		}

		public IDisposable Subscribe(FeedKind kind, IReadOnlyCollection<Security> securities, IReadOnlyCollection<Field> fields, Action<QuoteTick> onTick)
		{
			var secList = securities.ToList();
			var fieldArr = ToQuoteFields(fields);
			var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(secList, fieldArr).ToList();
			// One handler serves all jobs. Each push is decoded with the requested field array and
			// scanned for every subscribed security, and one tick is emitted per security found in
			// it.
			PushedEventHandler<DataResponse> onPushed = (job, rsp) =>
			{
				var pushData = new Weldalio.Api.Quotes.GenericSubscribePushData(rsp as DataResponseV2, fieldArr);
				foreach (var sec in secList)
				{
					var fields2 = pushData.find_data_by_security(sec);
					if (fields2 == null) continue;
					// The latest value is read separately by security and field and written into
					// the field map before the tick is built.
					fields2[QuoteFields.latest] = pushData.find_data_by_security_and_field(sec, QuoteFields.latest);
					onTick(new QuoteTick(sec, fields2));
				}
			};
			foreach (var job in jobs)
				job.Pushed += onPushed;
			// Disposing detaches the shared handler from each job and stops it; null jobs are
			// skipped.
			return new Subscription(() =>
			{
				foreach (var job in jobs)
				{
					if (job == null) continue;
					job.Pushed -= onPushed;
					job.Stop();
				}
			});
		}

		private static QuoteField[] ToQuoteFields(IReadOnlyCollection<Weldalio.Core.Field> fields)
			=> fields.Cast<QuoteField>().ToArray();

		private sealed class Subscription : IDisposable
		{
			private Action _dispose;
			public Subscription(Action dispose) => _dispose = dispose;
			/// <summary>
			/// The action is cleared after it runs, so repeated Dispose calls do nothing.
			/// </summary>
			public void Dispose() { _dispose?.Invoke(); _dispose = null; }
		}
	}
}
