/*
 * Holds GMS JSON node and key names as static readonly strings. Each is read from StringTable
 * once, when the class is first used.
 */
using System;
using App.Text;

namespace Weldalio.Api.Quotes.Protocols.GMS
{
	public static class GmsJsonDefine
	{
		/// <summary>
		/// The fields initialize in textual order. If a StringTable call throws, the type fails to
		/// initialize, and every later access throws TypeInitializationException.
		/// </summary>
		public static readonly string CodeNode = StringTable.Text80();

		/// <summary>
		/// Reads the same StringTable.Text74 entry that SpecificCodeSelectorsBuilder uses as the
		/// filter type for security lists.
		/// </summary>
		public static readonly string StockCode = StringTable.Text74();

		public static readonly string MarketNode = StringTable.Text81();

		public static readonly string StockMarketNode = StringTable.Text82();

		public static readonly string DataFieldsNode = StringTable.Text83();

		public static readonly string DataFieldNode = StringTable.Text84();

		public static readonly string QuoteData = StringTable.Text85();

		public static readonly string ValueNode = StringTable.Text86();

		public static readonly string TimeZone = StringTable.Text87();

		public static readonly string TimeResponseId = StringTable.Text88();

		public static readonly string TradeClassId = StringTable.Text89();

		public static readonly string IsTradeTimeId = StringTable.Text90();

		public static readonly string StockTradingState = StringTable.Text91();

		public static readonly string DataOrderId = StringTable.Text92();

		public static readonly string BidsFieldKey = StringTable.Text93();

		public static readonly string AsksFieldKey = StringTable.Text94();

		public static readonly string BidsFieldNode = StringTable.Text95();

		public static readonly string AsksFieldNode = StringTable.Text96();

		public static readonly string ExtendValueNode = StringTable.Text97();

		public static readonly string TimePeriod = StringTable.Text98();

		public static readonly string AdjustType = StringTable.Text99();

		public static readonly string IndexId = StringTable.Text100();

		public static readonly string Time = StringTable.Text101();

		public static readonly string TradeDate = StringTable.Text102();

		public static readonly string Stock = StringTable.Text103();
	}
}
