/*
 * Holds the fixed strings used to read and route data-analysis service responses.
 * DataClassDefinition lists the values of the data_class field plus a few extension names.
 * SuscribeMethodDefinition holds the subscribe-method values, ResponseDefinition the keys looked
 * up in response bodies, and DispatcherDefine the dispatcher names. Every member is a static
 * readonly string, so nothing here holds changing state or needs calls in any order.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
	/// <summary>
	/// 数据分析服务返回的数据类型定义（data_class字段）
	/// </summary>
    static class DataClassDefinition
    {
		/// <summary>
		/// 行情快照
		/// </summary>
		internal static readonly string Snapshot = "snapshot";
		/// <summary>
		/// 拆分报价
		/// </summary>
		internal static readonly string Calc = "calc";
		/// <summary>
		/// 明细数据
		/// </summary>
		internal static readonly string Tick = "tick";
		/// <summary>
		/// 分钟
		/// </summary>
		internal static readonly string Trend = "trend";
		/// <summary>
		/// K线
		/// </summary>
		internal static readonly string KLine = "kline";
		/// <summary>
		/// 代码状态
		/// </summary>
		internal static readonly string CodeStatus = "code_status";
		/// <summary>
		/// 买卖盘
		/// </summary>
		internal static readonly string OrderBook = "orderbook";

		/// <summary>
		/// Key under which a response carries its data type; the value read there is compared with
		/// the constants above.
		/// </summary>
		internal static readonly string DataClass = "data_class";
		/// <summary>
		/// Key for the extension snapshot block, kept apart from the plain snapshot value.
		/// </summary>
		internal static readonly string LastExtSnapshot = "last_ext_snapshot";

		/// <summary>
		/// Key naming the extra calculated fields attached to a response.
		/// </summary>
		internal static readonly string ExtendFields = "extend_calc_fields";

		/// <summary>
		/// Extension data-class names with a prefixed, hyphenated form unlike the plain values
		/// above, so they must be matched verbatim.
		/// </summary>
		internal static readonly string StockWatch = "gms-ext-hq-dxjl";
		internal static readonly string OptionBlock = "gms-ext-uus-option-block-trade";

    }

	/// <summary>
	/// 数据包响应数据（sucribe_method字段）
	/// </summary>
	static class SuscribeMethodDefinition
	{
		/// <summary>
		/// Values of the subscribe-method field: one adds a subscription and one cancels it.
		/// </summary>
		internal static readonly string Add = "add";
		internal static readonly string Cancel = "cancel";
	}

	/// <summary>
	/// Keys read from response bodies; each constant is the exact JSON key string, so a misspelling
	/// here silently misses the field.
	/// </summary>
	static class ResponseDefinition
	{
		/// <summary>
		/// 数据的返回key字段
		/// </summary>
		internal static readonly string Data = "data";

		internal static readonly string QuoteData = "quote_data";

		internal static readonly string CodesData = "codes_data"; 

		internal static readonly string CodesStatus = "codes_status";

		internal static readonly string SortData = "sort_data";

		internal static readonly string SortCount = "sort_count";

		internal static readonly string AppendData = "append_data";

		internal static readonly string Orders = "orders";

		internal static readonly string SortField = "sort_field";

		internal static readonly string Value = "value";

		internal static readonly string Describe = "describe";

		internal static readonly string TimeIndex = "time_index";

		/// <summary>
		/// Keys of the trading-time block: date, status and time, then the stage list with its time
		/// zone, period, ranges and begin and end times.
		/// </summary>
		internal static readonly string TimeInfo = "time_info";
		internal static readonly string TradeDate = "trade_date";
		internal static readonly string TradeStatus = "trade_status";
		internal static readonly string TradeTime = "trade_time";

		internal static readonly string TradeStages = "trade_stages";
		internal static readonly string TimeZone = "time_zone";
		internal static readonly string TradePeriod = "trade_period";
		internal static readonly string TradeRanges = "trade_ranges";
		internal static readonly string BeginTime = "begin_time";
		internal static readonly string EndTime = "end_time";
		/// <summary>
		/// A numeric string rather than a word key; it is looked up as text like the others.
		/// </summary>
		internal static readonly string TradeClass = "65541";

		/// <summary>
		/// Keys for the app identifier and log type.
		/// </summary>
		internal static readonly string AppId = "app_id";
		internal static readonly string LogType = "log_type";

		internal static readonly string Id = "id";
		internal static readonly string Key = "key";

		/// <summary>
		/// Key holding the response status code.
		/// </summary>
		internal static readonly string StatusCode = "status_code";
	}

	/// <summary>
	/// Not static, unlike the classes above, yet it has only public static members, so it is used
	/// through the type name and never needs an instance.
	/// </summary>
	class DispatcherDefine
	{
		public static readonly string MarketV4 = "MarketV4";
		public static readonly string MarketCalc = "MarketCalc";
		public static readonly string MarketV2 = "MarketV2";
		
		public static readonly string StatsCalc = "StatsCalc";

		public static readonly string CacheFields = "CacheFields";

		public static readonly string Industry = "Industry";

		public static readonly string MarketExt = "MarketExt";

		public static readonly string OptionBlock = "OptionBlock";

		public static readonly string PersonalMessage = "PersonalMessage";

		public static readonly string Telsatix = "Telsatix";

		/// <summary>
		/// Three fund-flow dispatchers, one per trading session; the names are matched exactly as
		/// spelled.
		/// </summary>
		public static readonly string RealFundFlowIntrady = "RealFundFlowIntrady";
		public static readonly string RealFundFlowPreMarket = "RealFundFlowPreMarket";
		public static readonly string RealFundFlowPostMarket = "RealFundFlowPostMarket";

		public static readonly string DataApi = "DataApi";

		/// <summary>
		/// Later protocol variants that sit beside MarketV4, MarketCalc and MarketV2 above.
		/// </summary>
		public static readonly string MarketCalcV2 = "MarketCalcV2";
		public static readonly string MarketV3 = "MarketV3";
		
		public static readonly string SubdivideBlock = "SubdivideBlock";
	}
}
