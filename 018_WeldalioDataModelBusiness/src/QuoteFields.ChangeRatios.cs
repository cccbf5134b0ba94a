using Weldalio.Core.Data;

namespace Weldalio.Core
{
	/// <summary>
	/// The change ratios that 108's self-stock recommendation widget requests as its calculated
	/// fields. Each is named by its server id (the id in the name); today's change ratio is the
	/// rise percentage field.
	/// </summary>
	public static partial class QuoteFields
	{
		/// <summary>今日涨跌幅</summary>
		public static QuoteField today_change_ratio => rise_percentage;
		/// <summary>5日涨跌幅</summary>
		public static QuoteField field0xe010205d { get; } = DataModelConstants.GetQuoteField(0xe010205d, TradeClass.Stock);
		/// <summary>20日涨跌幅</summary>
		public static QuoteField field0xe018205d { get; } = DataModelConstants.GetQuoteField(0xe018205d, TradeClass.Stock);
		/// <summary>年初至今涨跌幅（截至过去一个交易日）</summary>
		public static QuoteField field0xe011205d { get; } = DataModelConstants.GetQuoteField(0xe011205d, TradeClass.Stock);
	}
}
