/*
 * Holds fixed Guid identifiers grouped by data kind (realtime message, candle, trend, tick,
 * snapshot, sort and the matching subscriptions), plus string names for data sources. The Guids
 * are read-only values that other classes assign to mark what they belong to; the candle request
 * class below sets its OwenerUId to IntradayCandle. The string constants in DistractorDefine serve
 * as source names, such as MarketV4 for that same class.
 */
using System;

namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
	/// <summary>
	/// Each field is parsed from a literal during type initialization, so a malformed literal would
	/// make the first access to any member of the class fail, not just access to that one field.
	/// </summary>
	internal static class ApiUidDefine
	{
		#region Message
		/// <summary>
		/// Intraday, pre-market and post-market each get their own identifier within a group, so a
		/// consumer must pick the one that matches its session.
		/// </summary>
		public static readonly Guid IntradayRealtime = Guid.Parse("11650675-7EA5-4AAA-967B-DBE80AE965B3");
		public static readonly Guid PreMarketRealtime = Guid.Parse("56D3AA21-7E93-48AC-99FE-E337C649443E");
		public static readonly Guid PostMarkeRealtimet = Guid.Parse("6E80AA51-CE8E-40C9-9F1C-D04C45A7E05D");
		#endregion

		#region Candle
		public static readonly Guid IntradayCandle = Guid.Parse("DA37EAAE-2629-4007-8A8A-9BF1B9CE06E4");
		#endregion

		#region Trend
		public static readonly Guid IntradayTrend = Guid.Parse("ACCC4EC6-8798-4063-9EF4-BE9117FE4B10");
		public static readonly Guid PreMarketTrend = Guid.Parse("BB138CDE-46DB-4A3F-8EF3-4E7D60770E97");
		public static readonly Guid PostMarketTrend = Guid.Parse("42DA856D-4802-406F-8E15-87BECEEAB67B");
		#endregion

		#region Tick
		public static readonly Guid IntradayTick = Guid.Parse("3A11C26C-3FC9-4C20-A9C6-374F9E175C0E");
		public static readonly Guid PreMarketTick = Guid.Parse("5A572A84-EE73-4F91-BD7F-3E96FF0CF209");
		public static readonly Guid PostMarketTick = Guid.Parse("F46AE479-7CF3-4710-A426-3F2C5EB20DE2");
		#endregion

		#region SnapShot
		public static readonly Guid CodeStatus = Guid.Parse("C70CADFE-4ED8-425B-A72F-34AE89435DA6");
		#endregion

		#region Sort
		public static readonly Guid Sort = Guid.Parse("2E189C79-7E49-4156-AEBF-E18A10A47D06");
		#endregion

		#region SubscribeRealtime
		public static readonly Guid SubscribeRealtimeIntraday = Guid.Parse("A7B3FAC6-E072-4A22-8B17-E6EC0DBE9D40");
		public static readonly Guid SubscribeRealtimePreMarket = Guid.Parse("722AE131-4B87-4A98-BC04-04A038C6C506");
		public static readonly Guid SubscribeRealtimePostMarket = Guid.Parse("B0A14CA3-1D4B-4654-8637-E3B30C19359E");
		#endregion

		#region SubscribeWeChatMessage
		public static readonly Guid SubscribeStockPersonalMessage = Guid.Parse("D5EF71EA-4879-49BA-9E80-F12052409708");
		#endregion

		#region SubscribeTick
		public static readonly Guid SubscribePreMarketTick = Guid.Parse("CC116315-0F8C-49C4-B947-63214F7D8DE2");
		public static readonly Guid SubscribePostMarketTick = Guid.Parse("90B48CA4-D604-487E-A265-1E665180DED2");
		public static readonly Guid SubscribeIntradayTick = Guid.Parse("010A7918-38B2-473E-850A-DE0A873E271E");
		#endregion

		#region SubscribeTrend
		public static readonly Guid SubscribePreMarketTrend = Guid.Parse("57B5ED4D-4B73-460F-A044-431DF996AF28");
		public static readonly Guid SubscribePostMarketTrend = Guid.Parse("7017A29D-A92E-4418-A81E-AA5F62BA60B6");
		public static readonly Guid SubscribeIntradayTrend = Guid.Parse("4CAEF9BD-DD92-46D5-8DA5-6266504F4DC1");
		#endregion

		#region SubscribeCandle
		public static readonly Guid SubscribeIntradayCandle = Guid.Parse("D51A1B72-0F01-4A90-A7AC-7CF611CAEEA2");
		#endregion
	}

	/// <summary>
	/// These strings are assigned to the Name property of request classes; MarketV4 is the default
	/// Name of the intraday candle V4 class.
	/// </summary>
	class DistractorDefine
	{
		public static readonly string MarketV4 = "MarketV4";

		public static readonly string MarketV2 = "MarketV2";

		public static readonly string MarketExt = "MarketExt";

		public static readonly string PersonalMessage = "PersonalMessage";
	}
}
