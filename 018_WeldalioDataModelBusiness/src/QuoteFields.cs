/*
 * Defines a static catalogue of QuoteField values keyed by numeric field ids, plus one filter over
 * them. Most members resolve their field once, during type initialization, through
 * DataModelConstants.GetQuoteField(id, TradeClass.Stock). The rest construct a QuoteField directly
 * with a display name and FieldDataType.String, and every member here uses TradeClass.Stock.
 * Initializers run in textual order, so BoldFieldList has to stay below the five members it lists.
 * The IsValid extension reads BoldFieldList and separator on each call and rejects both, so
 * callers can drop them from a quote request. Several ids, among them 271, 45, 2947, 0x4A and
 * 0x7F8, are bound to more than one member, so one id can appear under different names.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
	public static partial class QuoteFields
	{
		/// <summary>
		/// 判断字段是否可用于报价请求（非财务报表字段且非分隔符）
		/// </summary>
		public static bool IsValid(this QuoteField qf)
		{
			// The && short-circuits. A field found in BoldFieldList returns false without the
			// separator test; for any other field the result is whether it differs from separator.
			// For example, IsValid(LRB) is false from the list check, IsValid(separator) is false
			// from the second test, and IsValid(latest) passes both. Contains walks the five-item
			// list with default equality, and != uses whatever comparison QuoteField defines. The
			// list is read on every call, so adding to or removing from it changes results at
			// once, with no caching.
			return  !BoldFieldList.Contains(qf) && qf !=QuoteFields .separator ;
		}

		/// <summary>
		/// Resolved during type initialization, like every GetQuoteField member below. If the
		/// lookup throws for any id, the whole class fails to initialize, and every later access to
		/// any member rethrows a TypeInitializationException rather than the original error. The id
		/// 32772 sits beside market_time_zone (32769), market_time_index (32770) and ServerDelay
		/// (0x8005, which is 32773).
		/// </summary>
		public static QuoteField Extr { get; } = DataModelConstants.GetQuoteField(32772, TradeClass.Stock);//扩展的字段
		/// <summary>
		/// Looked up with 271, the same id that rise_limit_count uses further down, so both names
		/// go through one lookup key. Changing one of the two ids without the other makes them
		/// resolve to different fields.
		/// </summary>
		public static QuoteField m_nflag { get; } = DataModelConstants.GetQuoteField(271, TradeClass.Stock);

		/// <summary>
		/// 净利润
		/// </summary>
		public static QuoteField jlr { get; } = DataModelConstants.GetQuoteField(625490, TradeClass.Stock);
		/// <summary>
		/// 增长率
		/// </summary>
		public static QuoteField zylrl { get; } = DataModelConstants.GetQuoteField(3279305, TradeClass.Stock);
		/// <summary>
		/// 加权净资产收益率
		/// </summary>
		public static QuoteField jzcsyl { get; } = DataModelConstants.GetQuoteField(3606985, TradeClass.Stock);
		/// <summary>
		/// 金额成交额占比
		/// </summary>
		public static QuoteField krise_percent { get; } = DataModelConstants.GetQuoteField(3672520, TradeClass.Stock);
		/// <summary>
		/// 三线画线系统内部定义均价
		/// </summary>
		public static QuoteField kaverage_price { get; } = DataModelConstants.GetQuoteField(330184, TradeClass.Stock);
		/// <summary>
		/// 零字段
		/// </summary>
		public static QuoteField zero { get; } = DataModelConstants.GetQuoteField(0, TradeClass.Stock);
		/// <summary>
		/// 日期时间--HHMMSS形式--数据类型DATEHMS
		/// </summary> 
		public static QuoteField date_time { get; } = DataModelConstants.GetQuoteField(1, TradeClass.Stock);
		/// <summary>
		/// 市场.代码.
		/// </summary>
		public static QuoteField market_type { get; } = DataModelConstants.GetQuoteField(2, TradeClass.Stock);
		/// <summary>
		/// 完整的证券代码
		/// </summary>
		public static QuoteField full_code { get; } = DataModelConstants.GetQuoteField(5, TradeClass.Stock);
		/// <summary>
		/// 行情更新时间 如66290.652表示当天15点34分50秒652毫秒
		/// </summary>
		public static QuoteField time_stamp { get; } = DataModelConstants.GetQuoteField(199, TradeClass.Stock);
		/// <summary>The watch-assist rows' time key (the option watch grid and its sorter name it so): time_stamp.</summary>
		public static QuoteField TimeStamp => time_stamp;
		/// <summary>
		/// 昨收
		/// </summary>
		public static QuoteField prev_close { get; } = DataModelConstants.GetQuoteField(6, TradeClass.Stock);
		/// <summary>
		/// 开盘
		/// </summary>
		public static QuoteField open { get; } = DataModelConstants.GetQuoteField(7, TradeClass.Stock);
		/// <summary>
		/// 最高
		/// </summary>
		public static QuoteField high { get; } = DataModelConstants.GetQuoteField(8, TradeClass.Stock);
		/// <summary>
		/// 最低
		/// </summary>
		public static QuoteField low { get; } = DataModelConstants.GetQuoteField(9, TradeClass.Stock);
		/// <summary>
		/// 现价
		/// </summary>
		public static QuoteField latest { get; } = DataModelConstants.GetQuoteField(10, TradeClass.Stock);
		/// <summary>
		/// 新的现价（处理了股票的LEFTOPEN、开市前30分钟更新集合竞价期间的数据）
		/// </summary>
		public static QuoteField snew { get; } = DataModelConstants.GetQuoteField(3837076, TradeClass.Stock);
		/// <summary>
		/// 收盘
		/// </summary>
		public static QuoteField close { get; } = DataModelConstants.GetQuoteField(11, TradeClass.Stock);
		/// <summary>
		/// 副标记
		/// </summary>
		public static QuoteField volclass { get; } = DataModelConstants.GetQuoteField(12, TradeClass.Stock);
		/// <summary>
		/// 成交量 
		/// </summary>
		public static QuoteField transaction_volume { get; } = DataModelConstants.GetQuoteField(13, TradeClass.Stock);
		/// <summary>
		/// 总手
		/// </summary>
		public static QuoteField transaction_volume_shou { get; } = new QuoteField(13, "总手", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 五日成交量
		/// </summary>
		public static QuoteField FiveDayTradingVolume { get; } = DataModelConstants.GetQuoteField(45, TradeClass.Stock);
		/// <summary>
		/// 外盘
		/// </summary>
		public static QuoteField out_volume { get; } = DataModelConstants.GetQuoteField(14, TradeClass.Stock);
		/// <summary>
		/// 内盘
		/// </summary>
		public static QuoteField in_volume { get; } = DataModelConstants.GetQuoteField(15, TradeClass.Stock);

		/// <summary>
		/// 内盘(新的处理了Left)
		/// </summary>
		public static QuoteField new_in_volume { get; } = DataModelConstants.GetQuoteField(2820564, TradeClass.Stock);
		/// <summary>
		/// 持仓量.对商品期货和期权合约有效，否则为零
		/// </summary>
		public static QuoteField open_vol { get; } = DataModelConstants.GetQuoteField(17, TradeClass.Stock);

		/// <summary>
		/// 成交笔数
		/// </summary>
		public static QuoteField transaction_count { get; } = DataModelConstants.GetQuoteField(18, TradeClass.Stock);

		/// <summary>
		/// VWAP成交额 
		/// </summary>
		public static QuoteField transaction_amount { get; } = DataModelConstants.GetQuoteField(19, TradeClass.Stock);
		/// <summary>
		/// buy-in.仅对债券或基金有意义. 可能为零
		/// </summary>
		public static QuoteField buy_in { get; } = DataModelConstants.GetQuoteField(20, TradeClass.Stock);

		/// <summary>
		/// buy-out.仅对债券或基金有意义. 可能为零 
		/// </summary>
		public static QuoteField buy_out { get; } = DataModelConstants.GetQuoteField(21, TradeClass.Stock);
		/// <summary>
		/// 当前品种股票总数量
		/// </summary>
		public static QuoteField total_stock_count_in_current_kind { get; } = DataModelConstants.GetQuoteField(37, TradeClass.Stock);


		/// <summary>
		/// 上涨数目
		/// </summary>
		public static QuoteField rise_count { get; } = DataModelConstants.GetQuoteField(38, TradeClass.Stock);

		/// <summary>
		/// 下跌数目
		/// </summary>
		public static QuoteField fall_count { get; } = DataModelConstants.GetQuoteField(39, TradeClass.Stock);

		/// <summary>
		/// 有涨有跌的领涨数目
		/// </summary>
		public static QuoteField lead_index { get; } = DataModelConstants.GetQuoteField(40, TradeClass.Stock);
		/// <summary>
		/// 有涨有跌的上涨领先
		/// </summary>
		public static QuoteField rise_trend { get; } = DataModelConstants.GetQuoteField(41, TradeClass.Stock);
		/// <summary>
		/// 有涨有跌的下跌领先
		/// </summary>
		public static QuoteField fall_trend { get; } = DataModelConstants.GetQuoteField(42, TradeClass.Stock);
		/// <summary>
		/// 五日成交量
		/// </summary>
		public static QuoteField transaction_volume_in_5_days { get; } = DataModelConstants.GetQuoteField(45, TradeClass.Stock);
		/// <summary>
		/// 5分钟涨速
		/// </summary>
		public static QuoteField rise_per_five_minutes { get; } = DataModelConstants.GetQuoteField(48, TradeClass.Stock);
		/// <summary>
		/// 及时成交额--现手
		/// </summary>
		public static QuoteField latest_transaction_volume { get; } = DataModelConstants.GetQuoteField(49, TradeClass.Stock);
		/// <summary>
		/// 现手
		/// </summary>
		public static QuoteField latest_transaction_volume_shou = new QuoteField(49, "现手", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 量比
		/// </summary>
		public static QuoteField latestVolume = new QuoteField(51, "分价量比", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 股票名称
		/// </summary>
		public static QuoteField security_name { get; } = DataModelConstants.GetQuoteField(55, TradeClass.Stock);

		/// <summary>
		/// 交易日期格式YYYYMMDD--数据类型是DATEYMD
		/// </summary>
		public static QuoteField trade_time { get; } = DataModelConstants.GetQuoteField(56, TradeClass.Stock);

		/// <summary>
		/// 异动类型
		/// </summary>
		public static QuoteField unusual_type { get; } = DataModelConstants.GetQuoteField(61, TradeClass.Stock);
		/// <summary>
		/// 异动颜色
		/// </summary>
		public static QuoteField unusual_color { get; } = DataModelConstants.GetQuoteField(64, TradeClass.Stock);

		/// <summary>
		/// 昨日结算价
		/// </summary>
		public static QuoteField pre_settlement { get; } = DataModelConstants.GetQuoteField(66, TradeClass.Stock);
		/// <summary>
		/// 涨停价
		/// </summary>
		public static QuoteField upperlim { get; } = DataModelConstants.GetQuoteField(69, TradeClass.Stock);
		/// <summary>
		/// 跌停价
		/// </summary>
		public static QuoteField lowerlim { get; } = DataModelConstants.GetQuoteField(70, TradeClass.Stock);

		/// <summary>
		/// 行业
		/// </summary>
		public static QuoteField industry { get; } = DataModelConstants.GetQuoteField(84, TradeClass.Stock);
		/// <summary>
		/// 涨跌符号标志--仅对外汇有意义--1表示下跌，2表示上涨
		/// </summary>
		public static QuoteField sign { get; } = DataModelConstants.GetQuoteField(85, TradeClass.Stock);
		/// <summary>
		/// 当前流通股本
		/// </summary>
		public static QuoteField shared_capitalization { get; } = DataModelConstants.GetQuoteField(90, TradeClass.Stock);
		/// <summary>
		/// 当前总股本
		/// </summary>
		public static QuoteField total_capitalization { get; } = DataModelConstants.GetQuoteField(92, TradeClass.Stock);
		/// <summary>
		/// 交易单位
		/// </summary>
		public static QuoteField trading_count { get; } = DataModelConstants.GetQuoteField(93, TradeClass.Stock);
		/// <summary>
		/// 申买卖报价单位
		/// </summary>
		public static QuoteField trading_unit { get; } = DataModelConstants.GetQuoteField(94, TradeClass.Stock);
		/// <summary>
		/// 52周最高价.仅股票有效
		/// </summary>
		public static QuoteField year_high { get; } = DataModelConstants.GetQuoteField(95, TradeClass.Stock);
		/// <summary>
		/// 52周最低价. 仅股票有效
		/// </summary>
		public static QuoteField year_low { get; } = DataModelConstants.GetQuoteField(96, TradeClass.Stock);


		/// <summary>
		/// 买均价
		/// </summary>
		public static QuoteField avg_buy_price { get; } = DataModelConstants.GetQuoteField(122, TradeClass.Stock);
		/// <summary>
		/// 总叫买量
		/// </summary>
		public static QuoteField all_buy_count { get; } = DataModelConstants.GetQuoteField(123, TradeClass.Stock);
		/// <summary>
		/// 卖均价
		/// </summary>
		public static QuoteField avg_sell_price { get; } = DataModelConstants.GetQuoteField(124, TradeClass.Stock);
		/// <summary>
		/// 总叫卖量
		/// </summary>
		public static QuoteField all_sell_count { get; } = DataModelConstants.GetQuoteField(125, TradeClass.Stock);
		/// <summary>
		/// 停牌标志
		/// </summary>
		public static QuoteField stop_brand { get; } = DataModelConstants.GetQuoteField(127, TradeClass.Stock);
		/// <summary>
		/// 证券类型
		/// </summary>
		public static QuoteField stock_type { get; } = DataModelConstants.GetQuoteField(130, TradeClass.Stock);


		/// <summary>
		/// 委差
		/// </summary>
		public static QuoteField lower_spread { get; } = DataModelConstants.GetQuoteField(191, TradeClass.Stock);


		/// <summary>
		/// First of the MONEY buy/sell pairs on adjacent ids: 223/224 and 225/226 here, then suffix
		/// 4 at 237/238. The suffix-3 pair is declared further down at 259/260, so declaration
		/// order does not follow the numeric suffix. In this group the buy id is the odd one and
		/// its sell partner the next even id.
		/// </summary>
		public static QuoteField BIGBUYMONEY1 { get; } = DataModelConstants.GetQuoteField(223, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BIGBUYMONEY1, one id higher at 224.
		/// </summary>
		public static QuoteField BIGSELLMONEY1 { get; } = DataModelConstants.GetQuoteField(224, TradeClass.Stock);
		/// <summary>
		/// The second pair starts at 225, continuing the step of two ids per pair from 223.
		/// </summary>
		public static QuoteField BIGBUYMONEY2 { get; } = DataModelConstants.GetQuoteField(225, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BIGBUYMONEY2 at 226; the next ids, 227 to 230, belong to the P_ pairs
		/// just below.
		/// </summary>
		public static QuoteField BIGSELLMONEY2 { get; } = DataModelConstants.GetQuoteField(226, TradeClass.Stock);
		/// <summary>
		/// The suffix-4 pair jumps to 237, past the P_ ids 227 to 230; it is declared before suffix
		/// 3, which sits at 259.
		/// </summary>
		public static QuoteField BIGBUYMONEY4 { get; } = DataModelConstants.GetQuoteField(237, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BIGBUYMONEY4 at 238.
		/// </summary>
		public static QuoteField BIGSELLMONEY4 { get; } = DataModelConstants.GetQuoteField(238, TradeClass.Stock);

		/// <summary>
		/// P_ counterparts continue straight after the plain pairs, at 227 and 228. Together with
		/// 223 to 226 they form one unbroken run of four buy/sell pairs.
		/// </summary>
		public static QuoteField P_BIGBUYMONEY1 { get; } = DataModelConstants.GetQuoteField(227, TradeClass.Stock);
		/// <summary>
		/// Sell partner of P_BIGBUYMONEY1 at 228.
		/// </summary>
		public static QuoteField P_BIGSELLMONEY1 { get; } = DataModelConstants.GetQuoteField(228, TradeClass.Stock);
		/// <summary>
		/// Second P_ pair at 229/230, directly after the first.
		/// </summary>
		public static QuoteField P_BIGBUYMONEY2 { get; } = DataModelConstants.GetQuoteField(229, TradeClass.Stock);
		/// <summary>
		/// Sell partner of P_BIGBUYMONEY2 at 230, the last id of the 223 to 230 run.
		/// </summary>
		public static QuoteField P_BIGSELLMONEY2 { get; } = DataModelConstants.GetQuoteField(230, TradeClass.Stock);
		/// <summary>
		/// The P_ suffix-3 pair lies at 261/262, right after the plain BIGBUYMONEY3 pair at
		/// 259/260, which is declared later in the class.
		/// </summary>
		public static QuoteField P_BIGBUYMONEY3 { get; } = DataModelConstants.GetQuoteField(261, TradeClass.Stock);
		/// <summary>
		/// Sell partner of P_BIGBUYMONEY3 at 262.
		/// </summary>
		public static QuoteField P_BIGSELLMONEY3 { get; } = DataModelConstants.GetQuoteField(262, TradeClass.Stock);

		/// <summary>
		/// a50指数的主力合约标志
		/// </summary>
		public static QuoteField PRETYPE { get; } = DataModelConstants.GetQuoteField(2299, TradeClass.Stock);
		// 期现结算价
		public static QuoteField spot_price = DataModelConstants.GetQuoteField(2011, TradeClass.Stock);

		/// <summary>
		/// Start of a parallel group without MONEY in the name. BIGBUY1 to 3 fill 201 to 206 in
		/// buy/sell pairs, P_BIGBUY1 to 3 continue at 207 to 212, and BIGBUY4/BIGSELL4 end the run
		/// at 213/214. For suffixes 1 to 3 of this plain set, the pair for suffix n is 199 + 2n and
		/// 200 + 2n, so suffix 2 gives 203/204.
		/// </summary>
		public static QuoteField BIGBUY1 { get; } = DataModelConstants.GetQuoteField(201, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BIGBUY1 at 202.
		/// </summary>
		public static QuoteField BIGSELL1 { get; } = DataModelConstants.GetQuoteField(202, TradeClass.Stock);
		/// <summary>
		/// 203 is 199 + 2 × 2, following the pairing rule above.
		/// </summary>
		public static QuoteField BIGBUY2 { get; } = DataModelConstants.GetQuoteField(203, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BIGBUY2 at 204.
		/// </summary>
		public static QuoteField BIGSELL2 { get; } = DataModelConstants.GetQuoteField(204, TradeClass.Stock);
		/// <summary>
		/// The third pair ends the plain set at 205/206. Suffix 4 does not follow here; it comes
		/// after the P_ set.
		/// </summary>
		public static QuoteField BIGBUY3 { get; } = DataModelConstants.GetQuoteField(205, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BIGBUY3 at 206, directly below P_BIGBUY1's 207.
		/// </summary>
		public static QuoteField BIGSELL3 { get; } = DataModelConstants.GetQuoteField(206, TradeClass.Stock);


		/// <summary>
		/// The P_ set continues the run at 207. Here the pair for suffix n is 205 + 2n and 206 +
		/// 2n, so suffix 1 gives 207/208 and suffix 3 gives 211/212.
		/// </summary>
		public static QuoteField P_BIGBUY1 { get; } = DataModelConstants.GetQuoteField(207, TradeClass.Stock);
		/// <summary>
		/// Sell partner of P_BIGBUY1 at 208.
		/// </summary>
		public static QuoteField P_BIGSELL1 { get; } = DataModelConstants.GetQuoteField(208, TradeClass.Stock);
		/// <summary>
		/// 209, the P_ rule with n = 2 (205 + 4).
		/// </summary>
		public static QuoteField P_BIGBUY2 { get; } = DataModelConstants.GetQuoteField(209, TradeClass.Stock);
		/// <summary>
		/// Sell partner of P_BIGBUY2 at 210.
		/// </summary>
		public static QuoteField P_BIGSELL2 { get; } = DataModelConstants.GetQuoteField(210, TradeClass.Stock);
		/// <summary>
		/// 211 closes the P_ set with n = 3.
		/// </summary>
		public static QuoteField P_BIGBUY3 { get; } = DataModelConstants.GetQuoteField(211, TradeClass.Stock);
		/// <summary>
		/// Sell partner of P_BIGBUY3 at 212.
		/// </summary>
		public static QuoteField P_BIGSELL3 { get; } = DataModelConstants.GetQuoteField(212, TradeClass.Stock);


		/// <summary>
		/// Suffix 4 takes the ids right after the P_ set, starting at 213, so it fits neither
		/// pairing formula. Any new suffix must be checked against both runs so that it does not
		/// reuse one of 201 to 214.
		/// </summary>
		public static QuoteField BIGBUY4 { get; } = DataModelConstants.GetQuoteField(213, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BIGBUY4 at 214, the end of the 201 to 214 run.
		/// </summary>
		public static QuoteField BIGSELL4 { get; } = DataModelConstants.GetQuoteField(214, TradeClass.Stock);


		/// <summary>
		/// Unlike the other buy/sell pairs in this area, this pair starts on an even id, 250, with
		/// its sell partner at 251.
		/// </summary>
		public static QuoteField BUYMONEY5 { get; } = DataModelConstants.GetQuoteField(250, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BUYMONEY5 at 251.
		/// </summary>
		public static QuoteField SELLMONEY5 { get; } = DataModelConstants.GetQuoteField(251, TradeClass.Stock);
		/// <summary>
		/// The suffix-3 MONEY pair is declared after suffix 4, at 259/260. Its P_ counterpart at
		/// 261/262 appears earlier in the class, so the ordering here does not follow the ids.
		/// </summary>
		public static QuoteField BIGBUYMONEY3 { get; } = DataModelConstants.GetQuoteField(259, TradeClass.Stock);
		/// <summary>
		/// Sell partner of BIGBUYMONEY3 at 260, just below P_BIGBUYMONEY3 at 261.
		/// </summary>
		public static QuoteField BIGSELLMONEY3 { get; } = DataModelConstants.GetQuoteField(260, TradeClass.Stock);

		/// <summary>
		/// 涨停数目
		/// </summary>
		public static QuoteField rise_limit_count { get; } = DataModelConstants.GetQuoteField(271, TradeClass.Stock);
		/// <summary>
		/// 跌停数目
		/// </summary>
		public static QuoteField fall_limit_count { get; } = DataModelConstants.GetQuoteField(272, TradeClass.Stock);


		/// <summary>
		/// 当年最高价
		/// </summary>
		public static QuoteField ZGJ52Z { get; } = DataModelConstants.GetQuoteField(970, TradeClass.Stock);
		/// <summary>
		/// 当年最低价
		/// </summary>
		public static QuoteField ZDJ52Z { get; } = DataModelConstants.GetQuoteField(971, TradeClass.Stock);

		/// <summary>
		/// 美元汇率
		/// </summary>
		public static QuoteField Ux_rate { get; } = DataModelConstants.GetQuoteField(980, TradeClass.Stock);

		/// <summary>
		/// 港币汇率
		/// </summary>
		public static QuoteField exchange_rate { get; } = DataModelConstants.GetQuoteField(981, TradeClass.Stock);

		/// <summary>
		/// 融资金额
		/// </summary>
		public static QuoteField rz_money { get; } = DataModelConstants.GetQuoteField(1384, TradeClass.Stock);
		/// <summary>
		/// 融券金额
		/// </summary>
		public static QuoteField rq_money { get; } = DataModelConstants.GetQuoteField(1385, TradeClass.Stock);


		/// <summary>
		/// AH股溢价
		/// </summary>
		public static QuoteField AH_PREMIUM { get; } = DataModelConstants.GetQuoteField(2597, TradeClass.Stock);
		/// <summary>The security grid's name for the A/H premium.</summary>
		public static QuoteField ah_premium_rate => AH_PREMIUM;
		/// <summary>
		/// 深圳成指贡献
		/// </summary>
		public static QuoteField zxb_contribution { get; } = DataModelConstants.GetQuoteField(2649, TradeClass.Stock);
		/// <summary>
		/// 深圳创业板指贡献
		/// </summary>
		public static QuoteField cyb_contribution { get; } = DataModelConstants.GetQuoteField(2650, TradeClass.Stock);
		/// <summary>
		/// 个股贡献点
		/// </summary>

		public static QuoteField contribution { get; } = DataModelConstants.GetQuoteField(2708, TradeClass.Stock);
		/// <summary>
		/// 区间涨幅
		/// </summary>
		public static QuoteField section_rise_percentage { get; } = DataModelConstants.GetQuoteField(2709, TradeClass.Stock);
		/// <summary>
		/// 区间量涨幅
		/// </summary>
		public static QuoteField section_volume { get; } = DataModelConstants.GetQuoteField(2710, TradeClass.Stock);

		/// <summary>
		/// 申买价1
		/// </summary>
		public static QuoteField BUYPRICE1 { get; } = DataModelConstants.GetQuoteField(20504, TradeClass.Stock);
		/// <summary>
		/// 申卖价1
		/// </summary>
		public static QuoteField SELLPRICE1 { get; } = DataModelConstants.GetQuoteField(20510, TradeClass.Stock);

		/// <summary>
		/// 内部计算使用-现价涨跌幅
		/// </summary>
		public static QuoteField rise_percentage { get; } = DataModelConstants.GetQuoteField(199112, TradeClass.Stock);
		/// <summary>
		/// 涨跌额
		/// </summary>
		public static QuoteField Change { get; } = DataModelConstants.GetQuoteField(199464, TradeClass.Stock);
		/// <summary>
		/// 52周最高价
		/// </summary>
		public static QuoteField FiftyTwoWeeksHighest { get; } = DataModelConstants.GetQuoteField(199590, TradeClass.Stock);
		/// <summary>
		/// 52周最低价
		/// </summary>
		public static QuoteField FiftyTwoWeeksLowest { get; } = DataModelConstants.GetQuoteField(199591, TradeClass.Stock);
		/// <summary>
		/// 涨跌额
		/// </summary>
		public static QuoteField rise_amount { get; } = DataModelConstants.GetQuoteField(264648, TradeClass.Stock);

		/// <summary>
		/// 5日涨跌幅
		/// </summary>
		public static QuoteField Change5DayPercentage { get; } = DataModelConstants.GetQuoteField(330204, TradeClass.Stock);
		/// <summary>
		/// 10日涨跌幅
		/// </summary>
		public static QuoteField Change10DayPercentage { get; } = DataModelConstants.GetQuoteField(330203, TradeClass.Stock);
		/// <summary>
		/// 20日涨跌幅
		/// </summary>
		public static QuoteField Change20DayPercentage { get; } = DataModelConstants.GetQuoteField(199639, TradeClass.Stock);
		/// <summary>
		/// 120日涨跌幅
		/// </summary>
		public static QuoteField Change120DayPercentage { get; } = DataModelConstants.GetQuoteField(527708, TradeClass.Stock);
		/// <summary>
		/// 250日涨跌幅
		/// </summary>
		public static QuoteField Change250DayPercentage { get; } = DataModelConstants.GetQuoteField(330743, TradeClass.Stock);
		/// <summary>
		/// 周期涨跌幅
		/// </summary>
		public static QuoteField PerriodicChangePercentage { get; } = DataModelConstants.GetQuoteField(265387, TradeClass.Stock);
		/// <summary>
		/// 大宗交易金额
		/// </summary>
		public static QuoteField big_trade_money { get; } = DataModelConstants.GetQuoteField(264935, TradeClass.Stock);

		/// <summary>
		/// 60日涨幅
		/// </summary>
		public static QuoteField Change60DayPercentage { get; } = DataModelConstants.GetQuoteField(330201, TradeClass.Stock);
		/// <summary>
		/// 集合竞价换手
		/// </summary>
		public static QuoteField AuctionTurnoverRate { get; } = DataModelConstants.GetQuoteField(330242, TradeClass.Stock);

		/// <summary>
		/// 换手率
		/// </summary>
		public static QuoteField turnover_rate { get; } = DataModelConstants.GetQuoteField(1968584, TradeClass.Stock);
		/// <summary>
		/// 昨均换手
		/// </summary>
		public static QuoteField turnover_NewYestodayrate { get; } = DataModelConstants.GetQuoteField(68295, TradeClass.Stock);
		/// <summary>
		/// 真实换手
		/// </summary>
		public static QuoteField real_turnover_rate { get; } = DataModelConstants.GetQuoteField(0xA01, TradeClass.Stock);
		/// <summary>
		/// 期货涨跌幅
		/// </summary>
		public static QuoteField futures_rise_percentage { get; } = DataModelConstants.GetQuoteField(3082712, TradeClass.Stock);
		/// <summary>
		/// 期货涨跌额
		/// </summary>
		public static QuoteField futures_rise_amount { get; } = DataModelConstants.GetQuoteField(3148248, TradeClass.Stock);

		/// <summary>
		/// 期货贴水价
		/// </summary>
		public static QuoteField futures_price_diff { get; } = DataModelConstants.GetQuoteField(133778, TradeClass.Stock);
		/// <summary>
		/// 标的涨跌幅
		/// </summary>
		public static QuoteField subject_rise { get; } = DataModelConstants.GetQuoteField(625676, TradeClass.Stock);
		/// <summary>
		/// 持仓增减量
		/// </summary>
		public static QuoteField open_close_position { get; } = DataModelConstants.GetQuoteField(133773, TradeClass.Stock);
		/// <summary>
		/// 期权日增仓
		/// </summary>
		public static QuoteField position_increase_daily { get; } = DataModelConstants.GetQuoteField(920456, TradeClass.Stock);
		/// <summary>
		/// 开仓量
		/// </summary>
		public static QuoteField open_position { get; } = DataModelConstants.GetQuoteField(1247699, TradeClass.Stock);
		/// <summary>
		/// 平仓量
		/// </summary>
		public static QuoteField close_position { get; } = DataModelConstants.GetQuoteField(1378771, TradeClass.Stock);
		/// <summary>
		/// 期货交易手续费率
		/// </summary>
		public static QuoteField futures_commission_ratio { get; } = DataModelConstants.GetQuoteField(1837518, TradeClass.Stock);
		/// <summary>
		/// 期货交易费用
		/// </summary>
		public static QuoteField futures_commission_difference { get; } = DataModelConstants.GetQuoteField(1903054, TradeClass.Stock);



		/// <summary>
		/// 期权认购认沽标志
		/// </summary>
		public static QuoteField option_callput_flag { get; } = DataModelConstants.GetQuoteField(148, TradeClass.Stock);
		/// <summary>
		/// 期权行权价
		/// </summary>
		public static QuoteField option_exercise_price { get; } = DataModelConstants.GetQuoteField(280, TradeClass.Stock);
		/// <summary>
		/// 期权行权日
		/// </summary>
		public static QuoteField option_exercise_day { get; } = DataModelConstants.GetQuoteField(283, TradeClass.Stock);
		/// <summary>
		/// 期权到期日
		/// </summary>
		public static QuoteField option_expire_day { get; } = DataModelConstants.GetQuoteField(284, TradeClass.Stock);
		/// <summary>
		/// 期权类型说明
		/// </summary>
		public static QuoteField option_info { get; } = DataModelConstants.GetQuoteField(143, TradeClass.Stock);

		/// <summary>
		/// 历史流动率
		/// </summary>
		public static QuoteField history_volatility { get; } = DataModelConstants.GetQuoteField(723853, TradeClass.Stock);
		/// <summary>
		/// 杠杆比率
		/// </summary>
		public static QuoteField lever_ratio { get; } = DataModelConstants.GetQuoteField(723642, TradeClass.Stock);
		/// <summary>
		/// 溢价
		/// </summary>
		public static QuoteField maturity_premia { get; } = DataModelConstants.GetQuoteField(723643, TradeClass.Stock);
		/// <summary>
		/// 时间价值
		/// </summary>
		public static QuoteField time_value { get; } = DataModelConstants.GetQuoteField(723641, TradeClass.Stock);
		/// <summary>
		/// 内在价值
		/// </summary>
		public static QuoteField inner_value { get; } = DataModelConstants.GetQuoteField(723646, TradeClass.Stock);
		/// <summary>
		/// 隐含波动率
		/// </summary>
		public static QuoteField implied_volatility { get; } = DataModelConstants.GetQuoteField(920341, TradeClass.Stock);
		/// <summary>
		/// 理论价值
		/// </summary>
		public static QuoteField theory_price { get; } = DataModelConstants.GetQuoteField(920342, TradeClass.Stock);

		/// <summary>
		/// 期权Delta
		/// </summary>
		public static QuoteField delta { get; } = DataModelConstants.GetQuoteField(723854, TradeClass.Stock);

		/// <summary>
		/// 期权Delta Gamma
		/// </summary>
		public static QuoteField gamma { get; } = DataModelConstants.GetQuoteField(723855, TradeClass.Stock);
		/// <summary>
		/// 期权Rho
		/// </summary>
		public static QuoteField rho { get; } = DataModelConstants.GetQuoteField(723856, TradeClass.Stock);
		/// <summary>
		/// 期权Theta
		/// </summary>
		public static QuoteField theta { get; } = DataModelConstants.GetQuoteField(723857, TradeClass.Stock);
		/// <summary>
		/// 期权Vega
		/// </summary>
		public static QuoteField vega { get; } = DataModelConstants.GetQuoteField(723858, TradeClass.Stock);


		/// <summary>
		/// 真实杠杆比率
		/// </summary>
		public static QuoteField real_lever_ratio { get; } = DataModelConstants.GetQuoteField(2980, TradeClass.Stock);

		/// <summary>
		/// 内部计算使用-全天贡献
		/// </summary>
		public static QuoteField all_day_contribution { get; } = DataModelConstants.GetQuoteField(592544, TradeClass.Stock);

		/// <summary>
		/// 买数量
		/// </summary>
		public static QuoteField bid_count { get; } = DataModelConstants.GetQuoteField(22, TradeClass.Stock);
		/// <summary>
		/// 卖数量
		/// </summary>
		public static QuoteField ask_count { get; } = DataModelConstants.GetQuoteField(23, TradeClass.Stock);
		/// <summary>
		/// 买价
		/// </summary>


		public static QuoteField bid_price_1 { get; } = DataModelConstants.GetQuoteField(24, TradeClass.Stock);
		/// <summary>
		/// 委买委托笔数
		/// </summary>
		public static QuoteField weiduoMairu_count { get; } = DataModelConstants.GetQuoteField(182, TradeClass.Stock);
		/// <summary>
		/// 买量
		/// </summary>
		public static QuoteField bid_count_1 { get; } = DataModelConstants.GetQuoteField(25, TradeClass.Stock);
		/// <summary>
		/// Order-book ids for levels 1 to 3 interleave price and count: bid prices at 24, 26 and
		/// 28, each with its count one id higher. For level 2 that gives price 26 and count 27.
		/// </summary>
		public static QuoteField bid_price_2 { get; } = DataModelConstants.GetQuoteField(26, TradeClass.Stock);
		/// <summary>
		/// 买量
		/// </summary>
		public static QuoteField bid_count_2 { get; } = DataModelConstants.GetQuoteField(27, TradeClass.Stock);

		/// <summary>
		/// Level 3 bid price at 28. Its count at 29 ends the bid run, after which ask prices and
		/// counts take 30 to 35.
		/// </summary>
		public static QuoteField bid_price_3 { get; } = DataModelConstants.GetQuoteField(28, TradeClass.Stock);
		/// <summary>
		/// 买量
		/// </summary>
		public static QuoteField bid_count_3 { get; } = DataModelConstants.GetQuoteField(29, TradeClass.Stock);





		/// <summary>
		/// Levels 4 and 5 move to a separate block, 150 to 157, with bid price, bid count, ask
		/// price and ask count consecutive within each level. Level 4 is 150/151/152/153, so
		/// ask_price_4 is 152 and not the id after ask_count_3.
		/// </summary>
		public static QuoteField bid_price_4 { get; } = DataModelConstants.GetQuoteField(150, TradeClass.Stock);
		/// <summary>
		/// 买量
		/// </summary>
		public static QuoteField bid_count_4 { get; } = DataModelConstants.GetQuoteField(151, TradeClass.Stock);





		/// <summary>
		/// Level 5 continues that block with bid price 154 and bid count 155; its ask price and
		/// count are 156 and 157.
		/// </summary>
		public static QuoteField bid_price_5 { get; } = DataModelConstants.GetQuoteField(154, TradeClass.Stock);
		/// <summary>
		/// 买量
		/// </summary>
		public static QuoteField bid_count_5 { get; } = DataModelConstants.GetQuoteField(155, TradeClass.Stock);

		/// <summary>
		/// 卖价
		/// </summary>
		public static QuoteField ask_price_1 { get; } = DataModelConstants.GetQuoteField(30, TradeClass.Stock);
		/// <summary>
		/// 卖量
		/// </summary>

		public static QuoteField ask_count_1 { get; } = DataModelConstants.GetQuoteField(31, TradeClass.Stock);
		/// <summary>
		/// Ask prices at levels 1 to 3 are 30, 32 and 34, each with its count one above. This
		/// mirrors the bid layout six ids higher: bid_price_2 is 26 and ask_price_2 is 32.
		/// </summary>
		public static QuoteField ask_price_2 { get; } = DataModelConstants.GetQuoteField(32, TradeClass.Stock);
		/// <summary>
		/// 卖量
		/// </summary>

		public static QuoteField ask_count_2 { get; } = DataModelConstants.GetQuoteField(33, TradeClass.Stock);
		/// <summary>
		/// Ask level 3 at 34, six above bid_price_3 at 28. ask_count_3 at 35 is the last id of the
		/// 24 to 35 run.
		/// </summary>
		public static QuoteField ask_price_3 { get; } = DataModelConstants.GetQuoteField(34, TradeClass.Stock);
		/// <summary>
		/// 卖量
		/// </summary>
		public static QuoteField ask_count_3 { get; } = DataModelConstants.GetQuoteField(35, TradeClass.Stock);






		/// <summary>
		/// 152, the third id of the level-4 group that starts at bid_price_4 (150).
		/// </summary>
		public static QuoteField ask_price_4 { get; } = DataModelConstants.GetQuoteField(152, TradeClass.Stock);
		/// <summary>
		/// 卖量
		/// </summary>
		public static QuoteField ask_count_4 { get; } = DataModelConstants.GetQuoteField(153, TradeClass.Stock);





		/// <summary>
		/// 156, two above bid_price_5 at 154, keeping each level's price, count, price, count order
		/// in the 150 to 157 block.
		/// </summary>
		public static QuoteField ask_price_5 { get; } = DataModelConstants.GetQuoteField(156, TradeClass.Stock);
		/// <summary>
		/// 卖量
		/// </summary>
		public static QuoteField ask_count_5 { get; } = DataModelConstants.GetQuoteField(157, TradeClass.Stock);


		#region buy6~10 and sell 6 ~10

		/// <summary>
		/// Levels 6 to 10 use four ids each, starting at 102: bid price, bid count, ask price, ask
		/// count. The bid price of level n is 102 + 4 × (n − 6), so level 6 is 102.
		/// </summary>
		public static QuoteField bid_price_6 { get; } = DataModelConstants.GetQuoteField(102, TradeClass.Stock);
		/// <summary>
		/// Level 7: 102 + 4 × 1 = 106.
		/// </summary>
		public static QuoteField bid_price_7 { get; } = DataModelConstants.GetQuoteField(106, TradeClass.Stock);
		/// <summary>
		/// Level 8: 102 + 4 × 2 = 110. Its bid count, ask price and ask count follow at 111, 112
		/// and 113.
		/// </summary>
		public static QuoteField bid_price_8 { get; } = DataModelConstants.GetQuoteField(110, TradeClass.Stock);
		/// <summary>
		/// Level 9: 102 + 4 × 3 = 114.
		/// </summary>
		public static QuoteField bid_price_9 { get; } = DataModelConstants.GetQuoteField(114, TradeClass.Stock);
		/// <summary>
		/// Level 10: 102 + 4 × 4 = 118, the last level of the 102 to 121 block.
		/// </summary>
		public static QuoteField bid_price_10 { get; } = DataModelConstants.GetQuoteField(118, TradeClass.Stock);

		/// <summary>
		/// A bid count sits one id above the bid price of the same level, so level 6 is 103.
		/// </summary>
		public static QuoteField bid_count_6 { get; } = DataModelConstants.GetQuoteField(103, TradeClass.Stock);
		/// <summary>
		/// 107, one above bid_price_7 at 106.
		/// </summary>
		public static QuoteField bid_count_7 { get; } = DataModelConstants.GetQuoteField(107, TradeClass.Stock);
		/// <summary>
		/// 111, one above bid_price_8 at 110.
		/// </summary>
		public static QuoteField bid_count_8 { get; } = DataModelConstants.GetQuoteField(111, TradeClass.Stock);
		/// <summary>
		/// 115, one above bid_price_9 at 114.
		/// </summary>
		public static QuoteField bid_count_9 { get; } = DataModelConstants.GetQuoteField(115, TradeClass.Stock);
		/// <summary>
		/// 119, one above bid_price_10 at 118.
		/// </summary>
		public static QuoteField bid_count_10 { get; } = DataModelConstants.GetQuoteField(119, TradeClass.Stock);

		/// <summary>
		/// An ask price sits two ids above the bid price of the same level: 102 + 2 = 104 for level
		/// 6.
		/// </summary>
		public static QuoteField ask_price_6 { get; } = DataModelConstants.GetQuoteField(104, TradeClass.Stock);
		/// <summary>
		/// 108, two above bid_price_7.
		/// </summary>
		public static QuoteField ask_price_7 { get; } = DataModelConstants.GetQuoteField(108, TradeClass.Stock);
		/// <summary>
		/// 112, two above bid_price_8.
		/// </summary>
		public static QuoteField ask_price_8 { get; } = DataModelConstants.GetQuoteField(112, TradeClass.Stock);
		/// <summary>
		/// 116, two above bid_price_9.
		/// </summary>
		public static QuoteField ask_price_9 { get; } = DataModelConstants.GetQuoteField(116, TradeClass.Stock);
		/// <summary>
		/// 120, two above bid_price_10.
		/// </summary>
		public static QuoteField ask_price_10 { get; } = DataModelConstants.GetQuoteField(120, TradeClass.Stock);

		/// <summary>
		/// An ask count takes the fourth id of its level, three above that level's bid price: 102 +
		/// 3 = 105 for level 6.
		/// </summary>
		public static QuoteField ask_count_6 { get; } = DataModelConstants.GetQuoteField(105, TradeClass.Stock);
		/// <summary>
		/// 109 for level 7 (106 + 3).
		/// </summary>
		public static QuoteField ask_count_7 { get; } = DataModelConstants.GetQuoteField(109, TradeClass.Stock);
		/// <summary>
		/// 113 for level 8 (110 + 3).
		/// </summary>
		public static QuoteField ask_count_8 { get; } = DataModelConstants.GetQuoteField(113, TradeClass.Stock);
		/// <summary>
		/// 117 for level 9 (114 + 3).
		/// </summary>
		public static QuoteField ask_count_9 { get; } = DataModelConstants.GetQuoteField(117, TradeClass.Stock);
		/// <summary>
		/// 121 for level 10, ending the block. The next id, 122, belongs to avg_buy_price, so an
		/// eleventh level cannot extend this pattern without reusing it.
		/// </summary>
		public static QuoteField ask_count_10 { get; } = DataModelConstants.GetQuoteField(121, TradeClass.Stock);


		#endregion

		#region   经纪席位

		/// <summary>
		/// 佣金比例有效位数5
		/// </summary>
		public static QuoteField commission_ratio { get; } = DataModelConstants.GetQuoteField(461256, TradeClass.Stock);
		/// <summary>
		/// 交易费用有效位数5
		/// </summary>

		public static QuoteField commission_difference { get; } = DataModelConstants.GetQuoteField(395720, TradeClass.Stock);

		/// <summary>
		/// 港股实时费率有效位数3
		/// </summary>

		public static QuoteField Level2commission_ratio { get; } = DataModelConstants.GetQuoteField(625318, TradeClass.Stock);


		/// <summary>
		/// 港股实时差额有效位数3
		/// </summary>

		public static QuoteField Level2commission_difference { get; } = DataModelConstants.GetQuoteField(625319, TradeClass.Stock);

		/// <summary>
		/// 市场当天费率
		/// </summary>
		public static QuoteField market_commission_ratio { get; } = DataModelConstants.GetQuoteField(1509832, TradeClass.Stock);

		/// <summary>
		/// 市场当天差额
		/// </summary>
		public static QuoteField market_commission_difference { get; } = DataModelConstants.GetQuoteField(1575368, TradeClass.Stock);

		/// <summary>
		/// 名股市盈
		/// </summary>
		public static QuoteField MGSY { get; } = DataModelConstants.GetQuoteField(3902271, TradeClass.Stock);

		#endregion

		/// <summary>
		/// 市场时区
		/// </summary>
		public static QuoteField market_time_zone { get; } = DataModelConstants.GetQuoteField(32769, TradeClass.Stock);
		/// <summary>
		/// 市场时间类型
		/// </summary>
		public static QuoteField market_time_index { get; } = DataModelConstants.GetQuoteField(32770, TradeClass.Stock);
		/// <summary>
		/// 全市场股票数目
		/// </summary>
		public static QuoteField ranking_total_count { get; } = DataModelConstants.GetQuoteField(34056, TradeClass.Stock);
		/// <summary>
		/// 个股总股本
		/// </summary>
		public static QuoteField outstanding_shares { get; } = DataModelConstants.GetQuoteField(0x197, TradeClass.Stock);
		/// <summary>
		/// 总股本
		/// </summary>
		public static QuoteField total_capital_stock { get; } = DataModelConstants.GetQuoteField(0x192, TradeClass.Stock);
		/// <summary>
		/// 归属于母公司股东权益
		/// </summary>
		public static QuoteField total_shareholders_equity { get; } = DataModelConstants.GetQuoteField(0x23F, TradeClass.Stock);
		/// <summary>
		/// 经营现金流(元)
		/// </summary>
		public static QuoteField business_volume { get; } = DataModelConstants.GetQuoteField(0x823, TradeClass.Stock);
		/// <summary>
		/// 净利润
		/// </summary>
		public static QuoteField JLR { get; } = DataModelConstants.GetQuoteField(0x26B, TradeClass.Stock);
		/// <summary>
		/// 扣非净利润
		/// </summary>
		public static QuoteField KFJLR { get; } = DataModelConstants.GetQuoteField(0x298, TradeClass.Stock);
		/// <summary>
		/// 净利润类型
		/// </summary>
		public static QuoteField JLRLX { get; } = DataModelConstants.GetQuoteField(1565, TradeClass.Stock);
		/// <summary>
		/// Looked up with 1566, the id right after JLRLX at 1565.
		/// </summary>
		public static QuoteField zxjlr { get; } = DataModelConstants.GetQuoteField(1566, TradeClass.Stock);
		/// <summary>
		/// 净利润(新)
		/// </summary>
		public static QuoteField JLR_NEW { get; } = DataModelConstants.GetQuoteField(723604, TradeClass.Stock);
		/// <summary>
		/// 静态市盈
		/// </summary>
		public static QuoteField static_market_net_profit { get; } = DataModelConstants.GetQuoteField(0x294, TradeClass.Stock);
		/// <summary>
		/// 动态市盈
		/// </summary>
		public static QuoteField dynamic_market_net_profit { get; } = DataModelConstants.GetQuoteField(0x295, TradeClass.Stock);
		/// <summary>
		/// 市盈TTM
		/// </summary>
		public static QuoteField market_total_shareholders_equity { get; } = DataModelConstants.GetQuoteField(0x296, TradeClass.Stock);
		/// <summary>
		/// 每股盈利
		/// </summary>
		public static QuoteField MGYL { get; } = DataModelConstants.GetQuoteField(0x3EA, TradeClass.Stock);
		/// <summary>
		/// 动态每股收益
		/// </summary>
		public static QuoteField dynamic_earnings_per_share { get; } = DataModelConstants.GetQuoteField(0x3EB, TradeClass.Stock);
		/// <summary>
		/// 每股净资产
		/// </summary>
		public static QuoteField net_assets_per_share { get; } = DataModelConstants.GetQuoteField(0x3ED, TradeClass.Stock);
		/// <summary>
		/// 净资产比例
		/// </summary>
		public static QuoteField JZCMG { get; } = DataModelConstants.GetQuoteField(4099487, TradeClass.Stock);
		/// <summary>
		/// 当前流通市值
		/// </summary>
		public static QuoteField market_circulation_capitalization { get; } = DataModelConstants.GetQuoteField(1330, TradeClass.Stock);
		/// <summary>
		/// 内(外)盘标志
		/// </summary>
		public static QuoteField nqmbz { get; } = DataModelConstants.GetQuoteField(0x6A5, TradeClass.Stock);
		/// <summary>
		/// 5日涨跌幅
		/// </summary>
		public static QuoteField ZHANGDIFU_5D { get; } = DataModelConstants.GetQuoteField(0xCB2, TradeClass.Stock);
		/// <summary>
		/// 10日涨跌幅
		/// </summary>
		public static QuoteField ZHANGDIFU_10D { get; } = DataModelConstants.GetQuoteField(0xCB3, TradeClass.Stock);
		/// <summary>
		/// 20日涨跌幅
		/// </summary>
		public static QuoteField ZHANGDIFU_20D { get; } = DataModelConstants.GetQuoteField(0xCB4, TradeClass.Stock);
		/// <summary>
		/// 主力开仓均价
		/// </summary>
		public static QuoteField opened_duration { get; } = DataModelConstants.GetQuoteField(0x906, TradeClass.Stock);
		/// <summary>
		/// 主力持仓天数
		/// </summary>
		public static QuoteField total_open_duration { get; } = DataModelConstants.GetQuoteField(0x907, TradeClass.Stock);
		/// <summary>
		/// 涨停买入额(元)
		/// </summary>
		public static QuoteField ZDMRJE { get; } = DataModelConstants.GetQuoteField(1380, TradeClass.Stock);
		/// <summary>
		/// Takes 1381, right after ZDMRJE at 1380. The four members on 1380 to 1383 run
		/// consecutively and are followed by rz_money (1384) and rq_money (1385).
		/// </summary>
		public static QuoteField ZDMCJE { get; } = DataModelConstants.GetQuoteField(1381, TradeClass.Stock);
		/// <summary>
		/// 1382, the third of the 1380 to 1383 run.
		/// </summary>
		public static QuoteField BDMRJE { get; } = DataModelConstants.GetQuoteField(1382, TradeClass.Stock);
		/// <summary>
		/// 1383, the last of that run and one below rz_money's 1384.
		/// </summary>
		public static QuoteField BDMCJE { get; } = DataModelConstants.GetQuoteField(1383, TradeClass.Stock);
		/// <summary>
		/// 主力净流入
		/// </summary>
		public static QuoteField BLOCK_DDE { get; } = DataModelConstants.GetQuoteField(68285, TradeClass.Stock);
		/// <summary>
		/// 主力净流入占比
		/// </summary>
		public static QuoteField BLOCK_DDE_MONEY { get; } = DataModelConstants.GetQuoteField(331073, TradeClass.Stock);

		/// <summary>
		/// Looked up with 331074, one above BLOCK_DDE_MONEY at 331073.
		/// </summary>
		public static QuoteField FREEJEZB { get; } = DataModelConstants.GetQuoteField(331074, TradeClass.Stock);

		/// <summary>
		/// 连涨幅度
		/// </summary>
		public static QuoteField HEAD_RISE_STOCK { get; } = DataModelConstants.GetQuoteField(331151, TradeClass.Stock);

		/// <summary>
		/// 总市值
		/// </summary>
		public static QuoteField market_capitalization { get; } = DataModelConstants.GetQuoteField(3541450, TradeClass.Stock);
		/// <summary>
		/// 流通市值
		/// </summary>
		public static QuoteField LTSZ { get; } = DataModelConstants.GetQuoteField(3475914, TradeClass.Stock);
		/// <summary>
		/// 服务器当前时间毫秒
		/// </summary>
		public static QuoteField ServerDelay { get; } = DataModelConstants.GetQuoteField(0x8005, TradeClass.Stock);
		/// <summary>
		/// 期货1分钟涨速
		/// </summary>
		public static QuoteField futures_rise_one_minutes { get; } = DataModelConstants.GetQuoteField(527527, TradeClass.Stock);
		/// <summary>
		/// Id 527526, one below futures_rise_one_minutes at 527527.
		/// </summary>
		public static QuoteField futures_rise_three_minutes { get; } = DataModelConstants.GetQuoteField(527526, TradeClass.Stock);
		/// <summary>
		/// Declared between the futures rise members but looked up with 3934664, an id outside
		/// their range.
		/// </summary>
		public static QuoteField BLOCK_ACCER { get; } = DataModelConstants.GetQuoteField(3934664, TradeClass.Stock);
		/// <summary>
		/// 期货10分钟涨速
		/// </summary>
		public static QuoteField futures_rise_ten_minutes { get; } = DataModelConstants.GetQuoteField(461438, TradeClass.Stock);
		/// <summary>
		/// 期货15分钟涨速
		/// </summary>
		public static QuoteField futures_rise_fifteen_minutes { get; } = DataModelConstants.GetQuoteField(461439, TradeClass.Stock);
		/// <summary>
		/// 均价(卖盘推送)？
		/// </summary>
		public static QuoteField average_price { get; } = DataModelConstants.GetQuoteField(2656718, TradeClass.Stock);
		/// <summary>
		/// 市净率
		/// </summary>
		public static QuoteField price_to_book_ratio { get; } = DataModelConstants.GetQuoteField(2947, TradeClass.Stock);
		/// <summary>
		/// 市净率2
		/// </summary>
		public static QuoteField PBRatio { get; } = DataModelConstants.GetQuoteField(723571, TradeClass.Stock);
		/// <summary>
		/// 市销率
		/// </summary>
		public static QuoteField PSalesRatio { get; } = DataModelConstants.GetQuoteField(134071, TradeClass.Stock);
		/// <summary>
		/// 振幅
		/// </summary>
		public static QuoteField amplitude { get; } = DataModelConstants.GetQuoteField(526792, TradeClass.Stock);
		/// <summary>
		/// 贷盘杠杆
		/// </summary>
		public static QuoteField DPLX { get; } = DataModelConstants.GetQuoteField(592328, TradeClass.Stock);
		/// <summary>
		/// DDE
		/// </summary>
		public static QuoteField DDE { get; } = DataModelConstants.GetQuoteField(592888, TradeClass.Stock);
		/// <summary>
		/// DDE绝对值
		/// </summary>
		public static QuoteField DDE_MONEY { get; } = DataModelConstants.GetQuoteField(592890, TradeClass.Stock);
		/// <summary>
		/// 市净率
		/// </summary>
		public static QuoteField SJL { get; } = DataModelConstants.GetQuoteField(2947, TradeClass.Stock);
		/// <summary>
		/// (标准)市盈率
		/// </summary>
		public static QuoteField PPJS { get; } = DataModelConstants.GetQuoteField(2361800, TradeClass.Stock);
		/// <summary>
		/// 动态市盈
		/// </summary>
		public static QuoteField dynamic_price_earning_ratio { get; } = DataModelConstants.GetQuoteField(625689, TradeClass.Stock);
		/// <summary>
		/// 静态市盈
		/// </summary>
		public static QuoteField JTSCSYL { get; } = DataModelConstants.GetQuoteField(625690, TradeClass.Stock);
		/// <summary>
		/// DDE决策后
		/// </summary>
		public static QuoteField DPHSL { get; } = DataModelConstants.GetQuoteField(625510, TradeClass.Stock);
		/// <summary>
		/// 市净率
		/// </summary>
		public static QuoteField market_price_to_book_ratio { get; } = DataModelConstants.GetQuoteField(625736, TradeClass.Stock);
		/// <summary>
		/// 每笔手
		/// </summary>
		public static QuoteField MEIBISHOU { get; } = DataModelConstants.GetQuoteField(1640904, TradeClass.Stock);
		/// <summary>
		/// 量比
		/// </summary>
		public static QuoteField volume_ratio { get; } = DataModelConstants.GetQuoteField(1771976, TradeClass.Stock);
		/// <summary>
		/// (非标准)市盈率
		/// </summary>
		public static QuoteField price_to_earning_ratio { get; } = DataModelConstants.GetQuoteField(2034120, TradeClass.Stock);
		/// <summary>
		/// 市盈率(2015新规)
		/// </summary>
		public static QuoteField price_to_earning_ratio_new { get; } = DataModelConstants.GetQuoteField(2942, TradeClass.Stock);
		/// <summary>
		/// 买卖金额差
		/// </summary>
		public static QuoteField MBJE { get; } = DataModelConstants.GetQuoteField(2427336, TradeClass.Stock);
		/// <summary>
		/// 历史换手
		/// </summary>
		public static QuoteField HIS_HUANSHOU { get; } = DataModelConstants.GetQuoteField(7997896, TradeClass.Stock);
		/// <summary>
		/// 注意力指数
		/// </summary>
		public static QuoteField ZYLTGB { get; } = DataModelConstants.GetQuoteField(0x17C, TradeClass.Stock);
		/// <summary>
		/// 资产占比
		/// </summary>
		public static QuoteField ZCZJ { get; } = DataModelConstants.GetQuoteField(0x21F, TradeClass.Stock);
		/// <summary>
		/// 负债合计(元)
		/// </summary>
		public static QuoteField FZHJ { get; } = DataModelConstants.GetQuoteField(0x239, TradeClass.Stock);
		/// <summary>
		/// 未分配利润(元)
		/// </summary>
		public static QuoteField WFPLR { get; } = DataModelConstants.GetQuoteField(0x23E, TradeClass.Stock);
		/// <summary>
		/// 公积金
		/// </summary>
		public static QuoteField GJJ { get; } = DataModelConstants.GetQuoteField(0x251, TradeClass.Stock);
		/// <summary>
		/// 主营业务收入(元)
		/// </summary>
		public static QuoteField ZYYWSR { get; } = DataModelConstants.GetQuoteField(0x25A, TradeClass.Stock);
		/// <summary>
		/// 主营业务利润(元)
		/// </summary>
		public static QuoteField ZYYWLR { get; } = DataModelConstants.GetQuoteField(0x25D, TradeClass.Stock);
		/// <summary>
		/// 基金经理净购买
		/// </summary>
		public static QuoteField JYJE { get; } = DataModelConstants.GetQuoteField(0x393, TradeClass.Stock);
		/// <summary>
		/// 股东数(户)
		/// </summary>
		public static QuoteField GDZS { get; } = DataModelConstants.GetQuoteField(0x686, TradeClass.Stock);
		/// <summary>
		/// 每股未分配利润(元)
		/// </summary>
		public static QuoteField MGWFPLR { get; } = DataModelConstants.GetQuoteField(0xAB4, TradeClass.Stock);
		/// <summary>
		/// 净利润增长率
		/// </summary>
		public static QuoteField JLRZZL { get; } = DataModelConstants.GetQuoteField(134141, TradeClass.Stock);
		/// <summary>
		/// 营业总收入
		/// </summary>
		public static QuoteField business_total { get; } = DataModelConstants.GetQuoteField(2084, TradeClass.Stock);
		/// <summary>
		/// 总资产增长率
		/// </summary>
		public static QuoteField ZYZZL { get; } = DataModelConstants.GetQuoteField(134143, TradeClass.Stock);
		/// <summary>
		/// 人均持股
		/// </summary>
		public static QuoteField HLZ { get; } = DataModelConstants.GetQuoteField(1345997, TradeClass.Stock);
		/// <summary>
		/// 营业收入
		/// </summary>
		public static QuoteField YYZSR { get; } = DataModelConstants.GetQuoteField(2084, TradeClass.Stock);
		/// <summary>
		/// 每股公积金
		/// </summary>
		public static QuoteField MGGJJ { get; } = DataModelConstants.GetQuoteField(625362, TradeClass.Stock);
		/// <summary>
		/// 近三年平均ROE
		/// </summary>
		public static QuoteField JTPE { get; } = DataModelConstants.GetQuoteField(134152, TradeClass.Stock);
		/// <summary>
		/// 财务更新时间
		/// </summary>
		public static QuoteField CWGXSJ { get; } = DataModelConstants.GetQuoteField(625640, TradeClass.Stock);
		/// <summary>
		/// 流动负债/总负债
		/// </summary>
		public static QuoteField ZCFZBL { get; } = DataModelConstants.GetQuoteField(2034121, TradeClass.Stock);
		/// <summary>
		/// ROIC
		/// </summary>
		public static QuoteField RJCGS { get; } = DataModelConstants.GetQuoteField(2525656, TradeClass.Stock);
		/// <summary>
		/// 行业发行市盈率
		/// </summary>
		public static QuoteField YEARJLR { get; } = DataModelConstants.GetQuoteField(283243, TradeClass.Stock);
		/// <summary>
		/// 总股本
		/// </summary>
		public static QuoteField ZGB { get; } = DataModelConstants.GetQuoteField(0x192, TradeClass.Stock);



		/// <summary>
		/// 数据期权供应商，流通股(亿股)。当证券在25期权、复权报价表下，为流通股，在期权Delta相关表下，为流通比
		/// </summary>
		public static QuoteField CDR_LTG { get; } = DataModelConstants.GetQuoteField(134159, TradeClass.Stock);

		/// <summary>
		/// 数据期权供应商，换股比例(1CDR=多少基础股)
		/// </summary>
		public static QuoteField CDR_HGBL { get; } = DataModelConstants.GetQuoteField(134160, TradeClass.Stock);
		/// <summary>
		/// 数据期权供应商，流通比(在25期权、复权报价表下，为流通比，在期权Delta相关表下，为流通股(亿股)
		/// </summary>
		public static QuoteField CDR_LTBH { get; } = DataModelConstants.GetQuoteField(0x126, TradeClass.Stock);
		/// <summary>
		/// 数据期权供应商，溢价率
		/// </summary>
		public static QuoteField CDR_YJL { get; } = DataModelConstants.GetQuoteField(134162, TradeClass.Stock);
		/// <summary>
		/// 数据期权供应商，相关证券涨跌幅
		/// </summary>
		public static QuoteField CDR_ZQZHJS { get; } = DataModelConstants.GetQuoteField(0x127, TradeClass.Stock);
		/// <summary>
		/// Id 0x3D7, which is 983, two above exchange_rate's 981. It is declared between two CDR_
		/// members whose ids are 0x127 and 0x128.
		/// </summary>
		public static QuoteField YBTRMB { get; } = DataModelConstants.GetQuoteField(0x3D7, TradeClass.Stock);
		/// <summary>
		/// 数据期权供应商，交叉证券涨跌幅
		/// </summary>
		public static QuoteField CDR_JCZQZHJS { get; } = DataModelConstants.GetQuoteField(0x128, TradeClass.Stock);

		/// <summary>
		/// 基差
		/// </summary>
		public static QuoteField futures_base_diff = DataModelConstants.GetQuoteField(901023, TradeClass.Stock);
		/// <summary>
		/// 现货
		/// </summary>
		public static QuoteField futures_spot_price = DataModelConstants.GetQuoteField(901024, TradeClass.Stock);

		/// <summary>
		/// 指数涨跌家数
		/// </summary>
		public static QuoteField IndexRiseFall { get; } = DataModelConstants.GetQuoteField(133722, TradeClass.Stock);
		/// <summary>
		///  行业/板块涨跌家数
		/// </summary>
		public static QuoteField IndustryRiseFall { get; } = DataModelConstants.GetQuoteField(133723, TradeClass.Stock);

		/// <summary>
		/// 去庄相成交量
		/// </summary>
		public static QuoteField QZXCJL { get; } = DataModelConstants.GetQuoteField(0x4A, TradeClass.Stock);
		/// <summary>
		/// 去庄相成交占比
		/// </summary>
		public static QuoteField QZXCCBHL { get; } = DataModelConstants.GetQuoteField(0x4B, TradeClass.Stock);


		/// <summary>
		/// TAS成交量
		/// </summary>
		public static QuoteField TASVolume { get; } = new QuoteField(0x4A, "TAS成交", FieldDataType.String, TradeClass.Stock);


		#region 实体榜单
		/// <summary>
		/// Each bid_count_diff_n uses 6000100 + n, so level 1 is 6000101 and level 10 is 6000110.
		/// </summary>
		public static QuoteField bid_count_diff_1 { get; } = DataModelConstants.GetQuoteField(6000101, TradeClass.Stock);
		/// <summary>
		/// 6000100 + 2.
		/// </summary>
		public static QuoteField bid_count_diff_2 { get; } = DataModelConstants.GetQuoteField(6000102, TradeClass.Stock);
		/// <summary>
		/// 6000100 + 3.
		/// </summary>
		public static QuoteField bid_count_diff_3 { get; } = DataModelConstants.GetQuoteField(6000103, TradeClass.Stock);
		/// <summary>
		/// 6000100 + 4.
		/// </summary>
		public static QuoteField bid_count_diff_4 { get; } = DataModelConstants.GetQuoteField(6000104, TradeClass.Stock);
		/// <summary>
		/// 6000100 + 5.
		/// </summary>
		public static QuoteField bid_count_diff_5 { get; } = DataModelConstants.GetQuoteField(6000105, TradeClass.Stock);
		/// <summary>
		/// 6000100 + 6.
		/// </summary>
		public static QuoteField bid_count_diff_6 { get; } = DataModelConstants.GetQuoteField(6000106, TradeClass.Stock);
		/// <summary>
		/// 6000100 + 7.
		/// </summary>
		public static QuoteField bid_count_diff_7 { get; } = DataModelConstants.GetQuoteField(6000107, TradeClass.Stock);
		/// <summary>
		/// 6000100 + 8.
		/// </summary>
		public static QuoteField bid_count_diff_8 { get; } = DataModelConstants.GetQuoteField(6000108, TradeClass.Stock);
		/// <summary>
		/// 6000100 + 9.
		/// </summary>
		public static QuoteField bid_count_diff_9 { get; } = DataModelConstants.GetQuoteField(6000109, TradeClass.Stock);
		/// <summary>
		/// 6000110, the last bid level. The ask run starts at the very next id.
		/// </summary>
		public static QuoteField bid_count_diff_10 { get; } = DataModelConstants.GetQuoteField(6000110, TradeClass.Stock);


		/// <summary>
		/// The ask differences continue the same run. Each ask_count_diff_n uses 6000110 + n, so
		/// level 1 is 6000111, directly after bid level 10.
		/// </summary>
		public static QuoteField ask_count_diff_1 { get; } = DataModelConstants.GetQuoteField(6000111, TradeClass.Stock);
		/// <summary>
		/// 6000110 + 2.
		/// </summary>
		public static QuoteField ask_count_diff_2 { get; } = DataModelConstants.GetQuoteField(6000112, TradeClass.Stock);
		/// <summary>
		/// 6000110 + 3.
		/// </summary>
		public static QuoteField ask_count_diff_3 { get; } = DataModelConstants.GetQuoteField(6000113, TradeClass.Stock);
		/// <summary>
		/// 6000110 + 4.
		/// </summary>
		public static QuoteField ask_count_diff_4 { get; } = DataModelConstants.GetQuoteField(6000114, TradeClass.Stock);
		/// <summary>
		/// 6000110 + 5.
		/// </summary>
		public static QuoteField ask_count_diff_5 { get; } = DataModelConstants.GetQuoteField(6000115, TradeClass.Stock);
		/// <summary>
		/// 6000110 + 6.
		/// </summary>
		public static QuoteField ask_count_diff_6 { get; } = DataModelConstants.GetQuoteField(6000116, TradeClass.Stock);
		/// <summary>
		/// 6000110 + 7.
		/// </summary>
		public static QuoteField ask_count_diff_7 { get; } = DataModelConstants.GetQuoteField(6000117, TradeClass.Stock);
		/// <summary>
		/// 6000110 + 8.
		/// </summary>
		public static QuoteField ask_count_diff_8 { get; } = DataModelConstants.GetQuoteField(6000118, TradeClass.Stock);
		/// <summary>
		/// 6000110 + 9.
		/// </summary>
		public static QuoteField ask_count_diff_9 { get; } = DataModelConstants.GetQuoteField(6000119, TradeClass.Stock);
		/// <summary>
		/// 6000120, ending the twenty-id run of 6000101 to 6000120.
		/// </summary>
		public static QuoteField ask_count_diff_10 { get; } = DataModelConstants.GetQuoteField(6000120, TradeClass.Stock);

		#endregion

		#region 交易回溯状态
		/// <summary>
		/// Built directly with the display name 状态 and FieldDataType.String instead of a
		/// GetQuoteField lookup. Its id, 6000220, lies outside the 6000101 to 6000120 run above.
		/// </summary>
		public static QuoteField PanHouTransferState { get; } = new QuoteField(6000220, "状态", FieldDataType.String, TradeClass.Stock);
		#endregion

		/// <summary>
		/// 订单头1 多笔合并订单拆分
		/// </summary>

		public static QuoteField NOrderHeader_item { get; } = DataModelConstants.GetQuoteField(53, TradeClass.Stock);
		/// <summary>
		/// 指数期货均价
		/// </summary>
		public static QuoteField index_futures_average { get; } = DataModelConstants.GetQuoteField(54, TradeClass.Stock);

		/// <summary>
		/// Same id, 54, as index_futures_average just above, so both names resolve through one
		/// lookup key.
		/// </summary>
		public static QuoteField deal_average { get; } = DataModelConstants.GetQuoteField(54, TradeClass.Stock);

		/// <summary>
		/// 今结算价
		/// </summary>
		public static QuoteField settlement_price { get; } = DataModelConstants.GetQuoteField(72, TradeClass.Stock);
		/// <summary>
		/// 昨仓
		/// </summary>
		public static QuoteField pre_posistion { get; } = DataModelConstants.GetQuoteField(73, TradeClass.Stock);
		/// <summary>
		/// 增仓
		/// </summary>
		public static QuoteField position_increase { get; } = DataModelConstants.GetQuoteField(71, TradeClass.Stock);
		/// <summary>
		/// 正增仓，负减仓
		/// </summary>
		public static QuoteField position { get; } = DataModelConstants.GetQuoteField(65, TradeClass.Stock);




		//多笔合并订单拆分   序列号 800代表第１笔，801代表第２笔，799代表截止到前１笔统计数据，798代表截止到前２笔统计..    在结束头后有效
		public static QuoteField total_count { get; } = DataModelConstants.GetQuoteField(34056, TradeClass.Stock);

		//涨跌幅1入选后三天收盘涨幅
		public static QuoteField ZDMR { get; } = DataModelConstants.GetQuoteField(1340, TradeClass.Stock);
		//涨跌幅1入选后三天收盘跌幅
		public static QuoteField ZDMC { get; } = DataModelConstants.GetQuoteField(1342, TradeClass.Stock);
		//涨跌幅1入选前三天收盘涨幅
		public static QuoteField BDMR { get; } = DataModelConstants.GetQuoteField(1344, TradeClass.Stock);
		//涨跌幅1入选前三天收盘跌幅
		public static QuoteField BDMC { get; } = DataModelConstants.GetQuoteField(1346, TradeClass.Stock);

		//收盘之后(15:01以后)交易和推送的报价截止15:30(针对部分股票交易截止到15:15)
		public static QuoteField separator { get; } = DataModelConstants.GetQuoteField(0x007A1200, TradeClass.Stock);

		/// <summary>
		/// CDR，收盘价
		/// </summary>
		public static QuoteField CDR_ZGSPJ { get; } = DataModelConstants.GetQuoteField(0x50, TradeClass.Stock);
		/// <summary>
		/// 预警类型--按位定义
		/// </summary>
		public static QuoteField YJLX { get; } = DataModelConstants.GetQuoteField(0x50, TradeClass.Stock);


		/// <summary>
		/// 均净值
		/// </summary>
		public static QuoteField JJJZ { get; } = DataModelConstants.GetQuoteField(3397, TradeClass.Stock);

		/// <summary>
		/// ETF溢价
		/// </summary>
		public static QuoteField ETFYJ { get; } = DataModelConstants.GetQuoteField(0xCE8, TradeClass.Stock);
		/// <summary>
		/// ETF溢价率
		/// </summary>
		public static QuoteField ETFYJL { get; } = DataModelConstants.GetQuoteField(0xCE9, TradeClass.Stock);
		/// <summary>
		/// ETF净值 折算净值
		/// </summary>
		public static QuoteField ETFZSJZ { get; } = DataModelConstants.GetQuoteField(0xCE6, TradeClass.Stock);
		/// <summary>
		/// ETF净值 净值增长率
		/// </summary>
		public static QuoteField ETFJZZD { get; } = DataModelConstants.GetQuoteField(0xCEA, TradeClass.Stock);
		/// <summary>
		/// ETF净值 净值增长率
		/// </summary>
		public static QuoteField ETFJZZDF { get; } = DataModelConstants.GetQuoteField(0xCE7, TradeClass.Stock);
		/// <summary>
		/// 互动收益率
		/// </summary>
		public static QuoteField HQSYL2 { get; } = DataModelConstants.GetQuoteField(0x51, TradeClass.Stock);
		/// <summary>
		/// 请求时间
		/// </summary>
		public static QuoteField REQUESTTime { get; } = DataModelConstants.GetQuoteField(0x52, TradeClass.Stock);

		/// <summary>
		/// 流通股本
		/// </summary>
		public static QuoteField CAPITAL { get; } = DataModelConstants.GetQuoteField(0x9b0, TradeClass.Stock);
		/// <summary>
		/// 0x9AF, which is 2479, one below CAPITAL at 0x9b0 (2480).
		/// </summary>
		public static QuoteField TOTALCAPITAL { get; } = DataModelConstants.GetQuoteField(0x9AF, TradeClass.Stock);



		/// <summary>
		/// 新版-SACH-定盘之差--独有
		/// </summary>
		public static QuoteField DPCHZJ { get; } = DataModelConstants.GetQuoteField(396188, TradeClass.Stock);
		/// <summary>
		/// 新版-SACH-定盘对冲资金--独有
		/// </summary>
		public static QuoteField DPDHZJ { get; } = DataModelConstants.GetQuoteField(396189, TradeClass.Stock);




		/// <summary>
		/// 互动收益率
		/// </summary>
		public static QuoteField HQSYL { get; } = DataModelConstants.GetQuoteField(0x5B, TradeClass.Stock);
		/// <summary>
		/// 配售率
		/// </summary>
		public static QuoteField PXL { get; } = DataModelConstants.GetQuoteField(0x1CF, TradeClass.Stock);
		/// <summary>
		/// 中签率
		/// </summary>
		public static QuoteField ZZBL { get; } = DataModelConstants.GetQuoteField(0x1CC, TradeClass.Stock);
		/// <summary>
		/// 发行价(元)
		/// </summary>
		public static QuoteField PGJ { get; } = DataModelConstants.GetQuoteField(0x1C8, TradeClass.Stock);
		/// <summary>
		/// 配股比例
		/// </summary>
		public static QuoteField PGBL { get; } = DataModelConstants.GetQuoteField(0x1C7, TradeClass.Stock);
		/// <summary>
		/// 送股比例
		/// </summary>
		public static QuoteField SGBL { get; } = DataModelConstants.GetQuoteField(0x1C6, TradeClass.Stock);
		/// <summary>
		/// 权息说明
		/// </summary>
		public static QuoteField QXSM { get; } = DataModelConstants.GetQuoteField(0x1D7, TradeClass.Stock);
		/// <summary>
		/// 当期流通股
		/// </summary>
		public static QuoteField DQLTG { get; } = DataModelConstants.GetQuoteField(2097453, TradeClass.Stock);
		/// <summary>
		/// 定期流通股(股)
		/// </summary>
		public static QuoteField DQLTG2 { get; } = DataModelConstants.GetQuoteField(0x383, TradeClass.Stock);
		/// <summary>
		/// 定期流通股(股)
		/// </summary>
		public static QuoteField DQLTG3 { get; } = DataModelConstants.GetQuoteField(0x384, TradeClass.Stock);
		/// <summary>
		/// 交易货币单位
		/// </summary>
		public static QuoteField JYHBDW { get; } = DataModelConstants.GetQuoteField(2012, TradeClass.Stock);
		/// <summary>
		/// 财务更新时间
		/// </summary>
		public static QuoteField AGGLZT { get; } = DataModelConstants.GetQuoteField(789140, TradeClass.Stock);
		/// <summary>
		/// Looked up with 461346, declared between AGGLZT (789140) and static_price_earnings
		/// (2946).
		/// </summary>
		public static QuoteField NCZJ { get; } = DataModelConstants.GetQuoteField(461346, TradeClass.Stock);

		/// <summary>
		/// 静态市盈率
		/// </summary>
		public static QuoteField static_price_earnings { get; } = DataModelConstants.GetQuoteField(2946, TradeClass.Stock);

		/// <summary>
		/// 市盈率(TTM)
		/// </summary>
		public static QuoteField price_earnings_ttm { get; } = DataModelConstants.GetQuoteField(3153, TradeClass.Stock);
		/// <summary>
		/// 净资产收益
		/// </summary>
		public static QuoteField ROE { get; } = DataModelConstants.GetQuoteField(1015, TradeClass.Stock);
		/// <summary>
		/// 股息率(%)
		/// </summary>
		public static QuoteField DividendRate { get; } = DataModelConstants.GetQuoteField(199427, TradeClass.Stock);
		/// <summary>
		/// 每股现金流
		/// </summary>
		public static QuoteField MGXJL { get; } = DataModelConstants.GetQuoteField(9990, TradeClass.Stock);
		/// <summary>
		/// 股东权益比
		/// </summary>
		public static QuoteField GDRSBHL { get; } = DataModelConstants.GetQuoteField(9991, TradeClass.Stock);

		/// <summary>
		/// 投资现金流净额
		/// </summary>
		public static QuoteField TZXJLJE { get; } = DataModelConstants.GetQuoteField(0x39E, TradeClass.Stock);
		/// <summary>
		/// 筹资现金流净额
		/// </summary>
		public static QuoteField CZXJLJE { get; } = DataModelConstants.GetQuoteField(0x3AC, TradeClass.Stock);


		/// <summary>
		/// 营业利润增长率
		/// </summary>
		public static QuoteField YYLRZZL { get; } = DataModelConstants.GetQuoteField(9992, TradeClass.Stock);

		/// <summary>
		/// 股票涨停标志       1:涨停开板       2:十字开盘       3:一字开盘       4:涨停重新封板      5:臻知              0值 代表普通
		/// </summary>
		public static QuoteField RiseLimitState { get; } = DataModelConstants.GetQuoteField(330329, TradeClass.Stock);
		/// <summary>
		/// 股票涨停类型        1：早盘一字               2：中场一字              3：收盘一字              4：早盘换手板              5：中盘换手板              6：收盘换手板             0值代表尚未涨停
		/// </summary>
		public static QuoteField RiseLimitType { get; } = DataModelConstants.GetQuoteField(330325, TradeClass.Stock);

		/// <summary>
		/// 存托凭证占比
		/// </summary>
		public static QuoteField CunTuoRatio { get; } = DataModelConstants.GetQuoteField(1214, TradeClass.Stock);
		/// <summary>
		/// 实时涨幅   未开板和开板后的不等价的首版的区间涨幅==新的1 或者4
		/// </summary>
		public static QuoteField TodayHighestPercentage { get; } = DataModelConstants.GetQuoteField(330236, TradeClass.Stock);
		/// <summary>
		/// 实时涨幅   未开板和开板后的不等价的开板区间涨幅==新的2 或者5
		/// </summary>
		public static QuoteField TodayHighestPercentageDifference { get; } = DataModelConstants.GetQuoteField(330237, TradeClass.Stock);


		/// <summary>
		/// 自由自造的主营指标 已经预制
		/// </summary>
		public static QuoteField ZYZB { get; } = DataModelConstants.GetQuoteField(8000001, TradeClass.Stock);
		/// <summary>
		/// 自由自造的利润表 已经预制
		/// </summary>
		public static QuoteField LRB { get; } = DataModelConstants.GetQuoteField(8000002, TradeClass.Stock);
		/// <summary>
		/// 自由自造的资产负债表 已经预制
		/// </summary>
		public static QuoteField ZCFZB { get; } = DataModelConstants.GetQuoteField(8000003, TradeClass.Stock);
		/// <summary>
		/// 自由自造的现金流量表 已经预制
		/// </summary>
		public static QuoteField XJLLB { get; } = DataModelConstants.GetQuoteField(8000004, TradeClass.Stock);
		/// <summary>
		/// 自由自造的公司基本信息 已经预制
		/// </summary>
		public static QuoteField GSJBXX { get; } = DataModelConstants.GetQuoteField(8000005, TradeClass.Stock);
		/// <summary>
		/// 市值波动
		/// </summary>
		public static QuoteField SZBBD { get; } = DataModelConstants.GetQuoteField(8000006, TradeClass.Stock);
		/// <summary>
		/// 投票权差异
		/// </summary>
		public static QuoteField DefineVoteRightDiff { get; } = DataModelConstants.GetQuoteField(8000007, TradeClass.Stock);
		/// <summary>
		/// 是否中概股
		/// </summary>
		public static QuoteField DefineIsReg { get; } = DataModelConstants.GetQuoteField(8000008, TradeClass.Stock);
		/// <summary>
		/// 资费
		/// </summary>
		public static QuoteField Interest { get; } = DataModelConstants.GetQuoteField(0x52A, TradeClass.Stock);

		/// <summary>
		/// 毛利润，=)营业收入-营业成本
		/// </summary>
		public static QuoteField Income { get; } = DataModelConstants.GetQuoteField(428494, TradeClass.Stock);

		/// <summary>
		/// 自由自造的全价  已经预制
		/// </summary>
		public static QuoteField FullPrice { get; } = DataModelConstants.GetQuoteField(1214933, TradeClass.Stock);

		/// <summary>
		/// Id 1673690. It is declared just above BoldFieldList but is not one of that list's
		/// entries, so IsValid does not filter it through the list check.
		/// </summary>
		public static QuoteField ZZGZ { get; } = DataModelConstants.GetQuoteField(1673690, TradeClass.Stock);

		/// <summary>
		/// Holds the five fields looked up with ids 8000001 to 8000005 (ZYZB, LRB, ZCFZB, XJLLB,
		/// GSJBXX), and IsValid rejects anything in it. This initializer comes after those five
		/// property initializers in the text, so it runs after them and captures real values. Moved
		/// above them, it would capture their unset backing fields, which are null. It is a public
		/// field holding a List, so any code can add or remove entries and change what IsValid
		/// rejects.
		/// </summary>
		public static List<QuoteField> BoldFieldList = new List<QuoteField>() { QuoteFields.ZYZB, QuoteFields.LRB, QuoteFields.ZCFZB, QuoteFields.XJLLB, QuoteFields.GSJBXX };

		/// <summary>
		/// （现金分股比例）（每10股派X股）分拆分股比例
		/// </summary>
		public static QuoteField FXSGB { get; } = DataModelConstants.GetQuoteField(0xB8, TradeClass.Stock);
		/// <summary>
		/// 现金分红派X 分红比例
		/// </summary>
		public static QuoteField SCFC { get; } = DataModelConstants.GetQuoteField(0xA0, TradeClass.Stock);

		/// <summary>
		/// 做市商数量
		/// </summary>
		public static QuoteField ZSSSL { get; } = new QuoteField(0xC3, "做市商数量", FieldDataType.String, TradeClass.Stock);


		/// <summary>
		/// 证券级别
		/// </summary>
		public static QuoteField ZQJB { get; } = DataModelConstants.GetQuoteField(0x64, TradeClass.Stock);


		/// <summary>
		/// 融资融券标的
		/// </summary>
		public static QuoteField ZRZT { get; } = DataModelConstants.GetQuoteField(0x59, TradeClass.Stock);
		/// <summary>
		/// 数据供应商，换股比率
		/// </summary>
		public static QuoteField HBZL { get; } = DataModelConstants.GetQuoteField(0x58, TradeClass.Stock);
		/// <summary>
		/// 数据供应商，汇率
		/// </summary>
		public static QuoteField HYZL { get; } = DataModelConstants.GetQuoteField(0x57, TradeClass.Stock);
		/// <summary>
		/// 停牌竞价时间--数据类型是DATEHMSF--交易品种07
		/// </summary>
		public static QuoteField TPBZ { get; } = DataModelConstants.GetQuoteField(0x80, TradeClass.Stock);
		/// <summary>
		/// 派息高送转--按位标志，现金每股--浮点数。
		/// </summary>
		public static QuoteField PMGXL { get; } = DataModelConstants.GetQuoteField(0x82, TradeClass.Stock);
		/// <summary>
		/// 登记日
		/// </summary>
		public static QuoteField QXR { get; } = DataModelConstants.GetQuoteField(0x9E, TradeClass.Stock);


		/// <summary>
		/// 上年每股收益
		/// </summary>
		public static QuoteField SNMGSY { get; } = new QuoteField(0xB9, "上年每股收益", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// Built directly as 涨跌2 with FieldDataType.String on id 196. The surrounding lookups use
		/// hex ids, but this one is written in decimal.
		/// </summary>
		public static QuoteField ZD2 { get; } = new QuoteField(196, "涨跌2", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// 沪深股通的垮年判断
		/// </summary>
		public static QuoteField LKYY { get; } = DataModelConstants.GetQuoteField(0xDBBA0, TradeClass.Stock);

		/// <summary>
		/// 0xDBBA4 is 900004. The 0xDBBxx ids in this area share a decimal range with the 9000xx
		/// ids nearby: 0xDBBA0, used by LKYY just above, is exactly 900000.
		/// </summary>
		public static QuoteField security_selection { get; } = DataModelConstants.GetQuoteField(0xDBBA4, TradeClass.Stock);
		/// <summary>
		/// 0xDBBA5, which is 900005, the next id after security_selection.
		/// </summary>
		public static QuoteField selection_winrate { get; } = DataModelConstants.GetQuoteField(0xDBBA5, TradeClass.Stock);

		/// <summary>
		/// Decimal 900010 falls in the same range as the 0xDBBxx ids (0xDBBA0 = 900000), so a new
		/// id here must be checked in both notations to avoid reuse.
		/// </summary>
		public static QuoteField AI_Similiarty { get; } = DataModelConstants.GetQuoteField(900010, TradeClass.Stock);//昨日全天相关性
		/// <summary>
		/// 900011, the next id after AI_Similiarty.
		/// </summary>
		public static QuoteField AISimiliartyIsOverlap { get; } = DataModelConstants.GetQuoteField(900011, TradeClass.Stock);//标的重选判定
		/// <summary>
		/// 900012; TradeState below takes 900013.
		/// </summary>
		public static QuoteField IsEarning { get; } = DataModelConstants.GetQuoteField(900012, TradeClass.Stock);//是否盈利
		/// <summary>
		/// 0xDBBAE is 900014, one above TradeState's 900013 declared below. The hex and decimal ids
		/// interleave in a single sequence.
		/// </summary>
		public static QuoteField IsEarningCYB { get; } = DataModelConstants.GetQuoteField(0xDBBAE, TradeClass.Stock); //是否盈利 双创板

		/// <summary>
		/// Trade state (0xDBBAD = 900013), worked out locally from stop_brand.
		/// </summary>
		public static QuoteField TradeState { get; } = DataModelConstants.GetQuoteField(900013, TradeClass.Stock);

		/// <summary>
		/// From here to UsaTime, the fields are built directly with Chinese display names and
		/// FieldDataType.String on consecutive ids 900016 to 900020. As new instances they carry
		/// the names given here, not whatever a lookup would supply.
		/// </summary>
		public static QuoteField USaBeforeRiseAmount { get; } = new QuoteField(900016, "竞盘涨跌额", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900017, named 竞盘涨幅.
		/// </summary>
		public static QuoteField USaBeforeRisePercentage { get; } = new QuoteField(900017, "竞盘涨幅", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900018, named 竞证涨跌额.
		/// </summary>
		public static QuoteField UsaAfterRiseAmount { get; } = new QuoteField(900018, "竞证涨跌额", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900019, named 竞证涨幅.
		/// </summary>
		public static QuoteField UsaAfterRisePercentage { get; } = new QuoteField(900019, "竞证涨幅", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900020 closes the run of five directly built fields.
		/// </summary>
		public static QuoteField UsaTime { get; } = new QuoteField(900020, "竞证过程耗费时长", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// Built directly on 900025. Its neighbours 0xDBBB7 (900023) and 0xDBBB8 (900024) are
		/// declared further down as IsXieYi and IsReg.
		/// </summary>
		public static QuoteField Attention { get; } = new QuoteField(900025, "", FieldDataType.String, TradeClass.Stock);


		/// <summary>
		/// 0xDBBBC is 900028. The three ETF_ fields use 900026 to 900028 but are declared out of
		/// numeric order.
		/// </summary>
		public static QuoteField ETF_CYL { get; } = new QuoteField(0xDBBBC, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBBA, which is 900026, the lowest of the three ETF_ ids.
		/// </summary>
		public static QuoteField ETF_CYSZ { get; } = new QuoteField(0xDBBBA, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBBB, which is 900027.
		/// </summary>
		public static QuoteField ETF_ZJZ { get; } = new QuoteField(0xDBBBB, "", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// 0xDBBBF (900031) starts a run of directly built String fields that climbs one id at a
		/// time: STATUS 900032, TYPE 900033, FLOAT_CAP 900034, TURN_OVER_RATE 900035.
		/// </summary>
		public static QuoteField REASON { get; } = new QuoteField(0xDBBBF, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBC0, which is 900032.
		/// </summary>
		public static QuoteField STATUS { get; } = new QuoteField(0xDBBC0, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBC1, which is 900033.
		/// </summary>
		public static QuoteField TYPE { get; } = new QuoteField(0xDBBC1, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBC2, which is 900034.
		/// </summary>
		public static QuoteField FLOAT_CAP { get; } = new QuoteField(0xDBBC2, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBC3, which is 900035, the base that the DATE ids below count from.
		/// </summary>
		public static QuoteField TURN_OVER_RATE { get; } = new QuoteField(0xDBBC3, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// Uses decimal 592550 rather than continuing the hex run. DATE2 to DATE22 pick the run up
		/// again at 0xDBBC5.
		/// </summary>
		public static QuoteField DATE1 { get; } = new QuoteField(592550, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// For n from 2 to 22, DATEn uses 0xDBBC3 + n, which in decimal is 900035 + n, so DATE2 is
		/// 0xDBBC5 (900037).
		/// </summary>
		public static QuoteField DATE2 { get; } = new QuoteField(0xDBBC5, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBC6, which is 900038.
		/// </summary>
		public static QuoteField DATE3 { get; } = new QuoteField(0xDBBC6, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBC7, which is 900039.
		/// </summary>
		public static QuoteField DATE4 { get; } = new QuoteField(0xDBBC7, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBC8, which is 900040.
		/// </summary>
		public static QuoteField DATE5 { get; } = new QuoteField(0xDBBC8, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBC9, which is 900041.
		/// </summary>
		public static QuoteField DATE6 { get; } = new QuoteField(0xDBBC9, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBCA, which is 900042.
		/// </summary>
		public static QuoteField DATE7 { get; } = new QuoteField(0xDBBCA, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBCB, which is 900043.
		/// </summary>
		public static QuoteField DATE8 { get; } = new QuoteField(0xDBBCB, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBCC, which is 900044.
		/// </summary>
		public static QuoteField DATE9 { get; } = new QuoteField(0xDBBCC, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBCD, which is 900045.
		/// </summary>
		public static QuoteField DATE10 { get; } = new QuoteField(0xDBBCD, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBCE, which is 900046.
		/// </summary>
		public static QuoteField DATE11 { get; } = new QuoteField(0xDBBCE, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBCF, which is 900047.
		/// </summary>
		public static QuoteField DATE12 { get; } = new QuoteField(0xDBBCF, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD0, which is 900048.
		/// </summary>
		public static QuoteField DATE13 { get; } = new QuoteField(0xDBBD0, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD1, which is 900049.
		/// </summary>
		public static QuoteField DATE14 { get; } = new QuoteField(0xDBBD1, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD2, which is 900050.
		/// </summary>
		public static QuoteField DATE15 { get; } = new QuoteField(0xDBBD2, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD3, which is 900051.
		/// </summary>
		public static QuoteField DATE16 { get; } = new QuoteField(0xDBBD3, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD4, which is 900052.
		/// </summary>
		public static QuoteField DATE17 { get; } = new QuoteField(0xDBBD4, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD5, which is 900053.
		/// </summary>
		public static QuoteField DATE18 { get; } = new QuoteField(0xDBBD5, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD6, which is 900054.
		/// </summary>
		public static QuoteField DATE19 { get; } = new QuoteField(0xDBBD6, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD7, which is 900055.
		/// </summary>
		public static QuoteField DATE20 { get; } = new QuoteField(0xDBBD7, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBD8, which is 900056.
		/// </summary>
		public static QuoteField DATE21 { get; } = new QuoteField(0xDBBD8, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// DATE22 at 0xDBBD9 (900057) ends the run: 0xDBBC3 + 22. BELONGSINDUSTRY continues at the
		/// next id.
		/// </summary>
		public static QuoteField DATE22 { get; } = new QuoteField(0xDBBD9, "", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// 0xDBBDA (900058) follows DATE22 directly. The eight members here run one id each up to
		/// 0xDBBE1 (900065).
		/// </summary>
		public static QuoteField BELONGSINDUSTRY { get; } = new QuoteField(0xDBBDA, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBDB, which is 900059.
		/// </summary>
		public static QuoteField OPENBOARDNUM { get; } = new QuoteField(0xDBBDB, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBDC, which is 900060.
		/// </summary>
		public static QuoteField LOCKEDVALUE { get; } = new QuoteField(0xDBBDC, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBDD, which is 900061.
		/// </summary>
		public static QuoteField LOCKEDVOLUME { get; } = new QuoteField(0xDBBDD, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBDE, which is 900062.
		/// </summary>
		public static QuoteField LOCKLIMITBOARDRADIOLASTYEAR { get; } = new QuoteField(0xDBBDE, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBDF, which is 900063.
		/// </summary>
		public static QuoteField FIRSTLIMITDOWN { get; } = new QuoteField(0xDBBDF, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBE0, which is 900064.
		/// </summary>
		public static QuoteField LASTLIMITDOWN { get; } = new QuoteField(0xDBBE0, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 0xDBBE1, which is 900065, the last of the eight.
		/// </summary>
		public static QuoteField LIMITDOWNTYPE { get; } = new QuoteField(0xDBBE1, "", FieldDataType.String, TradeClass.Stock);


		/// <summary>
		/// Resolved by lookup rather than built directly, on 0xDBBB7 (900023).
		/// </summary>
		public static QuoteField IsXieYi { get; } = DataModelConstants.GetQuoteField(0xDBBB7, TradeClass.Stock);
		/// <summary>
		/// 0xDBBB8 (900024), the next id after IsXieYi, and a different id from DefineIsReg's
		/// 8000008.
		/// </summary>
		public static QuoteField IsReg { get; } = DataModelConstants.GetQuoteField(0xDBBB8, TradeClass.Stock);
		/// <summary>
		/// 0xDBBBE, which is 900030, one below REASON's 0xDBBBF.
		/// </summary>
		public static QuoteField LocalSecurities { get; } = DataModelConstants.GetQuoteField(0xDBBBE, TradeClass.Stock);
		/// <summary>
		/// Built directly on 900100 with FieldDataType.String. It opens a decimal run of directly
		/// built fields that ends at TradePreBalance (900122).
		/// </summary>
		public static QuoteField Empty { get; } = new QuoteField(900100, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900110; calltype, exerciseprice and puttype take 900110 to 900112 in that order.
		/// </summary>
		public static QuoteField calltype { get; } = new QuoteField(900110, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900111.
		/// </summary>
		public static QuoteField exerciseprice { get; } = new QuoteField(900111, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900112.
		/// </summary>
		public static QuoteField puttype { get; } = new QuoteField(900112, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900113. This field and fyz_rise_limit_count (900114) are built here and are separate
		/// from the looked-up rise_limit_count on 271.
		/// </summary>
		public static QuoteField yz_rise_limit_count { get; } = new QuoteField(900113, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900114.
		/// </summary>
		public static QuoteField fyz_rise_limit_count { get; } = new QuoteField(900114, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900115; hgt_money, sgt_money and lgt_money take 900115 to 900117.
		/// </summary>
		public static QuoteField hgt_money { get; } = new QuoteField(900115, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900116.
		/// </summary>
		public static QuoteField sgt_money { get; } = new QuoteField(900116, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900117.
		/// </summary>
		public static QuoteField lgt_money { get; } = new QuoteField(900117, "", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// 900118, built with the display name 涨跌幅限制.
		/// </summary>
		public static QuoteField FundLimitTip { get; } = new QuoteField(900118, "涨跌幅限制", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// 900119; FinanceData and FinanceDataYearOnYear take consecutive ids.
		/// </summary>
		public static QuoteField FinanceData { get; } = new QuoteField(900119, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900120, one above FinanceData.
		/// </summary>
		public static QuoteField FinanceDataYearOnYear { get; } = new QuoteField(900120, "", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// The position-profit chart's two series keys, the account's current and opening equity (local ids
		/// 900121 and 900122).
		/// </summary>
		public static QuoteField TradeCurrentBalance { get; } = new QuoteField(900121, "", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 900122, one above TradeCurrentBalance's 900121, built the same way.
		/// </summary>
		public static QuoteField TradePreBalance { get; } = new QuoteField(900122, "", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// Back to GetQuoteField lookups. The ids 900200 to 900230 are bound one per member in
		/// declaration order from ZCFZL to CJL, so the nth member of this block uses 900199 + n.
		/// ZCFZL is n = 1 and CJL is n = 31.
		/// </summary>
		public static QuoteField ZCFZL { get; } = DataModelConstants.GetQuoteField(900200, TradeClass.Stock);
		/// <summary>
		/// 900201, n = 2.
		/// </summary>
		public static QuoteField SYJZCB { get; } = DataModelConstants.GetQuoteField(900201, TradeClass.Stock);
		/// <summary>
		/// 900202, n = 3.
		/// </summary>
		public static QuoteField ZYZGBB { get; } = DataModelConstants.GetQuoteField(900202, TradeClass.Stock);
		/// <summary>
		/// 900203, n = 4.
		/// </summary>
		public static QuoteField CDKBL { get; } = DataModelConstants.GetQuoteField(900203, TradeClass.Stock);
		/// <summary>
		/// 900204, n = 5.
		/// </summary>
		public static QuoteField SXFJYJ { get; } = DataModelConstants.GetQuoteField(900204, TradeClass.Stock);
		/// <summary>
		/// 900205, n = 6.
		/// </summary>
		public static QuoteField LXJSR { get; } = DataModelConstants.GetQuoteField(900205, TradeClass.Stock);
		/// <summary>
		/// 900206, n = 7.
		/// </summary>
		public static QuoteField YZBF { get; } = DataModelConstants.GetQuoteField(900206, TradeClass.Stock);
		/// <summary>
		/// 900207, n = 8.
		/// </summary>
		public static QuoteField TBL { get; } = DataModelConstants.GetQuoteField(900207, TradeClass.Stock);
		/// <summary>
		/// 900208, n = 9.
		/// </summary>
		public static QuoteField YFFYL { get; } = DataModelConstants.GetQuoteField(900208, TradeClass.Stock);
		/// <summary>
		/// 900209, n = 10.
		/// </summary>
		public static QuoteField XJDZB { get; } = DataModelConstants.GetQuoteField(900209, TradeClass.Stock);
		/// <summary>
		/// 900210, n = 11.
		/// </summary>
		public static QuoteField TCYSKHZCFZL { get; } = DataModelConstants.GetQuoteField(900210, TradeClass.Stock);
		/// <summary>
		/// 900211, n = 12.
		/// </summary>
		public static QuoteField BLDKL { get; } = DataModelConstants.GetQuoteField(900211, TradeClass.Stock);
		/// <summary>
		/// 900212, n = 13.
		/// </summary>
		public static QuoteField TZSY { get; } = DataModelConstants.GetQuoteField(900212, TradeClass.Stock);
		/// <summary>
		/// 900213, n = 14.
		/// </summary>
		public static QuoteField RCZJ { get; } = DataModelConstants.GetQuoteField(900213, TradeClass.Stock);
		/// <summary>
		/// 900214, n = 15.
		/// </summary>
		public static QuoteField CFCZL { get; } = DataModelConstants.GetQuoteField(900214, TradeClass.Stock);
		/// <summary>
		/// 900215, n = 16.
		/// </summary>
		public static QuoteField XSFYL { get; } = DataModelConstants.GetQuoteField(900215, TradeClass.Stock);
		/// <summary>
		/// 900216, n = 17.
		/// </summary>
		public static QuoteField JFZL { get; } = DataModelConstants.GetQuoteField(900216, TradeClass.Stock);
		/// <summary>
		/// 900217, a different id from latest_transaction_volume's 49.
		/// </summary>
		public static QuoteField transactionLatestVolume { get; } = DataModelConstants.GetQuoteField(900217, TradeClass.Stock);
		/// <summary>
		/// 900218, n = 19.
		/// </summary>
		public static QuoteField data { get; } = DataModelConstants.GetQuoteField(900218, TradeClass.Stock);
		/// <summary>
		/// 900219, a different id from amplitude's 526792.
		/// </summary>
		public static QuoteField amplitudeplus { get; } = DataModelConstants.GetQuoteField(900219, TradeClass.Stock);
		/// <summary>
		/// 900220, a different id from rise_amount's 264648.
		/// </summary>
		public static QuoteField rise_amountplus { get; } = DataModelConstants.GetQuoteField(900220, TradeClass.Stock);
		/// <summary>
		/// 900221, n = 22.
		/// </summary>
		public static QuoteField KFJLRTB { get; } = DataModelConstants.GetQuoteField(900221, TradeClass.Stock);
		/// <summary>
		/// 900222, n = 23.
		/// </summary>
		public static QuoteField MLL { get; } = DataModelConstants.GetQuoteField(900222, TradeClass.Stock);
		/// <summary>
		/// 900223, n = 24.
		/// </summary>
		public static QuoteField JLL { get; } = DataModelConstants.GetQuoteField(900223, TradeClass.Stock);
		/// <summary>
		/// 900224, n = 25.
		/// </summary>
		public static QuoteField CYSSJJJY { get; } = DataModelConstants.GetQuoteField(900224, TradeClass.Stock);
		/// <summary>
		/// 900225, n = 26.
		/// </summary>
		public static QuoteField CYSCBDTJJZ { get; } = DataModelConstants.GetQuoteField(900225, TradeClass.Stock);
		/// <summary>
		/// 900226; ZLLR, ZLLC and ZLJLR take 900226 to 900228.
		/// </summary>
		public static QuoteField ZLLR { get; } = DataModelConstants.GetQuoteField(900226, TradeClass.Stock);
		/// <summary>
		/// 900227.
		/// </summary>
		public static QuoteField ZLLC { get; } = DataModelConstants.GetQuoteField(900227, TradeClass.Stock);
		/// <summary>
		/// 900228.
		/// </summary>
		public static QuoteField ZLJLR { get; } = DataModelConstants.GetQuoteField(900228, TradeClass.Stock);
		/// <summary>
		/// 900229, n = 30.
		/// </summary>
		public static QuoteField LX { get; } = DataModelConstants.GetQuoteField(900229, TradeClass.Stock);
		/// <summary>
		/// 900230, the last id of the block (n = 31).
		/// </summary>
		public static QuoteField CJL { get; } = DataModelConstants.GetQuoteField(900230, TradeClass.Stock);

		/// <summary>
		/// 900231, built directly with the display name 尚未盈利, between the lookup block and
		/// PopularRank.
		/// </summary>
		public static QuoteField NotYepEarning { get; } = new QuoteField(900231, "尚未盈利", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// Looked up on 900232.
		/// </summary>
		public static QuoteField PopularRank { get; } = DataModelConstants.GetQuoteField(900232, TradeClass.Stock);

		/// <summary>
		/// Looked up on 900233, the highest of the 9002xx ids in this class.
		/// </summary>
		public static QuoteField BondTurnOverRate { get; } = DataModelConstants.GetQuoteField(900233, TradeClass.Stock);

		#region JP
		/// <summary>
		/// The JP block builds String fields directly with Chinese names on 264900 to 264911. The
		/// three deviation values on 264901 to 264903 each pair with a max-days field five ids
		/// higher.
		/// </summary>
		public static QuoteField TodayDeviateValue { get; } = new QuoteField(264900, "当日偏离值", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 264901; its days field, MaxChangeDeviateDays, is 264901 + 5 = 264906.
		/// </summary>
		public static QuoteField ChangeDeviateValue { get; } = new QuoteField(264901, "异动偏离值", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 264906, declared next to the value it pairs with rather than in id order.
		/// </summary>
		public static QuoteField MaxChangeDeviateDays { get; } = new QuoteField(264906, "最大偏离值至今天数", FieldDataType.String, TradeClass.Stock);

		//10日
		public static QuoteField TenDaysDeviateValue { get; } = new QuoteField(264902, "10日内偏离值", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 264907, which is TenDaysDeviateValue's 264902 + 5.
		/// </summary>
		public static QuoteField MaxTenDaysDeviateDays { get; } = new QuoteField(264907, "10日内最大偏离值至今天数", FieldDataType.String, TradeClass.Stock);

		//30日
		public static QuoteField ThirtyDaysDeviateValue { get; } = new QuoteField(264903, "30日内异动偏离值", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 264908, which is 264903 + 5, the last of the three value/days pairs.
		/// </summary>
		public static QuoteField MaxThirtyDaysDeviateDays { get; } = new QuoteField(264908, "30日内最大偏离值至今天数", FieldDataType.String, TradeClass.Stock);

		//10日
		public static QuoteField TenDaysChangeTimes { get; } = new QuoteField(264904, "10日异动次数", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// Each count field pairs with a first-days field six ids higher: 264904 + 6 = 264910.
		/// </summary>
		public static QuoteField FirstUpChangeDays { get; } = new QuoteField(264910, "第一次向上异动至今天数", FieldDataType.String, TradeClass.Stock);

		//10日
		public static QuoteField TenDaysDownChangeTimes { get; } = new QuoteField(264905, "10日向下异动次数", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 264905 + 6 = 264911, the highest id in the block.
		/// </summary>
		public static QuoteField FirstDownChangeDays { get; } = new QuoteField(264911, "第一次向下异动至今天数", FieldDataType.String, TradeClass.Stock);

		#endregion

		/// <summary>
		/// Built directly on 2558408 with FieldDataType.String.
		/// </summary>
		public static QuoteField kzhangdie { get; } = new QuoteField(2558408, "", FieldDataType.String, TradeClass.Stock);

		/// <summary>
		/// 换手率
		/// </summary>
		public static QuoteField HSGB { get; } = DataModelConstants.GetQuoteField(0xDBBB5, TradeClass.Stock);
		/// <summary>
		/// 换股比率
		/// </summary>
		public static QuoteField HGBL { get; } = DataModelConstants.GetQuoteField(0xDBBB6, TradeClass.Stock);
		/// <summary>
		/// 收费盈利
		/// </summary>
		public static QuoteField SFYL { get; } = DataModelConstants.GetQuoteField(0x2A9, TradeClass.Stock);
		/// <summary>
		/// 停牌期间预计
		/// </summary>
		public static QuoteField HTPQCY { get; } = DataModelConstants.GetQuoteField(0x2AA, TradeClass.Stock);
		/// <summary>
		/// 红卡买入1
		/// </summary>
		public static QuoteField HKMR1 { get; } = DataModelConstants.GetQuoteField(0xA1, TradeClass.Stock);
		/// <summary>
		/// 红卡买入2
		/// </summary>
		public static QuoteField HKMR2 { get; } = DataModelConstants.GetQuoteField(0xA2, TradeClass.Stock);
		/// <summary>
		/// 红卡买入3
		/// </summary>
		public static QuoteField HKMR3 { get; } = DataModelConstants.GetQuoteField(0xA3, TradeClass.Stock);
		/// <summary>
		/// 红卡买入4
		/// </summary>
		public static QuoteField HKMR4 { get; } = DataModelConstants.GetQuoteField(0xA4, TradeClass.Stock);
		/// <summary>
		/// 红卡买入5
		/// </summary>
		public static QuoteField HKMR5 { get; } = DataModelConstants.GetQuoteField(0xA5, TradeClass.Stock);
		/// <summary>
		/// 红卡买入6
		/// </summary>
		public static QuoteField HKMR6 { get; } = DataModelConstants.GetQuoteField(0xA6, TradeClass.Stock);
		/// <summary>
		/// 红卡买入7
		/// </summary>
		public static QuoteField HKMR7 { get; } = DataModelConstants.GetQuoteField(0xA7, TradeClass.Stock);
		/// <summary>
		/// 红卡买入8
		/// </summary>
		public static QuoteField HKMR8 { get; } = DataModelConstants.GetQuoteField(0xA8, TradeClass.Stock);
		/// <summary>
		/// 红卡买入9
		/// </summary>
		public static QuoteField HKMR9 { get; } = DataModelConstants.GetQuoteField(0xA9, TradeClass.Stock);
		/// <summary>
		/// 红卡买入10
		/// </summary>
		public static QuoteField HKMR10 { get; } = DataModelConstants.GetQuoteField(0xAA, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出1
		/// </summary>
		public static QuoteField HKMC1 { get; } = DataModelConstants.GetQuoteField(0xAB, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出2
		/// </summary>
		public static QuoteField HKMC2 { get; } = DataModelConstants.GetQuoteField(0xAC, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出3
		/// </summary>
		public static QuoteField HKMC3 { get; } = DataModelConstants.GetQuoteField(0xAD, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出4
		/// </summary>
		public static QuoteField HKMC4 { get; } = DataModelConstants.GetQuoteField(0xAE, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出5
		/// </summary>
		public static QuoteField HKMC5 { get; } = DataModelConstants.GetQuoteField(0xAF, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出6
		/// </summary>
		public static QuoteField HKMC6 { get; } = DataModelConstants.GetQuoteField(0xB0, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出7
		/// </summary>
		public static QuoteField HKMC7 { get; } = DataModelConstants.GetQuoteField(0xB1, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出8
		/// </summary>
		public static QuoteField HKMC8 { get; } = DataModelConstants.GetQuoteField(0xB2, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出9
		/// </summary>
		public static QuoteField HKMC9 { get; } = DataModelConstants.GetQuoteField(0xB3, TradeClass.Stock);
		/// <summary>
		/// 红卡卖出10
		/// </summary>
		public static QuoteField HKMC10 { get; } = DataModelConstants.GetQuoteField(0xB4, TradeClass.Stock);
		/// <summary>
		/// 上市日期
		/// </summary>
		public static QuoteField SSRQ { get; } = DataModelConstants.GetQuoteField(1603, TradeClass.Stock);
		/// <summary>
		/// 增资量
		/// </summary>
		public static QuoteField ZJL { get; } = DataModelConstants.GetQuoteField(1612, TradeClass.Stock);
		/// <summary>
		/// 送股日
		/// </summary>
		public static QuoteField SGR { get; } = DataModelConstants.GetQuoteField(0x29E, TradeClass.Stock);
		/// <summary>
		/// 付息日
		/// </summary>
		public static QuoteField FXJ { get; } = DataModelConstants.GetQuoteField(1606, TradeClass.Stock);
		/// <summary>
		/// 最小单位
		/// </summary>
		public static QuoteField ZXDW { get; } = DataModelConstants.GetQuoteField(0x285, TradeClass.Stock);

		/// <summary>
		/// 0x286, which is 646, one above ZXDW at 0x285 (645).
		/// </summary>
		public static QuoteField TGTQ { get; } = DataModelConstants.GetQuoteField(0x286, TradeClass.Stock);
		/// <summary>
		/// 盘后交易量
		/// </summary>
		public static QuoteField AfterVolume { get; } = DataModelConstants.GetQuoteField(0x4A, TradeClass.Stock);
		/// <summary>
		/// 盘后交易金额
		/// </summary>
		public static QuoteField AfterMoney { get; } = DataModelConstants.GetQuoteField(134299, TradeClass.Stock);
		/// <summary>
		/// GDR折算比例
		/// </summary>
		public static QuoteField GDRRate { get; } = DataModelConstants.GetQuoteField(0x41A, TradeClass.Stock);
		/// <summary>
		/// 持仓概念1
		/// </summary>
		public static QuoteField CCGP1 { get; } = DataModelConstants.GetQuoteField(0x514, TradeClass.Stock);
		/// <summary>
		/// 持仓市值1
		/// </summary>
		public static QuoteField CCSZ1 { get; } = DataModelConstants.GetQuoteField(0x515, TradeClass.Stock);
		/// <summary>
		/// 持仓概念2
		/// </summary>
		public static QuoteField CCGP2 { get; } = DataModelConstants.GetQuoteField(0x516, TradeClass.Stock);
		/// <summary>
		/// 持仓市值2
		/// </summary>
		public static QuoteField CCSZ2 { get; } = DataModelConstants.GetQuoteField(0x517, TradeClass.Stock);
		/// <summary>
		/// 持仓概念3
		/// </summary>
		public static QuoteField CCGP3 { get; } = DataModelConstants.GetQuoteField(0x518, TradeClass.Stock);
		/// <summary>
		/// 持仓市值3
		/// </summary>
		public static QuoteField CCSZ3 { get; } = DataModelConstants.GetQuoteField(0x519, TradeClass.Stock);
		/// <summary>
		/// 持仓概念4
		/// </summary>
		public static QuoteField CCGP4 { get; } = DataModelConstants.GetQuoteField(0x51A, TradeClass.Stock);
		/// <summary>
		/// 持仓市值4
		/// </summary>
		public static QuoteField CCSZ4 { get; } = DataModelConstants.GetQuoteField(0x51B, TradeClass.Stock);
		/// <summary>
		/// 持仓概念5
		/// </summary>
		public static QuoteField CCGP5 { get; } = DataModelConstants.GetQuoteField(0x51C, TradeClass.Stock);
		/// <summary>
		/// 持仓市值5
		/// </summary>
		public static QuoteField CCSZ5 { get; } = DataModelConstants.GetQuoteField(0x51D, TradeClass.Stock);
		/// <summary>
		/// 持仓概念6
		/// </summary>
		public static QuoteField CCGP6 { get; } = DataModelConstants.GetQuoteField(0x51E, TradeClass.Stock);
		/// <summary>
		/// 持仓市值6
		/// </summary>
		public static QuoteField CCSZ6 { get; } = DataModelConstants.GetQuoteField(0x51F, TradeClass.Stock);
		/// <summary>
		/// 持仓概念7
		/// </summary>
		public static QuoteField CCGP7 { get; } = DataModelConstants.GetQuoteField(0x520, TradeClass.Stock);
		/// <summary>
		/// 持仓市值7
		/// </summary>
		public static QuoteField CCSZ7 { get; } = DataModelConstants.GetQuoteField(0x521, TradeClass.Stock);
		/// <summary>
		/// 持仓概念8
		/// </summary>
		public static QuoteField CCGP8 { get; } = DataModelConstants.GetQuoteField(0x522, TradeClass.Stock);
		/// <summary>
		/// 持仓市值8
		/// </summary>
		public static QuoteField CCSZ8 { get; } = DataModelConstants.GetQuoteField(0x523, TradeClass.Stock);
		/// <summary>
		/// 持仓概念9
		/// </summary>
		public static QuoteField CCGP9 { get; } = DataModelConstants.GetQuoteField(0x524, TradeClass.Stock);
		/// <summary>
		/// 持仓市值9
		/// </summary>
		public static QuoteField CCSZ9 { get; } = DataModelConstants.GetQuoteField(0x525, TradeClass.Stock);
		/// <summary>
		/// 持仓概念10
		/// </summary>
		public static QuoteField CCGP10 { get; } = DataModelConstants.GetQuoteField(0x526, TradeClass.Stock);
		/// <summary>
		/// 持仓市值10
		/// </summary>
		public static QuoteField CCSZ10 { get; } = DataModelConstants.GetQuoteField(0x527, TradeClass.Stock);
		/// <summary>
		/// 净值单位净值
		/// </summary>
		public static QuoteField JJDWJZ { get; } = DataModelConstants.GetQuoteField(1468, TradeClass.Stock);
		/// <summary>
		/// 净值累计净值
		/// </summary>
		public static QuoteField JJLJJZ { get; } = DataModelConstants.GetQuoteField(1469, TradeClass.Stock);
		/// <summary>
		/// 万份单位收益
		/// </summary>
		public static QuoteField WFDWSY { get; } = DataModelConstants.GetQuoteField(0x528, TradeClass.Stock);
		/// <summary>
		/// 七日年化收益
		/// </summary>
		public static QuoteField QRNHSY { get; } = DataModelConstants.GetQuoteField(0x529, TradeClass.Stock);
		/// <summary>
		/// 基金今年以来收益率
		/// </summary>
		public static QuoteField JJTGL { get; } = DataModelConstants.GetQuoteField(1440, TradeClass.Stock);
		/// <summary>
		/// 基金净购买能力
		/// </summary>
		public static QuoteField JJGLR { get; } = DataModelConstants.GetQuoteField(0x57B, TradeClass.Stock);

		/// <summary>
		/// 净流入
		/// </summary>
		public static QuoteField JingLiuRu { get; } = DataModelConstants.GetQuoteField(331068, TradeClass.Stock);
		/// <summary>
		/// The fund-flow ids form a grid. Order size steps by 1, with the Xiaodan, Zhongdan and
		/// Dadan ids ending in 5, 6 and 7. Each measure steps by 4194304 from LiuRu through LiuChu,
		/// JingE, JingEZhanbi, ZongE and ZongEZhanbi. Dadan runs 4525377, 8719681, 12913985,
		/// 17108289, 21302593, 25496897.
		/// </summary>
		public static QuoteField DadanLiuRu { get; } = DataModelConstants.GetQuoteField(4525377, TradeClass.Stock);
		/// <summary>
		/// 8719681 = 4525377 + 4194304.
		/// </summary>
		public static QuoteField DadanLiuChu { get; } = DataModelConstants.GetQuoteField(8719681, TradeClass.Stock);
		/// <summary>
		/// 12913985 = 8719681 + 4194304.
		/// </summary>
		public static QuoteField DadanJingE { get; } = DataModelConstants.GetQuoteField(12913985, TradeClass.Stock);
		/// <summary>
		/// 17108289, another 4194304 up.
		/// </summary>
		public static QuoteField DadanJingEZhanbi { get; } = DataModelConstants.GetQuoteField(17108289, TradeClass.Stock);
		/// <summary>
		/// 21302593, another 4194304 up.
		/// </summary>
		public static QuoteField DadanZongE { get; } = DataModelConstants.GetQuoteField(21302593, TradeClass.Stock);
		/// <summary>
		/// 25496897 = 4525377 + 5 × 4194304, the top of the Dadan column.
		/// </summary>
		public static QuoteField DadanZongEZhanbi { get; } = DataModelConstants.GetQuoteField(25496897, TradeClass.Stock);

		/// <summary>
		/// 中单净额
		/// </summary>
		public static QuoteField ZhongdanJingE { get; } = DataModelConstants.GetQuoteField(12913984, TradeClass.Stock);
		/// <summary>
		/// One below the Dadan id for the same measure: 4525377 − 1 = 4525376.
		/// </summary>
		public static QuoteField ZhongdanLiuru { get; } = DataModelConstants.GetQuoteField(4525376, TradeClass.Stock);
		/// <summary>
		/// 8719680, one below DadanLiuChu.
		/// </summary>
		public static QuoteField ZhongdanLiuchu { get; } = DataModelConstants.GetQuoteField(8719680, TradeClass.Stock);
		/// <summary>
		/// 17108288, one below DadanJingEZhanbi.
		/// </summary>
		public static QuoteField ZhongdanJingEZhanbi { get; } = DataModelConstants.GetQuoteField(17108288, TradeClass.Stock);
		/// <summary>
		/// 21302592, one below DadanZongE.
		/// </summary>
		public static QuoteField ZhongdanZongE { get; } = DataModelConstants.GetQuoteField(21302592, TradeClass.Stock);
		/// <summary>
		/// 25496896, one below DadanZongEZhanbi.
		/// </summary>
		public static QuoteField ZhongdanZongEZhanbi { get; } = DataModelConstants.GetQuoteField(25496896, TradeClass.Stock);

		/// <summary>
		/// Xiaodan sits one below Zhongdan in every measure: 4525375 for LiuRu.
		/// </summary>
		public static QuoteField XiaodanLiuru { get; } = DataModelConstants.GetQuoteField(4525375, TradeClass.Stock);
		/// <summary>
		/// 8719679 = 4525375 + 4194304.
		/// </summary>
		public static QuoteField XiaodanLiuchu { get; } = DataModelConstants.GetQuoteField(8719679, TradeClass.Stock);
		/// <summary>
		/// 12913983, one below ZhongdanJingE.
		/// </summary>
		public static QuoteField XiaodanJingE { get; } = DataModelConstants.GetQuoteField(12913983, TradeClass.Stock);
		/// <summary>
		/// 17108287.
		/// </summary>
		public static QuoteField XiaodanJingEZhanbi { get; } = DataModelConstants.GetQuoteField(17108287, TradeClass.Stock);
		/// <summary>
		/// 21302591.
		/// </summary>
		public static QuoteField XiaodanZongE { get; } = DataModelConstants.GetQuoteField(21302591, TradeClass.Stock);
		/// <summary>
		/// 25496895, the lowest of the three ZongEZhanbi ids.
		/// </summary>
		public static QuoteField XiaodanZongEZhanbi { get; } = DataModelConstants.GetQuoteField(25496895, TradeClass.Stock);

		/// <summary>
		/// 0xFE, which is 254; its counterpart UsaAfterPrice is 0x116 (278).
		/// </summary>
		public static QuoteField UsaBeforePrice { get; } = DataModelConstants.GetQuoteField(0xFE, TradeClass.Stock);
		/// <summary>
		/// 0x116, which is 278.
		/// </summary>
		public static QuoteField UsaAfterPrice { get; } = DataModelConstants.GetQuoteField(0x116, TradeClass.Stock);

		/// <summary>
		/// JRZCZB (331070) and JRPM (331128) head this table. For periods 2, 3, 5 and 10, the RZCZB
		/// ids run 331077 to 331080 and the RPM ids 331124 to 331127, one per period in that order.
		/// </summary>
		public static QuoteField JRZCZB { get; } = DataModelConstants.GetQuoteField(331070, TradeClass.Stock);
		/// <summary>
		/// 331128, one above RPM10's 331127.
		/// </summary>
		public static QuoteField JRPM { get; } = DataModelConstants.GetQuoteField(331128, TradeClass.Stock);
		/// <summary>
		/// 331077, the first of the four RZCZB ids.
		/// </summary>
		public static QuoteField RZCZB2 { get; } = DataModelConstants.GetQuoteField(331077, TradeClass.Stock);
		/// <summary>
		/// 331124, the first of the four RPM ids.
		/// </summary>
		public static QuoteField RPM2 { get; } = DataModelConstants.GetQuoteField(331124, TradeClass.Stock);
		/// <summary>
		/// The RZF ids run 331096 to 331098 for periods 2, 3 and 5; RZF10 breaks off to 625298.
		/// </summary>
		public static QuoteField RZF2 { get; } = DataModelConstants.GetQuoteField(331096, TradeClass.Stock);
		/// <summary>
		/// 331078, the period-3 RZCZB id.
		/// </summary>
		public static QuoteField RZCZB3 { get; } = DataModelConstants.GetQuoteField(331078, TradeClass.Stock);
		/// <summary>
		/// 331125.
		/// </summary>
		public static QuoteField RPM3 { get; } = DataModelConstants.GetQuoteField(331125, TradeClass.Stock);
		/// <summary>
		/// 331097.
		/// </summary>
		public static QuoteField RZF3 { get; } = DataModelConstants.GetQuoteField(331097, TradeClass.Stock);
		/// <summary>
		/// 331079, the period-5 RZCZB id.
		/// </summary>
		public static QuoteField RZCZB5 { get; } = DataModelConstants.GetQuoteField(331079, TradeClass.Stock);
		/// <summary>
		/// 331126.
		/// </summary>
		public static QuoteField RPM5 { get; } = DataModelConstants.GetQuoteField(331126, TradeClass.Stock);
		/// <summary>
		/// 331098, the last of the consecutive RZF ids.
		/// </summary>
		public static QuoteField RZF5 { get; } = DataModelConstants.GetQuoteField(331098, TradeClass.Stock);
		/// <summary>
		/// 331080, the period-10 RZCZB id.
		/// </summary>
		public static QuoteField RZCZB10 { get; } = DataModelConstants.GetQuoteField(331080, TradeClass.Stock);
		/// <summary>
		/// 331127.
		/// </summary>
		public static QuoteField RPM10 { get; } = DataModelConstants.GetQuoteField(331127, TradeClass.Stock);
		/// <summary>
		/// 625298, outside the 3310xx range used by the other RZF ids.
		/// </summary>
		public static QuoteField RZF10 { get; } = DataModelConstants.GetQuoteField(625298, TradeClass.Stock);

		/// <summary>
		/// TAS代码
		/// </summary>
		public static QuoteField TASCode { get; } = DataModelConstants.GetQuoteField(0x90, TradeClass.Stock);
		/// <summary>
		/// TAS涨
		/// </summary>
		public static QuoteField TASBuyCount { get; } = DataModelConstants.GetQuoteField(0x114, TradeClass.Stock);
		/// <summary>
		/// TAS跌
		/// </summary>
		public static QuoteField TASSellCount { get; } = DataModelConstants.GetQuoteField(0x115, TradeClass.Stock);

		/// <summary>
		/// 发行方式
		/// </summary>
		public static QuoteField IssuingBusiness { get; } = new QuoteField(8000101, "发行方式", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 投票权差异
		/// </summary>
		public static QuoteField VoteRightDifference { get; } = new QuoteField(8000102, "投票权差异", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 业务状态
		/// </summary>
		public static QuoteField BusinessStatus { get; } = DataModelConstants.GetQuoteField(0x9F, TradeClass.Stock);

		/// <summary>
		/// 交易状态
		/// </summary>
		public static QuoteField TransactionStatus { get; } = DataModelConstants.GetQuoteField(0x119, TradeClass.Stock);
		/// <summary>
		/// 港股交易状态
		/// </summary>
		public static QuoteField HKMarketStatus { get; } = DataModelConstants.GetQuoteField(0x11A, TradeClass.Stock);
		/// <summary>
		/// 剩余限额
		/// </summary>
		public static QuoteField RemainingLimit { get; } = DataModelConstants.GetQuoteField(0x122, TradeClass.Stock);
		/// <summary>
		/// 新股标识
		/// </summary>
		public static QuoteField NewListingSign { get; } = DataModelConstants.GetQuoteField(0x12B, TradeClass.Stock);
		/// <summary>
		/// 行权价
		/// </summary>
		public static QuoteField XingShiJia { get; } = DataModelConstants.GetQuoteField(887, TradeClass.Stock);
		/// <summary>
		/// 赎回价
		/// </summary>
		public static QuoteField HuiShouJia { get; } = DataModelConstants.GetQuoteField(879, TradeClass.Stock);
		/// <summary>
		/// 每份可换领股数
		/// </summary>
		public static QuoteField HuanGuBiLv { get; } = DataModelConstants.GetQuoteField(0x378, TradeClass.Stock);
		/// <summary>
		/// HK(暂时不知晓)
		/// </summary>
		public static QuoteField GangGanBiLi { get; } = DataModelConstants.GetQuoteField(134237, TradeClass.Stock);
		/// <summary>
		/// 流通股(万)
		/// </summary>
		public static QuoteField JieHuoLiang { get; } = DataModelConstants.GetQuoteField(876, TradeClass.Stock);
		/// <summary>
		/// 接货比
		/// </summary>
		public static QuoteField JieHuoBi { get; } = DataModelConstants.GetQuoteField(875, TradeClass.Stock);
		/// <summary>
		/// 角逐类型
		/// </summary>
		public static QuoteField WoLunLeiXing { get; } = DataModelConstants.GetQuoteField(2078, TradeClass.Stock);
		/// <summary>
		/// 到期日
		/// </summary>
		public static QuoteField DaoQiRi { get; } = DataModelConstants.GetQuoteField(2077, TradeClass.Stock);
		/// <summary>
		/// 最后交易日
		/// </summary>
		public static QuoteField ZuiHouJiaoYiRi { get; } = DataModelConstants.GetQuoteField(0x36D, TradeClass.Stock);
		/// <summary>
		/// 对冲值
		/// </summary>
		public static QuoteField DuiChongZhi { get; } = DataModelConstants.GetQuoteField(0x36A, TradeClass.Stock);
		/// <summary>
		/// 溢价/波幅
		/// </summary>
		public static QuoteField YinShenBoFu { get; } = DataModelConstants.GetQuoteField(0x369, TradeClass.Stock);
		/// <summary>
		/// 收益
		/// </summary>
		public static QuoteField YiJia { get; } = DataModelConstants.GetQuoteField(134238, TradeClass.Stock);

		/// <summary>
		/// 实时涨停时间
		/// </summary>
		public static QuoteField SCZTTIME { get; } = DataModelConstants.GetQuoteField(330323, TradeClass.Stock);
		/// <summary>
		/// 最终涨停时间
		/// </summary>
		public static QuoteField ZZZTTIME { get; } = DataModelConstants.GetQuoteField(330324, TradeClass.Stock);

		/// <summary>
		/// 264729, with PriceCageDownLimit at the next id.
		/// </summary>
		public static QuoteField PriceCageUpLimit { get; } = DataModelConstants.GetQuoteField(264729, TradeClass.Stock);
		/// <summary>
		/// 264730, one above PriceCageUpLimit.
		/// </summary>
		public static QuoteField PriceCageDownLimit { get; } = DataModelConstants.GetQuoteField(264730, TradeClass.Stock);

		/// <summary>
		/// 摘牌成交价格数量
		/// </summary>
		public static QuoteField ZPWPPL { get; } = DataModelConstants.GetQuoteField(0x11F, TradeClass.Stock);
		/// <summary>
		/// 摘牌成交金额
		/// </summary>
		public static QuoteField ZPWPPJE { get; } = DataModelConstants.GetQuoteField(134075, TradeClass.Stock);
		/// <summary>
		/// 摘牌距今间隔
		/// </summary>
		public static QuoteField ZPJJL { get; } = DataModelConstants.GetQuoteField(68763, TradeClass.Stock);
		/// <summary>
		/// 摘牌距今间距
		/// </summary>
		public static QuoteField ZPJJJE { get; } = DataModelConstants.GetQuoteField(68758, TradeClass.Stock);
		/// <summary>
		/// 挂牌成交价格数量
		/// </summary>
		public static QuoteField WPWPPL { get; } = DataModelConstants.GetQuoteField(199713, TradeClass.Stock);
		/// <summary>
		/// 挂牌成交价格金额
		/// </summary>
		public static QuoteField WPWPPJE { get; } = DataModelConstants.GetQuoteField(199712, TradeClass.Stock);
		/// <summary>
		/// 挂牌距今间隔
		/// </summary>
		public static QuoteField WPJJL { get; } = DataModelConstants.GetQuoteField(199711, TradeClass.Stock);
		/// <summary>
		/// 挂牌距今间距
		/// </summary>
		public static QuoteField WPJJJE { get; } = DataModelConstants.GetQuoteField(199710, TradeClass.Stock);
		/// <summary>
		/// 距今振幅
		/// </summary>
		public static QuoteField JJZF { get; } = DataModelConstants.GetQuoteField(68762, TradeClass.Stock);
		/// <summary>
		/// 平均价
		/// </summary>
		public static QuoteField PPJ { get; } = DataModelConstants.GetQuoteField(68759, TradeClass.Stock);
		/// <summary>
		/// 近N月平均价格基准值
		/// </summary>
		public static QuoteField JZZPJJLBZ { get; } = DataModelConstants.GetQuoteField(199714, TradeClass.Stock);
		/// <summary>
		/// Strong/Weak
		/// </summary>
		public static QuoteField StockA { get; } = DataModelConstants.GetQuoteField(1674, TradeClass.Stock);
		/// <summary>
		/// 快拍状态
		/// </summary>
		public static QuoteField BackUp { get; } = DataModelConstants.GetQuoteField(134245, TradeClass.Stock);
		/// <summary>
		/// 卖出信号
		/// </summary>
		public static QuoteField SellSignal { get; } = DataModelConstants.GetQuoteField(2570, TradeClass.Stock);
		/// <summary>
		/// 平均卖价
		/// </summary>
		public static QuoteField AverageAmount { get; } = DataModelConstants.GetQuoteField(0x1700000, TradeClass.Stock);
		/// <summary>
		/// 换算手
		/// </summary>
		public static QuoteField ChangeToHands { get; } = DataModelConstants.GetQuoteField(0x1800000, TradeClass.Stock);
		/// <summary>
		/// 日前，
		/// </summary>
		public static QuoteField OptionalTime { get; } = DataModelConstants.GetQuoteField(199151, TradeClass.Stock);
		/// <summary>
		/// 预警价,
		/// </summary>
		public static QuoteField OptionalPrice { get; } = DataModelConstants.GetQuoteField(199152, TradeClass.Stock);
		/// <summary>
		/// 收益，
		/// </summary>
		public static QuoteField OptionalProfit { get; } = DataModelConstants.GetQuoteField(199153, TradeClass.Stock);
		/// <summary>
		/// 股票标记，
		/// </summary>
		public static QuoteField StockMark { get; } = DataModelConstants.GetQuoteField(1121, TradeClass.Stock);

		/// <summary>
		/// 排序用的字段
		/// </summary>
		public static QuoteField NumberMarkSort { get; } = new QuoteField(900999, "数字标记排序", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 排序用的字段
		/// </summary>
		public static QuoteField ColorMarkSort { get; } = new QuoteField(901000, "颜色标记排序", FieldDataType.String, TradeClass.Stock);
		/// <summary>
		/// 买卖信号,
		/// </summary>
		public static QuoteField BuySignal { get; } = DataModelConstants.GetQuoteField(658784, TradeClass.Stock);
		/// <summary>
		/// 利好
		/// </summary>
		public static QuoteField Good { get; } = DataModelConstants.GetQuoteField(658785, TradeClass.Stock);
		/// <summary>
		/// 利空
		/// </summary>
		public static QuoteField Bearish { get; } = DataModelConstants.GetQuoteField(658786, TradeClass.Stock);
		/// <summary>
		/// 星级评定
		/// </summary>
		public static QuoteField StarLevel { get; } = DataModelConstants.GetQuoteField(0x456, TradeClass.Stock);
		/// <summary>
		/// 集合竞价买入信号
		/// </summary>
		public static QuoteField LevelBid { get; } = DataModelConstants.GetQuoteField(330322, TradeClass.Stock);
		/// <summary>
		/// 异动形态
		/// </summary>
		public static QuoteField AbnormalBid { get; } = DataModelConstants.GetQuoteField(330321, TradeClass.Stock);
		/// <summary>
		/// 尾盘换手排名
		/// </summary>
		public static QuoteField ChangeHandsBid { get; } = DataModelConstants.GetQuoteField(330347, TradeClass.Stock);
		/// <summary>
		/// 是否有雷分
		/// </summary>
		public static QuoteField IsHadThunder { get; } = DataModelConstants.GetQuoteField(0x61, TradeClass.Stock);
		/// <summary>
		/// 0x460, which is 1120, one below StockMark at 1121.
		/// </summary>
		public static QuoteField StockMarketDiary { get; } = DataModelConstants.GetQuoteField(0x460, TradeClass.Stock);
		/// <summary>
		/// 330340, in the 3303xx range shared with BidYesterdayDealPercentage (330339) and
		/// ChangeHandsBid (330347).
		/// </summary>
		public static QuoteField IncreaseWithin19 { get; } = DataModelConstants.GetQuoteField(330340, TradeClass.Stock);
		/// <summary>
		/// 330346, one below ChangeHandsBid at 330347.
		/// </summary>
		public static QuoteField IncreaseWithin24 { get; } = DataModelConstants.GetQuoteField(330346, TradeClass.Stock);
		/// <summary>
		/// 行业细分
		/// </summary>
		public static QuoteField DetailIndustry { get; } = DataModelConstants.GetQuoteField(133702, TradeClass.Stock);
		/// <summary>
		/// 填坑后的决策次日情况-上限
		/// </summary>
		public static QuoteField TomorrowLimitUp { get; } = DataModelConstants.GetQuoteField(264679, TradeClass.Stock);
		/// <summary>
		/// 填坑后的决策次日情况-下限
		/// </summary>
		public static QuoteField TomorrowLimitDown { get; } = DataModelConstants.GetQuoteField(264680, TradeClass.Stock);

		/// <summary>
		/// 0x1100000, which is 17825792. WeekLimitUp, MonthLimitUp and YearLimitUp step by
		/// 0x100000, the same stride seen in AverageAmount (0x1700000) and ChangeToHands
		/// (0x1800000).
		/// </summary>
		public static QuoteField WeekLimitUp { get; } = DataModelConstants.GetQuoteField(0x1100000, TradeClass.Stock);
		/// <summary>
		/// 0x1200000, one 0x100000 step above WeekLimitUp.
		/// </summary>
		public static QuoteField MonthLimitUp { get; } = DataModelConstants.GetQuoteField(0x1200000, TradeClass.Stock);
		/// <summary>
		/// 0x1300000, the next step after MonthLimitUp.
		/// </summary>
		public static QuoteField YearLimitUp { get; } = DataModelConstants.GetQuoteField(0x1300000, TradeClass.Stock);

		/// <summary>
		/// 四维的股票分类
		/// </summary>
		public static QuoteField StockClassficationMark { get; } = DataModelConstants.GetQuoteField(920428, TradeClass.Stock);
		/// <summary>
		/// 特大单排序
		/// </summary>
		public static QuoteField ExtraLargeOrderNetAmount { get; } = DataModelConstants.GetQuoteField(0xC7D, TradeClass.Stock);
		/// <summary>
		/// 机构持股占比
		/// </summary>
		public static QuoteField InstitutionalShareholdingRatio { get; } = DataModelConstants.GetQuoteField(2579, TradeClass.Stock);
		/// <summary>
		/// 昨日大宗换手
		/// </summary>
		public static QuoteField BidYesterdayDealPercentage { get; } = DataModelConstants.GetQuoteField(330339, TradeClass.Stock);


		#region 关注人数字段

		/// <summary>
		/// 关注指数
		/// </summary>
		public static QuoteField GZJG { get; } = DataModelConstants.GetQuoteField(0x1F1, TradeClass.Stock);

		/// <summary>
		/// 0x400, which is 1024, declared between GZJG (0x1F1) and ZGQSR (0x417).
		/// </summary>
		public static QuoteField GM { get; } = DataModelConstants.GetQuoteField(0x400, TradeClass.Stock);
		/// <summary>
		/// 主观前瞻
		/// </summary>
		public static QuoteField ZGQSR { get; } = DataModelConstants.GetQuoteField(0x417, TradeClass.Stock);
		/// <summary>
		/// 0x419, which is 1049, the same id as BondResaleTriggerPrice's decimal 1049. Both names
		/// therefore resolve through one key.
		/// </summary>
		public static QuoteField HSJZ { get; } = DataModelConstants.GetQuoteField(0x419, TradeClass.Stock);
		/// <summary>
		/// 0x7E9, which is 2025, one above BondForceRedemptionPrice at 0x7E8 and one below PZ at
		/// 0x7EA.
		/// </summary>
		public static QuoteField SYGM { get; } = DataModelConstants.GetQuoteField(0x7E9, TradeClass.Stock);
		/// <summary>
		/// 盈利前值
		/// </summary>
		public static QuoteField CZJZ { get; } = DataModelConstants.GetQuoteField(0x7F7, TradeClass.Stock);
		/// <summary>
		/// 0x7F8, which is 2040, the same id BondResaleValue uses at the end of the class, so both
		/// names resolve through one key.
		/// </summary>
		public static QuoteField HSJG { get; } = DataModelConstants.GetQuoteField(0x7F8, TradeClass.Stock);
		/// <summary>
		/// 0x7F9, which is 2041, one above HSJG.
		/// </summary>
		public static QuoteField QQJZ { get; } = DataModelConstants.GetQuoteField(0x7F9, TradeClass.Stock);
		/// <summary>
		/// PZ,计划总价值
		/// </summary>
		public static QuoteField PZ { get; } = DataModelConstants.GetQuoteField(0x7EA, TradeClass.Stock);
		/// <summary>
		/// 展期类型
		/// </summary>
		public static QuoteField ZQYE { get; } = DataModelConstants.GetQuoteField(0x1F3, TradeClass.Stock);
		#endregion

		/// <summary>
		/// 最高N日
		/// </summary>
		public static QuoteField ZGJC { get; } = DataModelConstants.GetQuoteField(134442, TradeClass.Stock);
		/// <summary>
		/// 最高N点
		/// </summary>
		public static QuoteField ZGDM { get; } = DataModelConstants.GetQuoteField(134443, TradeClass.Stock);
		/// <summary>
		/// 592503. ZGJG through SellBackStatus run 592503 to 592510, one id per member in
		/// declaration order.
		/// </summary>
		public static QuoteField ZGJG { get; } = DataModelConstants.GetQuoteField(592503, TradeClass.Stock);
		/// <summary>
		/// 最高价格涨幅
		/// </summary>
		public static QuoteField ZGZF { get; } = DataModelConstants.GetQuoteField(592504, TradeClass.Stock);
		/// <summary>
		/// 592505, between ZGZF (592504) and ZGYJ (592506).
		/// </summary>
		public static QuoteField ZGJZ { get; } = DataModelConstants.GetQuoteField(592505, TradeClass.Stock);
		/// <summary>
		/// 最低价格波动
		/// </summary>
		public static QuoteField ZGYJ { get; } = DataModelConstants.GetQuoteField(592506, TradeClass.Stock);
		/// <summary>
		/// TopListClosingPrice,龙虎榜收盘价
		/// </summary>
		public static QuoteField TLKJ { get; } = DataModelConstants.GetQuoteField(592507, TradeClass.Stock);
		/// <summary>
		/// 最高价格的行业
		/// </summary>
		public static QuoteField ZGIndustry { get; } = DataModelConstants.GetQuoteField(592508, TradeClass.Stock);
		/// <summary>
		/// 转股状态
		/// </summary>
		public static QuoteField ConvertStatus { get; } = DataModelConstants.GetQuoteField(592509, TradeClass.Stock);
		/// <summary>
		/// 回售状态
		/// </summary>
		public static QuoteField SellBackStatus { get; } = DataModelConstants.GetQuoteField(592510, TradeClass.Stock);
		/// <summary>
		/// 票面利率
		/// </summary>
		public static QuoteField SQSY { get; } = DataModelConstants.GetQuoteField(199492, TradeClass.Stock);

		#region 可转债
		/// <summary>
		/// 强赎触发价
		/// </summary>
		public static QuoteField BondRedemptionTriggerPrice { get; } = DataModelConstants.GetQuoteField(1048, TradeClass.Stock);
		/// <summary>
		/// 回售触发价
		/// </summary>
		public static QuoteField BondResaleTriggerPrice { get; } = DataModelConstants.GetQuoteField(1049, TradeClass.Stock);
		/// <summary>
		/// 债券强制赎回价
		/// </summary>
		public static QuoteField BondForceRedemptionPrice { get; } = DataModelConstants.GetQuoteField(0x7E8, TradeClass.Stock);
		/// <summary>
		/// 债券回售金额
		/// </summary>
		public static QuoteField BondResaleValue { get; } = DataModelConstants.GetQuoteField(0x7F8, TradeClass.Stock);
		#endregion
	}
}
