/*
 * Builds request URLs for several data-center lookups and sends each one through
 * RequestDataV2Async on the given DataCenter. Every method follows the same path: it fills in the
 * timestamp, takes fixed endpoint and identifier pieces from StringTable, and formats the caller's
 * arguments into query pieces. It then passes the pieces in order to JoinAll, wraps the URL with
 * CreateTraceInfo, and awaits the request. The batch methods group securities by market so that
 * each market adds one formatted segment. Some methods return an empty DataResponseV2 without
 * sending a request when their input leaves nothing to ask for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	public static partial class DataCenterExtension
	{
		#region Static Methods

		#region GetBasicInfoAsync

		/// <summary>
		/// Formats the single security into its argument piece through string.Format and appends a
		/// version piece last; its identifier piece differs from the one the batch overload uses.
		/// </summary>
		public static async Task<DataResponseV2> GetBasicInfoAsync(this DataCenter dataCenter, Security security, string source, DateTime? datetime = null)
		{
			// If the caller omits the time, the local clock reading at call time is what goes to
			// CreateTraceInfo.
			datetime = datetime ?? DateTime.Now;
			var endpoint = StringTable.CachedString1012();
			var id = StringTable.CachedString1037();
			var args = string.Format(StringTable.GetString793(), security);
			var ver = StringTable.CachedString1038();

			var url = JoinAll(new[] { endpoint, id, args, ver });

			var trace = CreateTraceInfo(url, source, datetime, StringTable.Text64());

			return await dataCenter.RequestDataV2Async(url, trace);
		}

		public static async Task<DataResponseV2> GetBasicInfoAsync(this DataCenter dataCenter, IEnumerable<Security> securities, string source, DateTime? datetime = null)
		{
			datetime = datetime ?? DateTime.Now;
			var endpoint = StringTable.CachedString1012();
			var id = StringTable.CachedString1039();

			// Drops securities whose market is Market.Unknown, then groups the codes per market;
			// for example A (market 1, code X), B (market 1, code Y) and C (Unknown) give one
			// entry, 1 -> [X, Y].
			var marketAndCodeDic = securities.Where(item => item.Market != Market.Unknown).GroupBy(item => item.Market).ToDictionary(item => item.Key, item => item.Select(i => i.Code));
			// When nothing survives the filter, including when no securities were passed, an empty
			// response comes back and no request is made.
			if (marketAndCodeDic.Count == 0)
				return new DataResponseV2();

			// Each market becomes one segment: its key formatted with MarketKeyFormat, and its
			// codes, each prefixed with CodePrefix, joined by CodeSeparator. Segments are joined
			// by GetString587, so two markets give two segments and one separator.
			var args1 = string.Join(StringTable.GetString587(), marketAndCodeDic.Select(item => string.Format(StringTable.MarketCodesFormat(), item.Key.ToString(StringTable.MarketKeyFormat()), string.Join(StringTable.CodeSeparator(), item.Value.Select(p => $"{StringTable.CodePrefix()}{p}")))));
			var args = StringTable.GetString438() + args1;

			var url = JoinAll(new[] { endpoint, id, args });

			var trace = CreateTraceInfo(url, source, datetime, StringTable.Text64());

			return await dataCenter.RequestDataV2Async(url, trace);
		}

		#endregion //GetBasicInfoAsync

		#region GetFutureStockRelativeContentAsync

		public static async Task<DataResponseV2> GetFutureStockRelativeContentAsync(this DataCenter dataCenter, string source, DateTime? datetime = null)
		{
			datetime = datetime ?? DateTime.Now;
			var endpoint = StringTable.CachedString1012();
			var id = StringTable.CachedString1040();
			var args = StringTable.CachedString1041();

			var url = JoinAll(new[] { endpoint, id, args });

			var trace = CreateTraceInfo(url, source, datetime, StringTable.Text64());

			return await dataCenter.RequestDataV2Async(url, trace);
		}

		#endregion //GetFutureStockRelativeContentAsync

		#region GetDepthMarketDataAsync

		public static async Task<DataResponseV2> GetDepthMarketDataAsync(this DataCenter dataCenter, IEnumerable<string> codes, string source, DateTime? datetime = null)
		{
			// Returns an empty response without a request when ListNullCheck reports the list, or
			// when the list has items and every one is null or empty. A list that mixes empty and
			// real codes is sent as is.
			if (ParamCheckExtension.ListNullCheck(codes) || codes.Any() && codes.All(p => string.IsNullOrEmpty(p)))
				return new DataResponseV2();

			datetime = datetime ?? DateTime.Now;
			var endpoint = StringTable.CachedString1042();
			var args = JoinWrapped(StringTable.GetString444(), codes, StringTable.Text345());

			var url = JoinAll(new[] { endpoint, args });

			var trace = CreateTraceInfo(url, source, datetime, StringTable.Text64());

			return await dataCenter.RequestDataV2Async(url, trace);
		}

		#endregion //GetDepthMarketDataAsync

		#region GetTimeSeriesDataAsync

		public static async Task<DataResponseV2> GetTimeSeriesDataAsync(this DataCenter dataCenter, IEnumerable<Security> securities, string source, DateTime? datetime = null)
		{
			datetime = datetime ?? DateTime.Now;
			var endpoint = StringTable.CachedString1012();
			var id = StringTable.CachedString1014();
			// Uses the same Unknown-market filter and grouping as the batch basic-info overload,
			// but the codes carry no prefix and the market key is formatted with CachedString1045.
			var marketAndCodeDic = securities.Where(p => p.Market != Market.Unknown).GroupBy(p => p.Market).ToDictionary(p => p.Key, p => p.Select(s => s.Code));
			if (marketAndCodeDic.Count == 0)
				return new DataResponseV2();

			var args1 = string.Join(StringTable.GetString587(), marketAndCodeDic.Select(p => string.Format(StringTable.MarketCodesFormat(), p.Key.ToString(StringTable.CachedString1045()), string.Join(StringTable.CodeSeparator(), p.Value))));
			var args = StringTable.GetString438() + args1;

			var url = JoinAll(new[] { endpoint, id, args });

			var trace = CreateTraceInfo(url, source, datetime, StringTable.Text64());

			return await dataCenter.RequestDataV2Async(url, trace);
		}

		#endregion //GetTimeSeriesDataAsync

		#region GetKData

		public static async Task<DataResponseV2> GetKdataAsync(this DataCenter dataCenter, int pageNumber, SortArgs sortargs, string source, DateTime? datetime = null)
		{
			datetime = datetime ?? DateTime.Now;
			var endpoint = StringTable.CachedString1012();
			var id = StringTable.CachedString1043();
			// The page number is formatted with Text76 and appended to the GetString783 prefix.
			var args = StringTable.GetString783() + pageNumber.ToString(StringTable.Text76());
			var begin = string.Format(StringTable.GetString785(), sortargs.begin);
			var count = string.Format(StringTable.GetString786(), sortargs.count);
			var type = StringTable.CachedString1044();
			// Only SortOrder.Descending selects GetString695; every other order value falls back
			// to GetString543.
			var order = StringTable.GetString788() + (sortargs.order == SortOrder.Descending ? StringTable.GetString695() : StringTable.GetString543());

			var url = JoinAll(new[] { endpoint, id, args, type, begin, count, order });

			var trace = CreateTraceInfo(url, source, datetime, StringTable.Text64());

			return await dataCenter.RequestDataV2Async(url, trace);
		}

		public static async Task<DataResponseV2> GetKdataAsync(this DataCenter dataCenter, IEnumerable<Security> securities, SortArgs sortargs, string source, DateTime? datetime = null)
		{
			datetime = datetime ?? DateTime.Now;
			var endpoint = StringTable.CachedString1012();
			var id = StringTable.CachedString1045();
			// Every market, Market.Unknown included, gets a segment here. An empty security list
			// still leads to a request whose market piece holds only the GetString438 prefix.
			var marketAndCodeDic = securities.GroupBy(p => p.Market).ToDictionary(p => p.Key, p => p.Select(s => s.Code));
			var args1 = string.Join(StringTable.GetString587(), marketAndCodeDic.Select(p => string.Format(StringTable.MarketCodesFormat(), p.Key.ToString(StringTable.MarketIdFormat()), string.Join(StringTable.CodeSeparator(), p.Value))));
			var args2 = StringTable.GetString438() + args1;

			var begin = string.Format(StringTable.GetString785(), sortargs.begin);
			var count = string.Format(StringTable.GetString786(), sortargs.count);
			var type = StringTable.CachedString1044();
			var order = StringTable.GetString788() + (sortargs.order == SortOrder.Descending ? StringTable.GetString695() : StringTable.GetString543());

			// The piece order is endpoint, identifier, market codes, type, begin, count, order,
			// matching the page-based overload with the page piece replaced by the market codes.
			var url = JoinAll(new[] { endpoint, id, args2, type, begin, count, order });

			var trace = CreateTraceInfo(url, source, datetime, StringTable.Text64());

			return await dataCenter.RequestDataV2Async(url, trace);
		}

		#endregion //GetKData

		#endregion //Static Methods
	}
}
