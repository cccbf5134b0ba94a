using Weldalio.Core.Data;

namespace Weldalio.Core
{
	/// <summary>
	/// The fields that 023's calculators compute: the rise against the previous
	/// close or the open (as the grid header schemes switch them) and the position increase (PRE).
	/// Like QuoteFields.StockFlags.cs, each takes an id of the client-defined range, in the order below.
	/// </summary>
	public static partial class QuoteFields
	{
		/// <summary>涨跌额(相对昨收)</summary>
		public static QuoteField rise_amount_byPreClose { get; } = DataModelConstants.GetQuoteField(8000110, TradeClass.Stock);
		/// <summary>涨跌幅(相对昨收)</summary>
		public static QuoteField rise_percentage_byPreClose { get; } = DataModelConstants.GetQuoteField(8000111, TradeClass.Stock);
		/// <summary>涨跌额(相对开盘)</summary>
		public static QuoteField rise_amount_byOpen { get; } = DataModelConstants.GetQuoteField(8000112, TradeClass.Stock);
		/// <summary>涨跌幅(相对开盘)</summary>
		public static QuoteField rise_percentage_byOpen { get; } = DataModelConstants.GetQuoteField(8000113, TradeClass.Stock);
		/// <summary>持仓增幅(日)-PRE</summary>
		public static QuoteField position_increase_daily_percent { get; } = DataModelConstants.GetQuoteField(8000114, TradeClass.Stock);
		/// <summary>分时缩略图: the grid's mini-trend (thumbnail) column, drawn by the grid and filled by no server</summary>
		public static QuoteField MiniTrend { get; } = DataModelConstants.GetQuoteField(8000115, TradeClass.Stock);
		/// <summary>原始代码: an arbitrage or option contract's code as its exchange writes it (the option
		/// chain's and the futures list's text column)</summary>
		public static QuoteField original_code { get; } = DataModelConstants.GetQuoteField(8000116, TradeClass.Stock);
		/// <summary>期权到期剩余天数: the option boards' days-left column (OptionCommon.OptionExpireLeftDays, id 900001)</summary>
		public static QuoteField option_left_day { get; } = DataModelConstants.GetQuoteField(900001, TradeClass.Stock);
		// The grid header setting's columns (016 GridHeaderSetting), with client ids, in this order.
		/// <summary>分组标记 (the stock's group mark column)</summary>
		public static QuoteField StockGroupMark { get; } = DataModelConstants.GetQuoteField(8000117, TradeClass.Stock);
		/// <summary>30日涨幅%</summary>
		public static QuoteField ZHANGDIFU_30D { get; } = DataModelConstants.GetQuoteField(8000118, TradeClass.Stock);
		/// <summary>沉淀资金</summary>
		public static QuoteField CapitalDeposit { get; } = DataModelConstants.GetQuoteField(8000119, TradeClass.Stock);
		/// <summary>月涨幅</summary>
		public static QuoteField MonthRiseFall { get; } = DataModelConstants.GetQuoteField(8000120, TradeClass.Stock);
		/// <summary>周涨幅</summary>
		public static QuoteField WeekRiseFall { get; } = DataModelConstants.GetQuoteField(8000121, TradeClass.Stock);
		/// <summary>资金流向</summary>
		public static QuoteField CapitalFlow { get; } = DataModelConstants.GetQuoteField(8000122, TradeClass.Stock);
		/// <summary>公式 (an arbitrage contract's formula)</summary>
		public static QuoteField ArbitrageExp { get; } = DataModelConstants.GetQuoteField(8000123, TradeClass.Stock);
		// Battlefield's bid/ask board's limit panels: values it computes from the book and shows by field (each the next
		// free client id, in this order).
		/// <summary>涨停成交额: the volume traded at the upper limit times that price</summary>
		public static QuoteField self_upper_change_rate { get; } = DataModelConstants.GetQuoteField(8000124, TradeClass.Stock);
		/// <summary>跌停成交额: the volume traded at the lower limit times that price</summary>
		public static QuoteField self_lower_change_rate { get; } = DataModelConstants.GetQuoteField(8000125, TradeClass.Stock);
		/// <summary>封单额: the sealed level-1 count times the latest price</summary>
		public static QuoteField single_column_price { get; } = DataModelConstants.GetQuoteField(8000126, TradeClass.Stock);
		/// <summary>封成比: the sealed count against the traded volume, in percent</summary>
		public static QuoteField single_column_closing_colume { get; } = DataModelConstants.GetQuoteField(8000127, TradeClass.Stock);
		/// <summary>封流比: the sealed count against the outstanding shares, in percent</summary>
		public static QuoteField single_outstanding_shares { get; } = DataModelConstants.GetQuoteField(8000128, TradeClass.Stock);
	}
}
