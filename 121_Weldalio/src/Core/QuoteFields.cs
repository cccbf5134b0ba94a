/*
 * Defines a catalogue of quote field definitions, each exposed as a public static member holding a
 * QuoteField. Most entries are built by passing an integer id and TradeClass.Stock to
 * Data.DataModelConstants.GetQuoteField. The rest are constructed directly from an id, a literal
 * name, FieldDataType.INTEGER_TYPE and TradeClass.Stock. All of these initializers run once, top
 * to bottom, when the type is initialized, and an exception in any one of them fails the whole
 * type. BoldFieldList at the bottom collects five of the entries only after they have been
 * assigned, and IsValid uses that list together with separator to reject fields. Several members
 * share one id, such as m_nflag and rise_limit_count on 271, so they are built from the same
 * lookup argument.
 */
using Weldalio.Core.Data;
using System.ComponentModel.DataAnnotations;

namespace Weldalio.Core;

/// <summary>
/// 列表字段信息静态类
/// </summary>
public static class QuoteFields
{
    /// <summary>
    /// 是否为合法的字段
    /// </summary>
    /// <param name="qf"></param>
    /// <returns></returns>
    public static bool IsValid(this QuoteField qf)
    {
        // The result is false when qf is found in BoldFieldList or compares equal to separator,
        // and true otherwise. For example, QuoteFields.LRB.IsValid() is false because LRB is one
        // of the five list entries. SZBBD, built from the neighbouring id 8000006, is not among
        // those entries. The list test goes through List.Contains, which uses the element type's
        // Equals, while the separator test uses the != operator, so each check follows whichever
        // equality QuoteField defines for it. Since BoldFieldList is a public mutable field, the
        // answer reflects its contents at the moment of the call.
        return !BoldFieldList.Contains(qf) && qf != QuoteFields.separator;
    }
    /// <summary>
    /// 极光指数期
    /// </summary>
    public static QuoteField Extr
    {
        // Like every get-only auto-property in this class, this one is assigned once by its
        // initializer during type initialization and cannot be reassigned afterwards. Its lookup
        // id 32772 sits in a small run with market_time_zone (32769), market_time_index (32770)
        // and ServerDelay (32773).
        get;
    } = Data.DataModelConstants.GetQuoteField(32772, TradeClass.Stock);
    /// <summary>
    /// 3000号的市场状态(cq文件的市场状态名和语义不符合，要走3000的)
    /// </summary>
    /// <example>
    ///  <![CDATA[
    ///   <option>
    ///    <field>3000号的市场状态</field>
    ///    <field_name>市场状态</field_name>
    ///    <field_group>行情</field_group>
    ///    <discription></discription>
    ///    <field_type>0</field_type>
    ///    <id>271</id>
    ///    <valid>1</valid>
    ///    <full_name>3000号的市场状态</full_name>
    ///   </option>
    ///  ]]>
    /// </example>
    public static QuoteField m_nflag
    {
        // The argument 271 is the same value as the id element in the example above.
        // rise_limit_count further down is also built from 271, so both properties are produced
        // from one lookup id even though their summaries describe different things.
        get;
    } = Data.DataModelConstants.GetQuoteField(271, TradeClass.Stock);
    /// <summary>
    /// (加强剩余期限)
    /// </summary>
    public static QuoteField jlr
    {
        // C# identifiers are case-sensitive, so this jlr (id 625490) and the JLR property further
        // down (id 619) are separate members with different ids, and callers get whichever casing
        // they write.
        get;
    } = Data.DataModelConstants.GetQuoteField(625490, TradeClass.Stock);
    /// <summary>
    /// 增益率
    /// </summary>
    public static QuoteField zylrl
    {
        // Looked up with id 3279305. This is unrelated to the similarly spelled ZYLTGB (380) and
        // ZYZZL (134143) declared later.
        get;
    } = Data.DataModelConstants.GetQuoteField(3279305, TradeClass.Stock);
    /// <summary>
    /// 净值收益率
    /// </summary>
    public static QuoteField jzcsyl
    {
        // Built from id 3606985; no other member in this class passes that id.
        get;
    } = Data.DataModelConstants.GetQuoteField(3606985, TradeClass.Stock);
    /// <summary>
    /// 杠杆比率
    /// </summary>
    public static QuoteField krise_percent
    {
        // Built from id 3672520, while lever_ratio further down carries the same summary text but
        // uses 723642. The two therefore reach the lookup as different fields.
        get;
    } = Data.DataModelConstants.GetQuoteField(3672520, TradeClass.Stock);
    /// <summary>
    /// 平均成交价
    /// </summary>
    public static QuoteField kaverage_price
    {
        // Uses id 330184. average_price further down uses 2656718, so the two average-price
        // members are distinct lookups.
        get;
    } = Data.DataModelConstants.GetQuoteField(330184, TradeClass.Stock);

    /// <summary>
    /// 零(0)[数字,浮点数，0]
    /// </summary>
    public static QuoteField zero
    {
        // Id 0 is the lowest value passed anywhere in this class, and no other member reuses it.
        get;
    } = Data.DataModelConstants.GetQuoteField(0, TradeClass.Stock);
    /// <summary>
    /// 日期[数字，整数]
    /// </summary>
    public static QuoteField date_time
    {
        // Ids 1, 2 and 5 for date_time, market_type and full_code are passed exactly as written;
        // nothing in this class derives one id from another at run time.
        get;
    } = Data.DataModelConstants.GetQuoteField(1, TradeClass.Stock);
    /// <summary>
    /// 市场类型[数字，整数]
    /// </summary>
    public static QuoteField market_type
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2, TradeClass.Stock);
    /// <summary>
    /// 股票代码[数字，整数]
    /// </summary>
    public static QuoteField full_code
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(5, TradeClass.Stock);
    /// <summary>
    /// 时间戳[数字，整数]
    /// </summary>
    public static QuoteField time_stamp
    {
        // time_stamp (199) is declared between full_code (5) and prev_close (6). Declaration order
        // here does not follow id order, and order only matters for initialization relative to
        // BoldFieldList at the end.
        get;
    } = Data.DataModelConstants.GetQuoteField(199, TradeClass.Stock);
    /// <summary>
    /// 前收盘价[数字，整数]
    /// </summary>
    public static QuoteField prev_close
    {
        // prev_close through latest use the consecutive ids 6 to 10, and close, declared after
        // snew, continues with 11.
        get;
    } = Data.DataModelConstants.GetQuoteField(6, TradeClass.Stock);
    /// <summary>
    /// 开盘价[数字，整数]
    /// </summary>
    public static QuoteField open
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(7, TradeClass.Stock);
    /// <summary>
    /// 最高价[数字，整数]
    /// </summary>
    public static QuoteField high
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8, TradeClass.Stock);
    /// <summary>
    /// 最低价[数字，整数]
    /// </summary>
    public static QuoteField low
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(9, TradeClass.Stock);
    /// <summary>
    /// 最新价[数字，整数]
    /// </summary>
    public static QuoteField latest
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(10, TradeClass.Stock);
    /// <summary>
    /// 最新行情标志 0 =普通 1=新收盘最高最低 2=新开盘 3=新最高 4=新最低 5-新收盘均价 6-新涨停 7-新跌停 8-火线异动 9-垃圾UB[数字，整数]
    /// </summary>
    public static QuoteField snew
    {
        // The numbers listed in the summary are values this field carries, not lookup ids; the id
        // actually passed is 3837076.
        get;
    } = Data.DataModelConstants.GetQuoteField(3837076, TradeClass.Stock);
    /// <summary>
    /// 收盘价 n o-o v e对应[数字，整数]
    /// </summary>
    public static QuoteField close
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(11, TradeClass.Stock);
    /// <summary>
    /// 大小单标志[数字，整数]
    /// </summary>
    public static QuoteField volclass
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(12, TradeClass.Stock);
    /// <summary>
    /// 成交量(手)[数字，整数]
    /// </summary>
    public static QuoteField transaction_volume
    {
        // The lookup-based volume member on id 13; transaction_volume_shou below reuses the same
        // id through a direct constructor.
        get;
    } = Data.DataModelConstants.GetQuoteField(13, TradeClass.Stock);
    /// <summary>
    /// 成交量(手)[数字，整数]
    /// </summary>
    public static QuoteField transaction_volume_shou
    {
        // Instead of looking id 13 up, this builds a new QuoteField from the literal name,
        // INTEGER_TYPE and TradeClass.Stock. Its metadata therefore comes from these arguments
        // rather than from whatever the lookup returns for 13.
        get;
    } = new QuoteField(13,"总手", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 五日成交量(手)[数字，整数]
    /// </summary>
    public static QuoteField FiveDayTradingVolume
    {
        // Shares id 45 with transaction_volume_in_5_days further down, so both properties are
        // produced from the same lookup argument.
        get;
    } = Data.DataModelConstants.GetQuoteField(45, TradeClass.Stock);
    /// <summary>
    /// 外盘[数字，整数]
    /// </summary>
    public static QuoteField out_volume
    {
        // out_volume (14) and in_volume (15) follow transaction_volume (13) with consecutive ids.
        get;
    } = Data.DataModelConstants.GetQuoteField(14, TradeClass.Stock);
    /// <summary>
    /// 内盘[数字，整数]
    /// </summary>
    public static QuoteField in_volume
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(15, TradeClass.Stock);
    /// <summary>
    /// 现手数[数字，整数]
    /// </summary>
    public static QuoteField new_in_volume
    {
        // Uses 2820564, a different id from latest_transaction_volume (49) even though the names
        // are close.
        get;
    } = Data.DataModelConstants.GetQuoteField(2820564, TradeClass.Stock);
    /// <summary>
    /// 今开仓(手)[数字，整数]
    /// </summary>
    public static QuoteField open_vol
    {
        // open_vol (17), transaction_count (18), transaction_amount (19), buy_in (20) and buy_out
        // (21) take consecutive ids in declaration order.
        get;
    } = Data.DataModelConstants.GetQuoteField(17, TradeClass.Stock);
    /// <summary>
    /// 成交笔数[数字，整数]
    /// </summary>
    public static QuoteField transaction_count
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(18, TradeClass.Stock);
    /// <summary>
    /// 成交额[数字，整数]
    /// </summary>
    public static QuoteField transaction_amount
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(19, TradeClass.Stock);
    /// <summary>
    /// IOPV[数字，整数]
    /// </summary>
    public static QuoteField buy_in
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(20, TradeClass.Stock);
    /// <summary>
    /// NAV[数字，整数]
    /// </summary>
    public static QuoteField buy_out
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(21, TradeClass.Stock);
    /// <summary>
    /// 商家金额[数字，整数]
    /// </summary>
    public static QuoteField total_stock_count_in_current_kind
    {
        // Together with rise_count, fall_count, lead_index, rise_trend and fall_trend, this member
        // takes the consecutive ids 37 to 42 in declaration order.
        get;
    } = Data.DataModelConstants.GetQuoteField(37, TradeClass.Stock);
    /// <summary>
    /// 上涨家数[数字，整数]
    /// </summary>
    public static QuoteField rise_count
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(38, TradeClass.Stock);
    /// <summary>
    /// 下跌家数[数字，整数]
    /// </summary>
    public static QuoteField fall_count
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(39, TradeClass.Stock);
    /// <summary>
    /// 领先指标[数字，整数]
    /// </summary>
    public static QuoteField lead_index
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(40, TradeClass.Stock);
    /// <summary>
    /// 上涨趋势[数字，整数]
    /// </summary>
    public static QuoteField rise_trend
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(41, TradeClass.Stock);
    /// <summary>
    /// 下跌趋势[数字，整数]
    /// </summary>
    public static QuoteField fall_trend
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(42, TradeClass.Stock);
    /// <summary>
    /// 量比[数字，整数]
    /// </summary>
    public static QuoteField transaction_volume_in_5_days
    {
        // Shares id 45 with FiveDayTradingVolume declared earlier, so both properties come from
        // the same lookup argument.
        get;
    } = Data.DataModelConstants.GetQuoteField(45, TradeClass.Stock);
    /// <summary>
    /// 1分钟涨幅%[数字，整数]
    /// </summary>
    public static QuoteField rise_per_five_minutes
    {
        // Built from id 48, which comes just before latest_transaction_volume's 49.
        get;
    } = Data.DataModelConstants.GetQuoteField(48, TradeClass.Stock);
    /// <summary>
    /// 现手[数字，整数]
    /// </summary>
    public static QuoteField latest_transaction_volume
    {
        // latest_transaction_volume_shou, declared right after, constructs its own QuoteField from
        // the same id 49. It is a plain public static field rather than a get-only property, so it
        // can be replaced by assignment while this property cannot.
        get;
    } = Data.DataModelConstants.GetQuoteField(49, TradeClass.Stock);
    /// <summary>
    /// 现手(股)[数字，整数]
    /// </summary>
    public static QuoteField latest_transaction_volume_shou = new QuoteField(49, "现手",FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 证券名称[数字，整数]
    /// </summary>
    public static QuoteField security_name
    {
        // security_name (55) and trade_time (56) are adjacent ids, directly after the 53 and 54
        // used by NOrderHeader_item and index_futures_average further down.
        get;
    } = Data.DataModelConstants.GetQuoteField(55, TradeClass.Stock);
    /// <summary>
    /// 成交时间[数字，整数]
    /// </summary>
    public static QuoteField trade_time
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(56, TradeClass.Stock);
    /// <summary>
    /// 行情异动 火箭(-1) -盾牌(-2)-火炬(-3)-高(-4)-停[数字，整数]
    /// </summary>
    public static QuoteField unusual_type
    {
        // unusual_type uses 61 and unusual_color uses 64. The value codes listed in their
        // summaries are contents, not ids.
        get;
    } = Data.DataModelConstants.GetQuoteField(61, TradeClass.Stock);
    /// <summary>
    /// 行情异动类型 1：向下异动，2：向上异动，3：大幅异动上涨，4：大幅异动下跌，5：大跌停开，6：高位大跌，7：低位反抽[数字，整数]
    /// </summary>
    public static QuoteField unusual_color
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(64, TradeClass.Stock);
    /// <summary>
    /// 昨结算[数字，整数]
    /// </summary>
    public static QuoteField pre_settlement
    {
        // Uses id 66, one above position (65), which is declared much later.
        get;
    } = Data.DataModelConstants.GetQuoteField(66, TradeClass.Stock);
    /// <summary>
    /// 昨结算[数字，整数]
    /// </summary>
    public static QuoteField spot_price = Data.DataModelConstants.GetQuoteField(2011, TradeClass.Stock);
    /// <summary>
    /// This member and futures_spot_price below are plain public static fields, like spot_price
    /// above. They are initialized in the same top-to-bottom sequence as the properties, but any
    /// code can overwrite the stored value later. They use the adjacent ids 901023 and 901024.
    /// </summary>
    public static QuoteField futures_base_diff = Data.DataModelConstants.GetQuoteField(901023, TradeClass.Stock);
    /// <summary>
    /// spot_price above uses 2011, while this futures variant uses 901024, so the two spot prices
    /// are separate lookups.
    /// </summary>
    public static QuoteField futures_spot_price = Data.DataModelConstants.GetQuoteField(901024, TradeClass.Stock);
    /// <summary>
    /// 涨停价[数字，整数]
    /// </summary>
    public static QuoteField upperlim
    {
        // upperlim (69) and lowerlim (70) sit just below position_increase (71) and
        // settlement_price (72), which are declared later.
        get;
    } = Data.DataModelConstants.GetQuoteField(69, TradeClass.Stock);
    /// <summary>
    /// 跌停价[数字，整数]
    /// </summary>
    public static QuoteField lowerlim
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(70, TradeClass.Stock);
    /// <summary>
    /// 行业性质[数字，整数]
    /// </summary>
    public static QuoteField industry
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(84, TradeClass.Stock);
    /// <summary>
    /// 特殊标志[数字，整数]
    /// </summary>
    public static QuoteField sign
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(85, TradeClass.Stock);
    /// <summary>
    /// A股流通股本[数字，整数]
    /// </summary>
    public static QuoteField shared_capitalization
    {
        // shared_capitalization takes 90 and total_capitalization takes 92. HQSYL, declared near
        // the end, uses the 91 between them.
        get;
    } = Data.DataModelConstants.GetQuoteField(90, TradeClass.Stock);
    /// <summary>
    /// 总股本[数字，整数]
    /// </summary>
    public static QuoteField total_capitalization
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(92, TradeClass.Stock);
    /// <summary>
    /// 每手股数[数字，整数]
    /// </summary>
    public static QuoteField trading_count
    {
        // trading_count (93) and trading_unit (94) continue directly from total_capitalization's
        // 92.
        get;
    } = Data.DataModelConstants.GetQuoteField(93, TradeClass.Stock);
    /// <summary>
    /// 每点金额[数字，整数]
    /// </summary>
    public static QuoteField trading_unit
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(94, TradeClass.Stock);
    /// <summary>
    /// 52周最高[数字，整数]
    /// </summary>
    public static QuoteField year_high
    {
        // year_high and year_low (95, 96) share their summaries with ZGJ52Z and ZDJ52Z (970, 971)
        // and with FiftyTwoWeeksHighest and FiftyTwoWeeksLowest (199590, 199591). That makes three
        // distinct id pairs for the same wording.
        get;
    } = Data.DataModelConstants.GetQuoteField(95, TradeClass.Stock);
    /// <summary>
    /// 52周最低[数字，整数]
    /// </summary>
    public static QuoteField year_low
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(96, TradeClass.Stock);
    /// <summary>
    /// 买均价[数字，整数]
    /// </summary>
    public static QuoteField avg_buy_price
    {
        // avg_buy_price, all_buy_count, avg_sell_price and all_sell_count take 122 to 125. That
        // run begins right after ask_count_10's 121.
        get;
    } = Data.DataModelConstants.GetQuoteField(122, TradeClass.Stock);
    /// <summary>
    /// 买总笔数[数字，整数]
    /// </summary>
    public static QuoteField all_buy_count
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(123, TradeClass.Stock);
    /// <summary>
    /// 卖均价[数字，整数]
    /// </summary>
    public static QuoteField avg_sell_price
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(124, TradeClass.Stock);
    /// <summary>
    /// 卖总笔数[数字，整数]
    /// </summary>
    public static QuoteField all_sell_count
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(125, TradeClass.Stock);
    /// <summary>
    /// 停牌标记[数字，整数]
    /// </summary>
    public static QuoteField stop_brand
    {
        // stop_brand uses 127, and TPBZ near the end uses the next id, 128.
        get;
    } = Data.DataModelConstants.GetQuoteField(127, TradeClass.Stock);
    /// <summary>
    /// 品种类别[数字，整数]
    /// </summary>
    public static QuoteField stock_type
    {
        // Shares id 130 with PMGXL declared near the end, so both are built from the same lookup
        // argument.
        get;
    } = Data.DataModelConstants.GetQuoteField(130, TradeClass.Stock);
    /// <summary>
    /// 委比差[数字，整数]
    /// </summary>
    public static QuoteField lower_spread
    {
        // Uses 191, outside the consecutive runs around it.
        get;
    } = Data.DataModelConstants.GetQuoteField(191, TradeClass.Stock);
    /// <summary>
    /// 大买[数字，整数]
    /// </summary>
    public static QuoteField BIGBUYMONEY1
    {
        // The BIGBUYMONEY/BIGSELLMONEY pairs use 223/224 for 1, 225/226 for 2 and 237/238 for 4.
        // Pair 3 is declared further down at 259/260, so the suffix does not give the id order.
        get;
    } = Data.DataModelConstants.GetQuoteField(223, TradeClass.Stock);
    /// <summary>
    /// 大卖[数字，整数]
    /// </summary>
    public static QuoteField BIGSELLMONEY1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(224, TradeClass.Stock);
    /// <summary>
    /// 中买[数字，整数]
    /// </summary>
    public static QuoteField BIGBUYMONEY2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(225, TradeClass.Stock);
    /// <summary>
    /// 中卖[数字，整数]
    /// </summary>
    public static QuoteField BIGSELLMONEY2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(226, TradeClass.Stock);
    /// <summary>
    /// 小买[数字，整数]
    /// </summary>
    public static QuoteField BIGBUYMONEY4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(237, TradeClass.Stock);
    /// <summary>
    /// 小卖[数字，整数]
    /// </summary>
    public static QuoteField BIGSELLMONEY4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(238, TradeClass.Stock);
    /// <summary>
    /// 大净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGBUYMONEY1
    {
        // The P_BIGBUYMONEY/P_BIGSELLMONEY pairs take 227/228 and 229/230 here, and 261/262 for
        // pair 3. Buy always takes the lower id of each pair.
        get;
    } = Data.DataModelConstants.GetQuoteField(227, TradeClass.Stock);
    /// <summary>
    /// 大净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGSELLMONEY1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(228, TradeClass.Stock);
    /// <summary>
    /// 中净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGBUYMONEY2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(229, TradeClass.Stock);
    /// <summary>
    /// 中净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGSELLMONEY2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(230, TradeClass.Stock);
    /// <summary>
    /// 小净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGBUYMONEY3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(261, TradeClass.Stock);
    /// <summary>
    /// 小净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGSELLMONEY3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(262, TradeClass.Stock);
    /// <summary>
    /// 涨跌标识[数字，整数]
    /// </summary>
    public static QuoteField PRETYPE
    {
        // Uses 2299, unrelated to the order-size ids around it.
        get;
    } = Data.DataModelConstants.GetQuoteField(2299, TradeClass.Stock);
    /// <summary>
    /// 大买[数字，整数]
    /// </summary>
    public static QuoteField BIGBUY1
    {
        // BIGBUY1 through BIGSELL4 and the P_BIG members fill 201 to 214 in this order: BIGBUY1
        // 201, BIGSELL1 202, BIGBUY2 203, BIGSELL2 204, BIGBUY3 205, BIGSELL3 206, P_BIGBUY1 to
        // P_BIGSELL3 207 to 212, then BIGBUY4 213 and BIGSELL4 214.
        get;
    } = Data.DataModelConstants.GetQuoteField(201, TradeClass.Stock);
    /// <summary>
    /// 大卖[数字，整数]
    /// </summary>
    public static QuoteField BIGSELL1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(202, TradeClass.Stock);
    /// <summary>
    /// 中买[数字，整数]
    /// </summary>
    public static QuoteField BIGBUY2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(203, TradeClass.Stock);
    /// <summary>
    /// 中卖[数字，整数]
    /// </summary>
    public static QuoteField BIGSELL2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(204, TradeClass.Stock);
    /// <summary>
    /// 小买[数字，整数]
    /// </summary>
    public static QuoteField BIGBUY3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(205, TradeClass.Stock);
    /// <summary>
    /// 小卖[数字，整数]
    /// </summary>
    public static QuoteField BIGSELL3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(206, TradeClass.Stock);
    /// <summary>
    /// 大净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGBUY1
    {
        // P_BIGBUY1 starts at 207, so for k from 1 to 3 the P_BIGBUYk id is 205 + 2k and the
        // P_BIGSELLk id is 206 + 2k; for example, P_BIGSELL2 is 206 + 4 = 210.
        get;
    } = Data.DataModelConstants.GetQuoteField(207, TradeClass.Stock);
    /// <summary>
    /// 大净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGSELL1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(208, TradeClass.Stock);
    /// <summary>
    /// 中净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGBUY2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(209, TradeClass.Stock);
    /// <summary>
    /// 中净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGSELL2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(210, TradeClass.Stock);
    /// <summary>
    /// 小净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGBUY3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(211, TradeClass.Stock);
    /// <summary>
    /// 小净额[数字，整数]
    /// </summary>
    public static QuoteField P_BIGSELL3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(212, TradeClass.Stock);
    /// <summary>
    /// 小买[数字，整数]
    /// </summary>
    public static QuoteField BIGBUY4
    {
        // Level 4 breaks the 201–206 pattern of levels 1 to 3 and comes after the P_BIG members,
        // at 213 and 214.
        get;
    } = Data.DataModelConstants.GetQuoteField(213, TradeClass.Stock);
    /// <summary>
    /// 小卖[数字，整数]
    /// </summary>
    public static QuoteField BIGSELL4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(214, TradeClass.Stock);
    /// <summary>
    /// 大买额[数字，整数]
    /// </summary>
    public static QuoteField BUYMONEY5
    {
        // BUYMONEY5 (250) and SELLMONEY5 (251) are adjacent, buy first.
        get;
    } = Data.DataModelConstants.GetQuoteField(250, TradeClass.Stock);
    /// <summary>
    /// 大卖额[数字，整数]
    /// </summary>
    public static QuoteField SELLMONEY5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(251, TradeClass.Stock);
    /// <summary>
    /// 小额[数字，整数]
    /// </summary>
    public static QuoteField BIGBUYMONEY3
    {
        // Declared here, away from pairs 1, 2 and 4; these use 259 and 260, just below
        // P_BIGBUYMONEY3's 261.
        get;
    } = Data.DataModelConstants.GetQuoteField(259, TradeClass.Stock);
    /// <summary>
    /// 小额[数字，整数]
    /// </summary>
    public static QuoteField BIGSELLMONEY3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(260, TradeClass.Stock);
    /// <summary>
    /// 涨停家数[数字，整数]
    /// </summary>
    public static QuoteField rise_limit_count
    {
        // Shares id 271 with m_nflag at the top of the class; both property initializers pass the
        // same id.
        get;
    } = Data.DataModelConstants.GetQuoteField(271, TradeClass.Stock);
    /// <summary>
    /// 跌停家数[数字，整数]
    /// </summary>
    public static QuoteField fall_limit_count
    {
        // Uses 272, one above the shared 271.
        get;
    } = Data.DataModelConstants.GetQuoteField(272, TradeClass.Stock);
    /// <summary>
    /// 52周最高[数字，整数]
    /// </summary>
    public static QuoteField ZGJ52Z
    {
        // ZGJ52Z and ZDJ52Z use 970 and 971, separate from year_high/year_low (95/96) despite the
        // identical summaries.
        get;
    } = Data.DataModelConstants.GetQuoteField(970, TradeClass.Stock);
    /// <summary>
    /// 52周最低[数字，整数]
    /// </summary>
    public static QuoteField ZDJ52Z
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(971, TradeClass.Stock);
    /// <summary>
    /// 年初以来涨幅% [数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField Ux_rate
    {
        // Ux_rate (980) and exchange_rate (981) are adjacent. YBTRMB, declared later, uses 983.
        get;
    } = Data.DataModelConstants.GetQuoteField(980, TradeClass.Stock);
    /// <summary>
    /// 汇率[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField exchange_rate
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(981, TradeClass.Stock);
    /// <summary>
    /// 融资净买入[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField rz_money
    {
        // rz_money (1384) and rq_money (1385) continue the run that ZDMRJE through BDMCJE start at
        // 1380.
        get;
    } = Data.DataModelConstants.GetQuoteField(1384, TradeClass.Stock);
    /// <summary>
    /// 融券净卖出[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField rq_money
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1385, TradeClass.Stock);
    /// <summary>
    /// AH股溢价[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField AH_PREMIUM
    {
        // Uses 2597. No other member in this class is built from it.
        get;
    } = Data.DataModelConstants.GetQuoteField(2597, TradeClass.Stock);
    /// <summary>
    /// 对指数影响点数[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField zxb_contribution
    {
        // zxb_contribution (2649) and cyb_contribution (2650) are adjacent, while contribution and
        // the two section fields take 2708, 2709 and 2710.
        get;
    } = Data.DataModelConstants.GetQuoteField(2649, TradeClass.Stock);
    /// <summary>
    /// 对指数影响点数[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField cyb_contribution
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2650, TradeClass.Stock);
    /// <summary>
    /// 对大盘指数影响点数[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField contribution
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2708, TradeClass.Stock);
    /// <summary>
    /// 区间涨幅% [数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField section_rise_percentage
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2709, TradeClass.Stock);
    /// <summary>
    /// 区间成交量[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField section_volume
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2710, TradeClass.Stock);
    /// <summary>
    /// 买一价[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField BUYPRICE1
    {
        // BUYPRICE1 (20504) and SELLPRICE1 (20510) are a different pair of ids from bid_price_1
        // (24) and ask_price_1 (30), so the top-of-book prices can be requested through either
        // pair.
        get;
    } = Data.DataModelConstants.GetQuoteField(20504, TradeClass.Stock);

    /// <summary>
    /// 卖一价[数字，浮点数，2位小数]
    /// </summary>
    public static QuoteField SELLPRICE1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(20510, TradeClass.Stock);
    /// <summary>
    /// 振幅% [数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField rise_percentage
    {
        // Looked up with 199112. amplitude, declared further down, uses 526792, so these are two
        // separate lookups.
        get;
    } = Data.DataModelConstants.GetQuoteField(199112, TradeClass.Stock);
    /// <summary>
    /// 涨跌[数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField Change
    {
        // Uses 199464, distinct from rise_amount (264648) and kzhangdie (2558408), which are also
        // change-related members.
        get;
    } = Data.DataModelConstants.GetQuoteField(199464, TradeClass.Stock);
    /// <summary>
    /// 52周最高[数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField FiftyTwoWeeksHighest
    {
        // The third 52-week pair in this class, on 199590 and 199591.
        get;
    } = Data.DataModelConstants.GetQuoteField(199590, TradeClass.Stock);
    /// <summary>
    /// 52周最低[数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField FiftyTwoWeeksLowest
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199591, TradeClass.Stock);
    /// <summary>
    /// 每手均价 =成交额/成交量(?是增仓,手的均价??)[数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField rise_amount
    {
        // Uses 264648; rise_amountplus near the end is a separate lookup on 900220.
        get;
    } = Data.DataModelConstants.GetQuoteField(264648, TradeClass.Stock);
    /// <summary>
    /// 5日涨跌幅[数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField Change5DayPercentage
    {
        // The 5-day and 10-day members use 330204 and 330203, with the longer period on the lower
        // id, and 60-day uses 330201. These ids cannot be inferred from the period by counting.
        get;
    } = Data.DataModelConstants.GetQuoteField(330204, TradeClass.Stock);
    /// <summary>
    /// 10日涨跌幅% [数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField Change10DayPercentage
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330203, TradeClass.Stock);
    /// <summary>
    /// 20日涨跌幅% [数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField Change20DayPercentage
    {
        // 20-day (199639), 120-day (527708) and 250-day (330743) come from unrelated ranges. The
        // ZHANGDIFU_5D/10D/20D members use yet another set, 3250 to 3252.
        get;
    } = Data.DataModelConstants.GetQuoteField(199639, TradeClass.Stock);
    /// <summary>
    /// 120日涨跌幅% [数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField Change120DayPercentage
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(527708, TradeClass.Stock);
    /// <summary>
    /// 250日涨跌幅% [数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField Change250DayPercentage
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330743, TradeClass.Stock);
    /// <summary>
    /// 周期涨幅[数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField PerriodicChangePercentage
    {
        // Uses 265387, separate from every N-day change member above.
        get;
    } = Data.DataModelConstants.GetQuoteField(265387, TradeClass.Stock);
    /// <summary>
    /// 大笔流入[数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField big_trade_money
    {
        // Uses 264935; no other member in this class passes it.
        get;
    } = Data.DataModelConstants.GetQuoteField(264935, TradeClass.Stock);
    /// <summary>
    /// 60日涨跌幅% [数字，浮点数，3位小数]
    /// </summary>
    public static QuoteField Change60DayPercentage
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330201, TradeClass.Stock);
    /// <summary>
    /// 竞价换手率% [数字，浮点数，4位小数]
    /// </summary>
    public static QuoteField AuctionTurnoverRate
    {
        // The turnover-related members use scattered ids: 330242 here, 1968584, 68295 and 2561
        // below, and HIS_HUANSHOU uses 7997896.
        get;
    } = Data.DataModelConstants.GetQuoteField(330242, TradeClass.Stock);
    /// <summary>
    /// 换手(%) [数字，浮点数，4位小数]
    /// </summary>
    public static QuoteField turnover_rate
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1968584, TradeClass.Stock);
    /// <summary>
    /// 量比(%) [数字，浮点数，4位小数]
    /// </summary>
    public static QuoteField turnover_NewYestodayrate
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(68295, TradeClass.Stock);
    /// <summary>
    /// 实际换手率% [数字，浮点数，4位小数]
    /// </summary>
    public static QuoteField real_turnover_rate
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2561, TradeClass.Stock);
    /// <summary>
    /// 期股联动上证期货涨幅(%百分比) [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField futures_rise_percentage
    {
        // The futures linkage members use 3082712, 3148248, 133778 and 133773. futures_price_diff
        // and open_close_position are five apart.
        get;
    } = Data.DataModelConstants.GetQuoteField(3082712, TradeClass.Stock);
    /// <summary>
    /// 期股联动上证期货涨跌 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField futures_rise_amount
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3148248, TradeClass.Stock);
    /// <summary>
    /// 期股联动上证期货与上证指数价差 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField futures_price_diff
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(133778, TradeClass.Stock);
    /// <summary>
    /// 标的涨跌(%百分比) [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField subject_rise
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(625676, TradeClass.Stock);
    /// <summary>
    /// 期股联动折溢价 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField open_close_position
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(133773, TradeClass.Stock);
    /// <summary>
    /// 日增仓 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField position_increase_daily
    {
        // position_increase_daily (920456) is separate from position_increase (71), which is
        // declared later.
        get;
    } = Data.DataModelConstants.GetQuoteField(920456, TradeClass.Stock);
    /// <summary>
    /// 持仓合约数 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField open_position
    {
        // open_position uses 1247699 and close_position uses 1378771; neither is near position
        // (65).
        get;
    } = Data.DataModelConstants.GetQuoteField(1247699, TradeClass.Stock);
    /// <summary>
    /// 平仓合约数 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField close_position
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1378771, TradeClass.Stock);
    /// <summary>
    /// 期股联动上证期货相对百元佣金率 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField futures_commission_ratio
    {
        // futures_commission_ratio/difference (1837518/1903054) form one of four ratio/difference
        // pairs. The others are commission_*, Level2commission_* and market_commission_*, each
        // with its own ids.
        get;
    } = Data.DataModelConstants.GetQuoteField(1837518, TradeClass.Stock);
    /// <summary>
    /// 期股联动上证期货相对百元佣金差 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField futures_commission_difference
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1903054, TradeClass.Stock);
    /// <summary>
    /// 认购认沽标志 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField option_callput_flag
    {
        // option_callput_flag uses 148. calltype and puttype near the end are constructed directly
        // on 900110 and 900112 instead.
        get;
    } = Data.DataModelConstants.GetQuoteField(148, TradeClass.Stock);
    /// <summary>
    /// 期权行权价 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField option_exercise_price
    {
        // option_exercise_price (280) is a lookup. exerciseprice near the end is a direct
        // construction on 900111.
        get;
    } = Data.DataModelConstants.GetQuoteField(280, TradeClass.Stock);
    /// <summary>
    /// 期权行权日 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField option_exercise_day
    {
        // option_exercise_day (283) and option_expire_day (284) sit just after TransactionStatus
        // (281) and HKMarketStatus (282), which are declared later.
        get;
    } = Data.DataModelConstants.GetQuoteField(283, TradeClass.Stock);
    /// <summary>
    /// 期权到期日 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField option_expire_day
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(284, TradeClass.Stock);
    /// <summary>
    /// 期权标识 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField option_info
    {
        // option_info uses 143, one below TASCode's 144.
        get;
    } = Data.DataModelConstants.GetQuoteField(143, TradeClass.Stock);
    /// <summary>
    /// 历史波动率 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField history_volatility
    {
        // history_volatility (723853) is followed by delta, gamma, rho, theta and vega on 723854
        // to 723858, consecutive in declaration order.
        get;
    } = Data.DataModelConstants.GetQuoteField(723853, TradeClass.Stock);
    /// <summary>
    /// 杠杆比率 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField lever_ratio
    {
        // lever_ratio (723642), maturity_premia (723643), time_value (723641) and inner_value
        // (723646) share a range but are not declared in id order.
        get;
    } = Data.DataModelConstants.GetQuoteField(723642, TradeClass.Stock);
    /// <summary>
    /// 溢价率 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField maturity_premia
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(723643, TradeClass.Stock);
    /// <summary>
    /// 时间价值 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField time_value
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(723641, TradeClass.Stock);
    /// <summary>
    /// 内涵价值 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField inner_value
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(723646, TradeClass.Stock);
    /// <summary>
    /// 内涵价值 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField implied_volatility
    {
        // Uses 920341, and theory_price takes the next id, 920342.
        get;
    } = Data.DataModelConstants.GetQuoteField(920341, TradeClass.Stock);
    /// <summary>
    /// 期权理论价格 [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField theory_price
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(920342, TradeClass.Stock);
    /// <summary>
    /// Delta [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField delta
    {
        // Each of the five sensitivity members is one above the previous, so vega = 723854 + 4 =
        // 723858.
        get;
    } = Data.DataModelConstants.GetQuoteField(723854, TradeClass.Stock);
    /// <summary>
    /// Gamma [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField gamma
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(723855, TradeClass.Stock);
    /// <summary>
    /// Rho [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField rho
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(723856, TradeClass.Stock);
    /// <summary>
    /// Theta [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField theta
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(723857, TradeClass.Stock);
    /// <summary>
    /// Vega [数字，浮点数，5位小数]
    /// </summary>
    public static QuoteField vega
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(723858, TradeClass.Stock);
    /// <summary>
    /// 真实杠杆比率 [数字，浮点数，6位小数]
    /// </summary>
    public static QuoteField real_lever_ratio
    {
        // real_lever_ratio (2980) is a separate lookup from both lever_ratio (723642) and
        // krise_percent (3672520).
        get;
    } = Data.DataModelConstants.GetQuoteField(2980, TradeClass.Stock);
    /// <summary>
    /// 全日均值贡献 [数字，浮点数，11位小数]
    /// </summary>
    public static QuoteField all_day_contribution
    {
        // Uses 592544. DATE1, declared later, is a direct construction on the nearby 592550.
        get;
    } = Data.DataModelConstants.GetQuoteField(592544, TradeClass.Stock);
    /// <summary>
    /// 总买盘[数字，整数]
    /// </summary>
    public static QuoteField bid_count
    {
        // bid_count (22) and ask_count (23) are aggregate members, separate from the per-level
        // bid_count_1 (25) and ask_count_1 (31).
        get;
    } = Data.DataModelConstants.GetQuoteField(22, TradeClass.Stock);
    /// <summary>
    /// 总卖盘[数字，整数]
    /// </summary>
    public static QuoteField ask_count
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(23, TradeClass.Stock);
    /// <summary>
    /// 买一价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_1
    {
        // Levels 1 to 3 alternate price and count: bid uses 24/25, 26/27 and 28/29, and ask uses
        // 30/31, 32/33 and 34/35. For example, bid_count_3 = 29.
        get;
    } = Data.DataModelConstants.GetQuoteField(24, TradeClass.Stock);
    /// <summary>
    /// 买盘深度[数字，整数]
    /// </summary>
    public static QuoteField weiduoMairu_count
    {
        // Declared between bid levels but built from 182, outside the order-book ranges.
        get;
    } = Data.DataModelConstants.GetQuoteField(182, TradeClass.Stock);
    /// <summary>
    /// 买一量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(25, TradeClass.Stock);
    /// <summary>
    /// 买二价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(26, TradeClass.Stock);
    /// <summary>
    ///买二量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(27, TradeClass.Stock);
    /// <summary>
    /// 买三价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(28, TradeClass.Stock);
    /// <summary>
    ///买三量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(29, TradeClass.Stock);
    /// <summary>
    /// 买四价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_4
    {
        // Levels 4 and 5 move to 150–157. Bid takes 150/151 and 154/155, while ask takes 152/153
        // and 156/157, so bid and ask interleave in blocks of two.
        get;
    } = Data.DataModelConstants.GetQuoteField(150, TradeClass.Stock);
    /// <summary>
    ///买四量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(151, TradeClass.Stock);
    /// <summary>
    /// 买五价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(154, TradeClass.Stock);
    /// <summary>
    ///买五量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(155, TradeClass.Stock);
    /// <summary>
    /// 卖一价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_1
    {
        // ask_price_1 uses 30, directly after bid_count_3's 29, and ask levels 1 to 3 end at 35.
        get;
    } = Data.DataModelConstants.GetQuoteField(30, TradeClass.Stock);
    /// <summary>
    ///卖一量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(31, TradeClass.Stock);
    /// <summary>
    /// 卖二价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(32, TradeClass.Stock);
    /// <summary>
    ///卖二量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(33, TradeClass.Stock);
    /// <summary>
    /// 卖三价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(34, TradeClass.Stock);
    /// <summary>
    ///卖三量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(35, TradeClass.Stock);
    /// <summary>
    /// 卖四价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(152, TradeClass.Stock);
    /// <summary>
    ///卖四量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(153, TradeClass.Stock);
    /// <summary>
    /// 卖五价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(156, TradeClass.Stock);
    /// <summary>
    ///卖五量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(157, TradeClass.Stock);
    /// <summary>
    /// 买六价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_6
    {
        // Levels 6 to 10 each take four consecutive ids in the order bid price, bid count, ask
        // price, ask count. Level n starts at 102 + 4(n − 6); for example, level 7 uses 106 for
        // bid price and 109 for ask count.
        get;
    } = Data.DataModelConstants.GetQuoteField(102, TradeClass.Stock);
    /// <summary>
    /// 买七价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(106, TradeClass.Stock);
    /// <summary>
    /// 买八价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(110, TradeClass.Stock);
    /// <summary>
    /// 买九价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(114, TradeClass.Stock);
    /// <summary>
    /// 买十价[浮点数，3位小数]
    /// </summary>
    public static QuoteField bid_price_10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(118, TradeClass.Stock);
    /// <summary>
    /// 买六量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_6
    {
        // bid_count_n for levels 6 to 10 is 103 + 4(n − 6), so bid_count_10 = 119.
        get;
    } = Data.DataModelConstants.GetQuoteField(103, TradeClass.Stock);
    /// <summary>
    /// 买七量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(107, TradeClass.Stock);
    /// <summary>
    /// 买八量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(111, TradeClass.Stock);
    /// <summary>
    /// 买九量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(115, TradeClass.Stock);
    /// <summary>
    /// 买十量[数字，整数]
    /// </summary>
    public static QuoteField bid_count_10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(119, TradeClass.Stock);
    /// <summary>
    /// 卖六价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_6
    {
        // ask_price_n for levels 6 to 10 is 104 + 4(n − 6), so ask_price_8 = 112.
        get;
    } = Data.DataModelConstants.GetQuoteField(104, TradeClass.Stock);
    /// <summary>
    /// 卖七价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(108, TradeClass.Stock);
    /// <summary>
    /// 卖八价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(112, TradeClass.Stock);
    /// <summary>
    /// 卖九价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(116, TradeClass.Stock);
    /// <summary>
    /// 卖十价[浮点数，3位小数]
    /// </summary>
    public static QuoteField ask_price_10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(120, TradeClass.Stock);
    /// <summary>
    /// 卖六量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_6
    {
        // ask_count_n for levels 6 to 10 is 105 + 4(n − 6). ask_count_10 therefore ends the order
        // book at 121, just before avg_buy_price's 122.
        get;
    } = Data.DataModelConstants.GetQuoteField(105, TradeClass.Stock);
    /// <summary>
    /// 卖七量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(109, TradeClass.Stock);
    /// <summary>
    /// 卖八量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(113, TradeClass.Stock);
    /// <summary>
    /// 卖九量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(117, TradeClass.Stock);
    /// <summary>
    /// 卖十量[数字，整数]
    /// </summary>
    public static QuoteField ask_count_10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(121, TradeClass.Stock);
    /// <summary>
    /// 融资融券标的证券代码
    /// </summary>
    public static QuoteField commission_ratio
    {
        // Uses 461256, with commission_difference on 395720. The summaries on these two do not
        // match the names, and the ids are what reach the lookup.
        get;
    } = Data.DataModelConstants.GetQuoteField(461256, TradeClass.Stock);
    /// <summary>
    /// 融资融券标的证券名称
    /// </summary>
    public static QuoteField commission_difference
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(395720, TradeClass.Stock);

    /// <summary>
    /// The Level2 pair takes the adjacent ids 625318 and 625319, ratio first.
    /// </summary>
    public static QuoteField Level2commission_ratio
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(625318, TradeClass.Stock);
    public static QuoteField Level2commission_difference
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(625319, TradeClass.Stock);

    /// <summary>
    /// The market-wide pair uses 1509832 and 1575368, which are not adjacent.
    /// </summary>
    public static QuoteField market_commission_ratio
   {
        get;
    } = Data.DataModelConstants.GetQuoteField(1509832, TradeClass.Stock);
    public static QuoteField market_commission_difference
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1575368, TradeClass.Stock);
    /// <summary>
    /// Uses 3902271; no other member in this class shares it.
    /// </summary>
    public static QuoteField MGSY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3902271, TradeClass.Stock);
    /// <summary>
    /// market_time_zone (32769) and market_time_index (32770) begin the small run that continues
    /// with Extr (32772) and ServerDelay (32773).
    /// </summary>
    public static QuoteField market_time_zone
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(32769, TradeClass.Stock);
    public static QuoteField market_time_index
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(32770, TradeClass.Stock);



    /// <summary>
    /// 排序总数[字符串，文本，整数]
    /// </summary>
    public static QuoteField ranking_total_count
    {
        // Shares id 34056 with total_count declared later, so both are built from one lookup
        // argument.
        get;
    } = Data.DataModelConstants.GetQuoteField(34056, TradeClass.Stock);
    /// <summary>
    /// 所以A股流通股本[字符串，文本，整数]
    /// </summary>
    public static QuoteField outstanding_shares
    {
        // Uses 407. The nearby total_capital_stock uses 402, which ZGB also uses.
        get;
    } = Data.DataModelConstants.GetQuoteField(407, TradeClass.Stock);
    /// <summary>
    /// Shares 402 with ZGB further down.
    /// </summary>
    public static QuoteField total_capital_stock
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(402, TradeClass.Stock);
    /// <summary>
    /// Uses 575, one above WFPLR (574), which is declared later.
    /// </summary>
    public static QuoteField total_shareholders_equity
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(575, TradeClass.Stock);
    /// <summary>
    /// 每股收益[字符串，文本，两位小数]
    /// </summary>
    public static QuoteField business_volume
    {
        // business_volume uses 2083. business_total and YYZSR both use the next id, 2084.
        get;
    } = Data.DataModelConstants.GetQuoteField(2083, TradeClass.Stock);
    /// <summary>
    /// 净利润[字符串，文本，两位小数]
    /// </summary>
    public static QuoteField JLR
    {
        // JLR (619), KFJLR (664), JLRLX (1565), zxjlr (1566) and JLR_NEW (723604) are all separate
        // lookups despite the shared stem.
        get;
    } = Data.DataModelConstants.GetQuoteField(619, TradeClass.Stock);
    public static QuoteField KFJLR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(664, TradeClass.Stock);

    /// <summary>
    /// JLRLX and zxjlr take the adjacent ids 1565 and 1566.
    /// </summary>
    public static QuoteField JLRLX
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1565, TradeClass.Stock);

    public static QuoteField zxjlr
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1566, TradeClass.Stock);
    public static QuoteField JLR_NEW
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(723604, TradeClass.Stock);
    /// <summary>
    /// 静态市盈率[字符串，文本，两位小数]
    /// </summary>
    public static QuoteField static_market_net_profit
    {
        // The static and dynamic members and market_total_shareholders_equity take 660, 661 and
        // 662 in declaration order.
        get;
    } = Data.DataModelConstants.GetQuoteField(660, TradeClass.Stock);
    /// <summary>
    /// 动态市盈率[字符串，文本，两位小数]
    /// </summary>
    public static QuoteField dynamic_market_net_profit
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(661, TradeClass.Stock);
    /// <summary>
    /// 市净率[字符串，文本，两位小数]
    /// </summary>
    public static QuoteField market_total_shareholders_equity
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(662, TradeClass.Stock);
    /// <summary>
    /// 每股净资产[字符串，文本，两位小数]
    /// </summary>
    public static QuoteField MGYL
    {
        // MGYL (1002), dynamic_earnings_per_share (1003) and net_assets_per_share (1005) are close
        // but not contiguous.
        get;
    } = Data.DataModelConstants.GetQuoteField(1002, TradeClass.Stock);
    public static QuoteField dynamic_earnings_per_share
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1003, TradeClass.Stock);
    public static QuoteField net_assets_per_share
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1005, TradeClass.Stock);
    /// <summary>
    /// 股东权益[字符串，文本，两位小数]
    /// </summary>
    public static QuoteField JZCMG
    {
        // Uses 4099487, far from the other per-share members around it.
        get;
    } = Data.DataModelConstants.GetQuoteField(4099487, TradeClass.Stock);
    /// <summary>
    /// 市值比率[字符串，文本，两位小数]
    /// </summary>
    public static QuoteField market_circulation_capitalization
    {
        // Uses 1330; CCGP1 and the other holding members start at 1300.
        get;
    } = Data.DataModelConstants.GetQuoteField(1330, TradeClass.Stock);
    /// <summary>
    /// 每股收益KQ短期模型[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField nqmbz
    {
        // Uses 1701, outside the nearby ranges.
        get;
    } = Data.DataModelConstants.GetQuoteField(1701, TradeClass.Stock);
    /// <summary>
    /// 5日涨跌幅[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ZHANGDIFU_5D
    {
        // ZHANGDIFU_5D, 10D and 20D take 3250, 3251 and 3252, one apart, unlike the
        // Change*DayPercentage members.
        get;
    } = Data.DataModelConstants.GetQuoteField(3250, TradeClass.Stock);
    /// <summary>
    /// 10日涨跌幅[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ZHANGDIFU_10D
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3251, TradeClass.Stock);
    /// <summary>
    /// 20日涨跌幅[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ZHANGDIFU_20D
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3252, TradeClass.Stock);
    /// <summary>
    /// 已经开板[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField opened_duration
    {
        // opened_duration (2310) and total_open_duration (2311) are adjacent.
        get;
    } = Data.DataModelConstants.GetQuoteField(2310, TradeClass.Stock);
    /// <summary>
    /// 总开板数[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField total_open_duration
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2311, TradeClass.Stock);
    /// <summary>
    /// 主动买入额[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField ZDMRJE
    {
        // ZDMRJE, ZDMCJE, BDMRJE and BDMCJE take 1380 to 1383 in that order. ZDMR, ZDMC, BDMR and
        // BDMC further down use 1340, 1342, 1344 and 1346 instead.
        get;
    } = Data.DataModelConstants.GetQuoteField(1380, TradeClass.Stock);
    /// <summary>
    /// 主动卖出额[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField ZDMCJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1381, TradeClass.Stock);
    /// <summary>
    /// 被动买入额[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField BDMRJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1382, TradeClass.Stock);
    /// <summary>
    /// 被动卖出额[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField BDMCJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1383, TradeClass.Stock);
    /// <summary>
    /// dde1[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField BLOCK_DDE
    {
        // BLOCK_DDE uses 68285. BLOCK_DDE_MONEY and FREEJEZB take the adjacent 331073 and 331074.
        get;
    } = Data.DataModelConstants.GetQuoteField(68285, TradeClass.Stock);
    /// <summary>
    /// dde值[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField BLOCK_DDE_MONEY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331073, TradeClass.Stock);
    /// <summary>
    /// 含限售股比例[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField FREEJEZB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331074, TradeClass.Stock);
    /// <summary>
    /// 含限售股比例[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField HEAD_RISE_STOCK
    {
        // Uses 331151, although its summary repeats FREEJEZB's.
        get;
    } = Data.DataModelConstants.GetQuoteField(331151, TradeClass.Stock);
    /// <summary>
    /// 总市值[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField market_capitalization
    {
        // market_capitalization (3541450) and LTSZ (3475914) are separate lookups.
        get;
    } = Data.DataModelConstants.GetQuoteField(3541450, TradeClass.Stock);
    /// <summary>
    /// 流通市值[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField LTSZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3475914, TradeClass.Stock);
    /// <summary>
    /// 延迟[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField ServerDelay
    {
        // ServerDelay (32773) closes the small run that starts with market_time_zone (32769).
        get;
    } = Data.DataModelConstants.GetQuoteField(32773, TradeClass.Stock);
    /// <summary>
    /// 1分钟涨幅[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField futures_rise_one_minutes
    {
        // The one-minute and three-minute members use 527527 and 527526, the longer period on the
        // lower id. The ten- and fifteen-minute members use 461438 and 461439 in ascending order.
        get;
    } = Data.DataModelConstants.GetQuoteField(527527, TradeClass.Stock);
    /// <summary>
    /// 3分钟涨幅[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField futures_rise_three_minutes
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(527526, TradeClass.Stock);
    /// <summary>
    /// BLOCK_ACCER[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField BLOCK_ACCER
    {
        // Uses 3934664; no other member here shares it.
        get;
    } = Data.DataModelConstants.GetQuoteField(3934664, TradeClass.Stock);
    /// <summary>
    /// 10分钟涨幅[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField futures_rise_ten_minutes
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(461438, TradeClass.Stock);
    /// <summary>
    /// 15分钟涨幅[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField futures_rise_fifteen_minutes
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(461439, TradeClass.Stock);
    /// <summary>
    /// 平均价[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField average_price
    {
        // Uses 2656718, distinct from kaverage_price (330184).
        get;
    } = Data.DataModelConstants.GetQuoteField(2656718, TradeClass.Stock);
    /// <summary>
    /// 股价/净资产[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField price_to_book_ratio
    {
        // Shares id 2947 with SJL further down, so both properties are built from the same lookup
        // argument.
        get;
    } = Data.DataModelConstants.GetQuoteField(2947, TradeClass.Stock);
    /// <summary>
    /// 静态市净率[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField PBRatio
    {
        // PBRatio (723571) and PSalesRatio (134071) are unrelated ids.
        get;
    } = Data.DataModelConstants.GetQuoteField(723571, TradeClass.Stock);
    /// <summary>
    /// 市销率[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField PSalesRatio
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134071, TradeClass.Stock);
    /// <summary>
    /// 振幅 = (当日最高价 - 当日最低价)/昨日收盘价[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField amplitude
    {
        // Looked up with 526792, separate from rise_percentage (199112) and amplitudeplus
        // (900219).
        get;
    } = Data.DataModelConstants.GetQuoteField(526792, TradeClass.Stock);
    /// <summary>
    /// DDE连续性[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField DPLX
    {
        // DPLX uses 592328. DDE and DDE_MONEY use 592888 and 592890, which are two apart.
        get;
    } = Data.DataModelConstants.GetQuoteField(592328, TradeClass.Stock);
    /// <summary>
    /// 个股DDE[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField DDE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592888, TradeClass.Stock);
    /// <summary>
    /// 净值涨幅% = （现净值/成本净值）-1[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField DDE_MONEY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592890, TradeClass.Stock);
    /// <summary>
    /// 股价/每股收益[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField SJL
    {
        // Shares id 2947 with price_to_book_ratio declared above.
        get;
    } = Data.DataModelConstants.GetQuoteField(2947, TradeClass.Stock);
    /// <summary>
    /// 成交金额/交易笔数[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField PPJS
    {
        // Uses 2361800; no other member in this class passes it.
        get;
    } = Data.DataModelConstants.GetQuoteField(2361800, TradeClass.Stock);
    /// <summary>
    /// 动态市盈率[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField dynamic_price_earning_ratio
    {
        // dynamic_price_earning_ratio (625689) and JTSCSYL (625690) are adjacent. DPHSL (625510)
        // and market_price_to_book_ratio (625736) lie in the same range but are not neighbours.
        get;
    } = Data.DataModelConstants.GetQuoteField(625689, TradeClass.Stock);
    /// <summary>
    /// 基金贡献率[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField JTSCSYL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(625690, TradeClass.Stock);
    /// <summary>
    /// 当日换手率=当日成交量/持有基金数[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField DPHSL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(625510, TradeClass.Stock);
    /// <summary>
    /// 市净率[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField market_price_to_book_ratio
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(625736, TradeClass.Stock);
    /// <summary>
    /// 每笔金额[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField MEIBISHOU
    {
        // Uses 1640904, separate from PPJS (2361800).
        get;
    } = Data.DataModelConstants.GetQuoteField(1640904, TradeClass.Stock);
    /// <summary>
    /// 每分钟均量为5日的同一分钟量之比[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField volume_ratio
    {
        // Uses 1771976, separate from turnover_NewYestodayrate (68295).
        get;
    } = Data.DataModelConstants.GetQuoteField(1771976, TradeClass.Stock);
    /// <summary>
    /// 市盈率 滚动 TTM（近12个月）
    /// </summary>
    public static QuoteField price_to_earning_ratio
    {
        // price_to_earning_ratio (2034120) is followed by ZCFZBL's 2034121.
        // price_to_earning_ratio_new, static_price_earnings and price_earnings_ttm use 2942, 2946
        // and 3153.
        get;
    } = Data.DataModelConstants.GetQuoteField(2034120, TradeClass.Stock);
    /// <summary>
    /// 静态市盈率[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField price_to_earning_ratio_new
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2942, TradeClass.Stock);
    /// <summary>
    /// 买入金额[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField MBJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2427336, TradeClass.Stock);
    /// <summary>
    /// A股历史换手率, 历史换手率(A股)：A股的历史成交量/A股流通股本[字符串，文本，11位小数]
    /// </summary>
    public static QuoteField HIS_HUANSHOU
    {
        // Uses 7997896, one of the larger ids in the class.
        get;
    } = Data.DataModelConstants.GetQuoteField(7997896, TradeClass.Stock);
    /// <summary>
    /// 主营利润率增长率[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField ZYLTGB
    {
        // ZYLTGB (380), ZCZJ (543), FZHJ (569), WFPLR (574), GJJ (593), ZYYWSR (602) and ZYYWLR
        // (605) all sit below 610 in ascending declaration order.
        get;
    } = Data.DataModelConstants.GetQuoteField(380, TradeClass.Stock);
    /// <summary>
    /// 资产总计[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField ZCZJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(543, TradeClass.Stock);
    /// <summary>
    /// 负债合计[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField FZHJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(569, TradeClass.Stock);
    /// <summary>
    /// 未分配利润[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField WFPLR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(574, TradeClass.Stock);
    /// <summary>
    /// 公积金[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField GJJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(593, TradeClass.Stock);
    /// <summary>
    /// 主营业务收入[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField ZYYWSR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(602, TradeClass.Stock);
    /// <summary>
    /// 主营业务利润[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField ZYYWLR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(605, TradeClass.Stock);
    /// <summary>
    /// 交易金额[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField JYJE
    {
        // Uses 915. TZXJLJE (926) and CZXJLJE (940), declared later, are nearby.
        get;
    } = Data.DataModelConstants.GetQuoteField(915, TradeClass.Stock);
    /// <summary>
    /// 股东数[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField GDZS
    {
        // Uses 1670, near StockA's 1674.
        get;
    } = Data.DataModelConstants.GetQuoteField(1670, TradeClass.Stock);
    /// <summary>
    /// 每股未分配利润[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField MGWFPLR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2740, TradeClass.Stock);
    /// <summary>
    /// 净利润增长率[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField JLRZZL
    {
        // JLRZZL (134141) and ZYZZL (134143) are two apart; JTPE, declared later, uses 134152.
        get;
    } = Data.DataModelConstants.GetQuoteField(134141, TradeClass.Stock);
    /// <summary>
    /// 营业收入
    /// </summary>
    public static QuoteField business_total
    {
        // business_total and YYZSR both pass 2084, so the two members are built from the same id.
        get;
    } = Data.DataModelConstants.GetQuoteField(2084, TradeClass.Stock);
    /// <summary>
    /// 主营业务增长率[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField ZYZZL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134143, TradeClass.Stock);
    /// <summary>
    /// 户两增[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField HLZ
    {
        // Uses 1345997; no other member here shares it.
        get;
    } = Data.DataModelConstants.GetQuoteField(1345997, TradeClass.Stock);
    /// <summary>
    /// 营业收入[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField YYZSR
    {
        // Shares 2084 with business_total above.
        get;
    } = Data.DataModelConstants.GetQuoteField(2084, TradeClass.Stock);
    /// <summary>
    /// 每股公积金[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField MGGJJ
    {
        // Uses 625362, separate from GJJ (593).
        get;
    } = Data.DataModelConstants.GetQuoteField(625362, TradeClass.Stock);
    /// <summary>
    /// 净利润同比[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField JTPE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134152, TradeClass.Stock);
    /// <summary>
    /// 财务更新时间[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField CWGXSJ
    {
        // Uses 625640; no other member shares it.
        get;
    } = Data.DataModelConstants.GetQuoteField(625640, TradeClass.Stock);
    /// <summary>
    /// 资产负债比率[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField ZCFZBL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2034121, TradeClass.Stock);
    /// <summary>
    /// 人均持股数[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField RJCGS
    {
        // Uses 2525656; no other member in this class shares it.
        get;
    } = Data.DataModelConstants.GetQuoteField(2525656, TradeClass.Stock);
    /// <summary>
    /// 年净利润[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField YEARJLR
    {
        // Uses 283243, unrelated to JLR (619) and JLR_NEW (723604).
        get;
    } = Data.DataModelConstants.GetQuoteField(283243, TradeClass.Stock);
    /// <summary>
    /// 总股本[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField ZGB
    {
        // Shares 402 with total_capital_stock above.
        get;
    } = Data.DataModelConstants.GetQuoteField(402, TradeClass.Stock);
    /// <summary>
    /// 流通股[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField CDR_LTG
    {
        // The CDR members use 134159, 134160 and 134162, with CDR_LTBH, CDR_ZQZHJS and
        // CDR_JCZQZHJS on 294, 295 and 296. CDR_ZGSPJ, declared later, uses 80.
        get;
    } = Data.DataModelConstants.GetQuoteField(134159, TradeClass.Stock);
    /// <summary>
    /// 换股比例[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField CDR_HGBL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134160, TradeClass.Stock);
    /// <summary>
    /// 流通比例[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField CDR_LTBH
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(294, TradeClass.Stock);
    /// <summary>
    /// 盈余率[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField CDR_YJL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134162, TradeClass.Stock);
    /// <summary>
    /// 证券总数[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField CDR_ZQZHJS
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(295, TradeClass.Stock);
    /// <summary>
    /// 医保通软名称[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField YBTRMB
    {
        // Uses 983, two above exchange_rate's 981.
        get;
    } = Data.DataModelConstants.GetQuoteField(983, TradeClass.Stock);
    /// <summary>
    /// 证券总数(含基础层)[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField CDR_JCZQZHJS
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(296, TradeClass.Stock);
    /// <summary>
    /// 上涨/下跌[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField IndexRiseFall
    {
        // IndexRiseFall (133722) and IndustryRiseFall (133723) are adjacent.
        get;
    } = Data.DataModelConstants.GetQuoteField(133722, TradeClass.Stock);
    /// <summary>
    /// 板块涨跌[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField IndustryRiseFall
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(133723, TradeClass.Stock);
    /// <summary>
    /// 期转现成交量(手)[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField QZXCJL
    {
        // id 74 is used three times: this lookup, the TASVolume direct construction and the
        // AfterVolume lookup. QZXCCBHL takes the next id, 75.
        get;
    } = Data.DataModelConstants.GetQuoteField(74, TradeClass.Stock);
    /// <summary>
    /// 期转现成交量(手)[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField QZXCCBHL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(75, TradeClass.Stock);
    /// <summary>
    /// TAS成交量[字符串，文本，2位小数]
    /// </summary>
    public static QuoteField TASVolume
    {
        // Built directly from id 74 with INTEGER_TYPE and a literal name, so its metadata comes
        // from these arguments, while QZXCJL and AfterVolume obtain id 74 through the lookup.
        get;
    } = new QuoteField(74, "TAS成交",FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 买一变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_1
    {
        // The bid change members are 6000100 + n for level n, so bid_count_diff_7 = 6000107.
        get;
    } = Data.DataModelConstants.GetQuoteField(6000101, TradeClass.Stock);
    /// <summary>
    /// 买二变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000102, TradeClass.Stock);
    /// <summary>
    /// 买三变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000103, TradeClass.Stock);
    /// <summary>
    /// 买四变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000104, TradeClass.Stock);
    /// <summary>
    /// 买五变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000105, TradeClass.Stock);
    /// <summary>
    /// 买六变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_6
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000106, TradeClass.Stock);
    /// <summary>
    /// 买七变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000107, TradeClass.Stock);
    /// <summary>
    /// 买八变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000108, TradeClass.Stock);
    /// <summary>
    /// 买九变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000109, TradeClass.Stock);
    /// <summary>
    /// 买十变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField bid_count_diff_10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000110, TradeClass.Stock);
    /// <summary>
    /// 卖一变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_1
    {
        // The ask change members are 6000110 + n for level n, so ask_count_diff_3 = 6000113 and
        // ask_count_diff_10 = 6000120.
        get;
    } = Data.DataModelConstants.GetQuoteField(6000111, TradeClass.Stock);
    /// <summary>
    /// 卖二变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000112, TradeClass.Stock);
    /// <summary>
    /// 卖三变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000113, TradeClass.Stock);
    /// <summary>
    /// 卖四变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000114, TradeClass.Stock);
    /// <summary>
    /// 卖五变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000115, TradeClass.Stock);
    /// <summary>
    /// 卖六变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_6
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000116, TradeClass.Stock);
    /// <summary>
    /// 卖七变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000117, TradeClass.Stock);
    /// <summary>
    /// 卖八变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000118, TradeClass.Stock);
    /// <summary>
    /// 卖九变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000119, TradeClass.Stock);
    /// <summary>
    /// 卖十变化[字符串，文本，3位小数]
    /// </summary>
    public static QuoteField ask_count_diff_10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(6000120, TradeClass.Stock);
    /// <summary>
    /// 状态[字符串，文本，三位小数]
    /// </summary>
    public static QuoteField PanHouTransferState
    {
        // Built directly on 6000220 rather than through the lookup, even though the change members
        // just above are all lookups.
        get;
    } = new QuoteField(6000220, "状态", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 指数和期货均价[字符串，文本，四位资产]
    /// </summary>
    public static QuoteField NOrderHeader_item
    {
        // NOrderHeader_item uses 53. index_futures_average and deal_average both use 54.
        get;
    } = Data.DataModelConstants.GetQuoteField(53, TradeClass.Stock);
    /// <summary>
    /// 期转现结算均价[字符串，文本，四位资产]
    /// </summary>
    public static QuoteField index_futures_average
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(54, TradeClass.Stock);
    /// <summary>
    /// 期转现结算均价[字符串，文本，四位资产]
    /// </summary>
    public static QuoteField deal_average
    {
        // Shares 54 with index_futures_average above, so both are built from one lookup argument.
        get;
    } = Data.DataModelConstants.GetQuoteField(54, TradeClass.Stock);
    /// <summary>
    /// 结算价[字符串，文本，四位资产]
    /// </summary>
    public static QuoteField settlement_price
    {
        // settlement_price (72) and pre_posistion (73) follow position_increase (71), which is
        // declared after them; position uses 65.
        get;
    } = Data.DataModelConstants.GetQuoteField(72, TradeClass.Stock);
    /// <summary>
    /// 昨持仓[字符串，文本，四位资产]
    /// </summary>
    public static QuoteField pre_posistion
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(73, TradeClass.Stock);
    /// <summary>
    /// 增仓[字符串，文本，四位资产]
    /// </summary>
    public static QuoteField position_increase
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(71, TradeClass.Stock);
    /// <summary>
    /// 持仓[字符串，文本，四位资产]
    /// </summary>
    public static QuoteField position
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(65, TradeClass.Stock);
    /// <summary>
    /// Shares 34056 with ranking_total_count near the top of the class.
    /// </summary>
    public static QuoteField total_count
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(34056, TradeClass.Stock);
    /// <summary>
    /// 主动买入盘大单合计
    /// </summary>
    public static QuoteField ZDMR
    {
        // ZDMR, ZDMC, BDMR and BDMC step by two: 1340, 1342, 1344 and 1346.
        get;
    } = Data.DataModelConstants.GetQuoteField(1340, TradeClass.Stock);
    /// <summary>
    /// 主动卖出盘大单合计
    /// </summary>
    public static QuoteField ZDMC
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1342, TradeClass.Stock);
    /// <summary>
    /// 被动买入盘大单合计
    /// </summary>
    public static QuoteField BDMR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1344, TradeClass.Stock);
    /// <summary>
    /// 被动卖出盘大单合计
    /// </summary>
    public static QuoteField BDMC
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1346, TradeClass.Stock);
    /// <summary>
    /// Abstract(分隔符)[占位字段]
    /// </summary>
    public static QuoteField separator
    {
        // IsValid compares against this property directly, so a field equal to it is reported
        // invalid without being in BoldFieldList. Its id 8000000 sits just below the 8000001 to
        // 8000008 run that starts with ZYZB.
        get;
    } = Data.DataModelConstants.GetQuoteField(8000000, TradeClass.Stock);
    /// <summary>
    /// 债券最高收盘价
    /// </summary>
    public static QuoteField CDR_ZGSPJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(80, TradeClass.Stock);
    /// <summary>
    /// Shares id 80 with CDR_ZGSPJ directly above.
    /// </summary>
    public static QuoteField YJLX
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(80, TradeClass.Stock);
    /// <summary>
    /// Uses 3397. The ETF members just below use 3302 to 3306.
    /// </summary>
    public static QuoteField JJJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3397, TradeClass.Stock);

    /// <summary>
    /// The ETF members are spread over 3302 to 3306: ETFZSJZ 3302, ETFJZZDF 3303, ETFYJ 3304,
    /// ETFYJL 3305, ETFJZZD 3306, declared in a different order from their ids.
    /// </summary>
    public static QuoteField ETFYJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3304, TradeClass.Stock);
    public static QuoteField ETFYJL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3305, TradeClass.Stock);

    public static QuoteField ETFZSJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3302, TradeClass.Stock);
    public static QuoteField ETFJZZD
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3306, TradeClass.Stock);

    public static QuoteField ETFJZZDF
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3303, TradeClass.Stock);

    /// <summary>
    /// 仅供占位使用（港股3000下光量）
    /// </summary>
    public static QuoteField HQSYL2
    {
        // HQSYL2 (81) and REQUESTTime (82) directly follow the 80 shared by CDR_ZGSPJ and YJLX.
        get;
    } = Data.DataModelConstants.GetQuoteField(81, TradeClass.Stock);
    public static QuoteField REQUESTTime
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(82, TradeClass.Stock);
    /// <summary>
    /// CAPITAL (2480) has the higher id of this pair, and TOTALCAPITAL uses 2479.
    /// </summary>
    public static QuoteField CAPITAL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2480, TradeClass.Stock);
    public static QuoteField TOTALCAPITAL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2479, TradeClass.Stock);
    /// <summary>
    /// DPCHZJ (396188) and DPDHZJ (396189) are adjacent.
    /// </summary>
    public static QuoteField DPCHZJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(396188, TradeClass.Stock);
    public static QuoteField DPDHZJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(396189, TradeClass.Stock);
    /// <summary>
    /// 市盈率
    /// </summary>
    public static QuoteField HQSYL
    {
        // Despite the similar name, HQSYL uses 91, unrelated to HQSYL2's 81. It falls between
        // shared_capitalization (90) and total_capitalization (92).
        get;
    } = Data.DataModelConstants.GetQuoteField(91, TradeClass.Stock);
    /// <summary>
    /// 市盈率
    /// </summary>
    public static QuoteField PXL
    {
        // PXL (463), ZZBL (460), PGJ (456), PGBL (455), SGBL (454) and QXSM (471) are declared in
        // descending id order except the last.
        get;
    } = Data.DataModelConstants.GetQuoteField(463, TradeClass.Stock);

    public static QuoteField ZZBL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(460, TradeClass.Stock);
    public static QuoteField PGJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(456, TradeClass.Stock);

    public static QuoteField PGBL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(455, TradeClass.Stock);

    public static QuoteField SGBL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(454, TradeClass.Stock);
    public static QuoteField QXSM
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(471, TradeClass.Stock);
    /// <summary>
    /// DQLTG uses 2097453, while DQLTG2 and DQLTG3 use the small adjacent ids 899 and 900.
    /// </summary>
    public static QuoteField DQLTG
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2097453, TradeClass.Stock);
    public static QuoteField DQLTG2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(899, TradeClass.Stock);
    public static QuoteField DQLTG3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900, TradeClass.Stock);

    /// <summary>
    /// JYHBDW uses 2012, one above spot_price's 2011.
    /// </summary>
    public static QuoteField JYHBDW
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2012, TradeClass.Stock);
    /// <summary>
    /// Uses 789140; no other member shares it.
    /// </summary>
    public static QuoteField AGGLZT
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(789140, TradeClass.Stock);
    /// <summary>
    /// 昨净值
    /// </summary>
    public static QuoteField NCZJ
    {
        // Uses 461346; no other member here shares it.
        get;
    } = Data.DataModelConstants.GetQuoteField(461346, TradeClass.Stock);

    /// <summary>
    /// static_price_earnings (2946) is one below the 2947 shared by price_to_book_ratio and SJL.
    /// </summary>
    public static QuoteField static_price_earnings
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2946, TradeClass.Stock);
    public static QuoteField price_earnings_ttm
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3153, TradeClass.Stock);

    /// <summary>
    /// ROE uses 1015, DividendRate uses 199427, and MGXJL, GDRSBHL and YYLRZZL take 9990, 9991 and
    /// 9992.
    /// </summary>
    public static QuoteField ROE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1015, TradeClass.Stock);
    public static QuoteField DividendRate
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199427, TradeClass.Stock);
    public static QuoteField MGXJL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(9990, TradeClass.Stock);

    public static QuoteField GDRSBHL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(9991, TradeClass.Stock);
    /// <summary>
    /// TZXJLJE (926) and CZXJLJE (940) are separate, non-adjacent lookups.
    /// </summary>
    public static QuoteField TZXJLJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(926, TradeClass.Stock);
    public static QuoteField CZXJLJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(940, TradeClass.Stock);
    public static QuoteField YYLRZZL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(9992, TradeClass.Stock);

    /// <summary>
    /// 涨停状态
    /// </summary>
    public static QuoteField RiseLimitState
    {
        // RiseLimitState (330329) and RiseLimitType (330325) are near SCZTTIME (330323) and
        // ZZZTTIME (330324), which are declared later.
        get;
    } = Data.DataModelConstants.GetQuoteField(330329, TradeClass.Stock);

    public static QuoteField RiseLimitType
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330325, TradeClass.Stock);

    /// <summary>
    /// Uses 1214, unrelated to FullPrice's 1214933 even though the digits begin the same way.
    /// </summary>
    public static QuoteField CunTuoRatio
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1214, TradeClass.Stock);
    /// <summary>
    /// TodayHighestPercentage (330236) and TodayHighestPercentageDifference (330237) are adjacent.
    /// </summary>
    public static QuoteField TodayHighestPercentage
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330236, TradeClass.Stock);
    public static QuoteField TodayHighestPercentageDifference
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330237, TradeClass.Stock);
    /// <summary>
    /// 组合类型(某些自选条件中需要指定A股或LOF等)
    /// </summary>
    public static QuoteField ZYZB
    {
        // First of the five properties gathered into BoldFieldList at the end of the class. The
        // list is filled from the values these properties hold when its initializer runs, so they
        // have to stay declared above it.
        get;
    } = Data.DataModelConstants.GetQuoteField(8000001, TradeClass.Stock);
    /// <summary>
    /// 财务报表数据、估值指标数据 4=利润表
    /// </summary>
    public static QuoteField LRB
    {
        // LRB, ZCFZB, XJLLB and GSJBXX take 8000002 to 8000005 and, with ZYZB, make up all five
        // entries of BoldFieldList, so IsValid returns false for each of them.
        get;
    } = Data.DataModelConstants.GetQuoteField(8000002, TradeClass.Stock);
    /// <summary>
    /// 财务报表数据、估值指标数据 0=资产负债表
    /// </summary>
    public static QuoteField ZCFZB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8000003, TradeClass.Stock);
    /// <summary>
    /// 财务报表数据、估值指标数据 1=现金流量表
    /// </summary>
    public static QuoteField XJLLB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8000004, TradeClass.Stock);

    /// <summary>
    /// 公司基本信息
    /// </summary>
    public static QuoteField GSJBXX
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8000005, TradeClass.Stock);


    /// <summary>
    /// 公司信息-法人报表（z站及网页版）
    /// </summary>
    public static QuoteField SZBBD
    {
        // Uses 8000006, next to the BoldFieldList ids, but it is not added to that list, and
        // IsValid rejects it only if it compares equal to separator.
        get;
    } = Data.DataModelConstants.GetQuoteField(8000006, TradeClass.Stock);
    /// <summary>
    /// DefineVoteRightDiff (8000007) and DefineIsReg (8000008) close the run begun by separator.
    /// VoteRightDifference, declared later, is a different member built directly on 8000102.
    /// </summary>
    public static QuoteField DefineVoteRightDiff
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8000007, TradeClass.Stock);
    public static QuoteField DefineIsReg
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8000008, TradeClass.Stock);

    /// <summary>
    /// 手续费(均摊)
    /// </summary>
    public static QuoteField Interest
    {
        // Interest uses 1322, directly after QRNHSY's 1321, which closes the run that CCGP1 starts
        // at 1300.
        get;
    } = Data.DataModelConstants.GetQuoteField(1322, TradeClass.Stock);
    /// <summary>
    /// 收入(均摊)
    /// </summary>
    public static QuoteField Income
    {
        // Income (428494) and FullPrice (1214933) are separate lookups from Interest.
        get;
    } = Data.DataModelConstants.GetQuoteField(428494, TradeClass.Stock);
    /// <summary>
    /// 合约价值(均摊)
    /// </summary>
    public static QuoteField FullPrice
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1214933, TradeClass.Stock);
    /// <summary>
    /// 组织归属
    /// </summary>
    public static QuoteField ZZGZ
    {
        // Uses 1673690; no other member shares it.
        get;
    } = Data.DataModelConstants.GetQuoteField(1673690, TradeClass.Stock);
    /// <summary>
    /// 分享股本
    /// </summary>
    public static QuoteField FXSGB
    {
        // FXSGB uses 184, and SNMGSY further down is constructed directly on the next id, 185.
        get;
    } = Data.DataModelConstants.GetQuoteField(184, TradeClass.Stock);
    /// <summary>
    /// 上次分次
    /// </summary>
    public static QuoteField SCFC
    {
        // SCFC uses 160, one below HKMR1's 161.
        get;
    } = Data.DataModelConstants.GetQuoteField(160, TradeClass.Stock);
    /// <summary>
    /// 做市商数量
    /// 目前没有碰到使用的地方（自选条件也需要的话需要手动挑出来）
    /// </summary>
    public static QuoteField ZSSSL
    {
        // Built directly on id 195 with INTEGER_TYPE instead of through the lookup.
        get;
    } = new QuoteField(195, "做市商数量", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 债券级别
    /// </summary>
    public static QuoteField ZQJB
    {
        // Uses 100, two below bid_price_6's 102.
        get;
    } = Data.DataModelConstants.GetQuoteField(100, TradeClass.Stock);

    /// <summary>
    /// 融资融券标记
    /// </summary>
    public static QuoteField ZRZT
    {
        // ZRZT (89), HBZL (88) and HYZL (87) are declared in descending id order, ending just
        // below shared_capitalization's 90.
        get;
    } = Data.DataModelConstants.GetQuoteField(89, TradeClass.Stock);
    /// <summary>
    /// 返还比例
    /// </summary>
    public static QuoteField HBZL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(88, TradeClass.Stock);

    /// <summary>
    /// 月涨幅
    /// </summary>
    public static QuoteField HYZL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(87, TradeClass.Stock);
    /// <summary>
    /// 停牌标识
    /// </summary>
    public static QuoteField TPBZ
    {
        // Uses 128, one above stop_brand's 127.
        get;
    } = Data.DataModelConstants.GetQuoteField(128, TradeClass.Stock);
    /// <summary>
    /// 每股溢价
    /// </summary>
    public static QuoteField PMGXL
    {
        // Shares 130 with stock_type near the top of the class.
        get;
    } = Data.DataModelConstants.GetQuoteField(130, TradeClass.Stock);
    /// <summary>
    /// Uses 158, next to BusinessStatus (159) and one above ask_count_5 (157).
    /// </summary>
    public static QuoteField QXR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(158, TradeClass.Stock);
    /// <summary>
    /// 该字段没有被使用过且被定义了
    /// </summary>
    public static QuoteField SNMGSY
    {
        // Built directly on 185, like ZD2 below on 196; neither goes through the lookup.
        get;
    } = new QuoteField(185, "上年每股收益", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField ZD2
    {
        get;
    } = new QuoteField(196, "涨跌2", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 页面开盘涨跌
    /// </summary>
    public static QuoteField LKYY
    {
        // LKYY (900000) through IsEarningCYB (900014) are lookups in the 900000 block, while the
        // US pre-market and after-hours members that follow are direct constructions.
        get;
    } = Data.DataModelConstants.GetQuoteField(900000, TradeClass.Stock);
    /// <summary>
    /// 页面开盘涨跌
    /// </summary>
    public static QuoteField security_selection
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900004, TradeClass.Stock);
    /// <summary>
    /// 页面开盘涨跌
    /// </summary>
    public static QuoteField selection_winrate
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900005, TradeClass.Stock);
    /// <summary>
    /// 页面开盘涨跌
    /// </summary>
    public static QuoteField AI_Similiarty
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900010, TradeClass.Stock);
    /// <summary>
    /// 页面开盘涨跌
    /// </summary>
    public static QuoteField AISimiliartyIsOverlap
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900011, TradeClass.Stock);
    /// <summary>
    /// 页面开盘涨跌
    /// </summary>
    public static QuoteField IsEarning
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900012, TradeClass.Stock);
    /// <summary>
    /// 页面开盘涨跌
    /// </summary>
    public static QuoteField IsEarningCYB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900014, TradeClass.Stock);
    /// <summary>
    /// 美盘前涨幅，用来做排序
    /// </summary>
    public static QuoteField USaBeforeRiseAmount
    {
        // USaBeforeRiseAmount, USaBeforeRisePercentage, UsaAfterRiseAmount and
        // UsaAfterRisePercentage take 900016 to 900019. UsaTime follows on 900020, and all five
        // are built directly with INTEGER_TYPE. UsaBeforePrice and UsaAfterPrice near the end are
        // lookups on 254 and 278.
        get;
    } = new QuoteField(900016, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 美盘前涨跌率，用来做排序
    /// </summary>
    public static QuoteField USaBeforeRisePercentage
    {
        get;
    } = new QuoteField(900017, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 美盘后涨跌，用来做排序
    /// </summary>
    public static QuoteField UsaAfterRiseAmount
    {
        get;
    } = new QuoteField(900018, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 美盘后涨幅，用来做排序
    /// </summary>
    public static QuoteField UsaAfterRisePercentage
    {
        get;
    } = new QuoteField(900019, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField UsaTime
    {
        get;
    } = new QuoteField(900020, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// Attention uses 900025. The ETF_CYSZ, ETF_ZJZ and ETF_CYL members below use 900026, 900027
    /// and 900028, declared in a different order.
    /// </summary>
    public static QuoteField Attention
    {
        get;
    } = new QuoteField(900025, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField ETF_CYL
    {
        get;
    } = new QuoteField(900028, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField ETF_CYSZ
    {
        get;
    } = new QuoteField(900026, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField ETF_ZJZ
    {
        get;
    } = new QuoteField(900027, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// REASON through TURN_OVER_RATE take 900031 to 900035, one per member, in declaration order.
    /// </summary>
    public static QuoteField REASON
    {
        get;
    } = new QuoteField(900031, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField STATUS
    {
        get;
    } = new QuoteField(900032, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField TYPE
    {
        get;
    } = new QuoteField(900033, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField FLOAT_CAP
    {
        get;
    } = new QuoteField(900034, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField TURN_OVER_RATE
    {
        get;
    } = new QuoteField(900035, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// DATE1 is built on 592550 rather than continuing the 900000 block.
    /// </summary>
    public static QuoteField DATE1
    {
        get;
    } = new QuoteField(592550, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// From DATE2 on, DATEn is built on 900035 + n, so DATE2 = 900037 and DATE22 = 900057.
    /// </summary>
    public static QuoteField DATE2
    {
        get;
    } = new QuoteField(900037, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE3
    {
        get;
    } = new QuoteField(900038, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE4
    {
        get;
    } = new QuoteField(900039, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE5
    {
        get;
    } = new QuoteField(900040, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE6
    {
        get;
    } = new QuoteField(900041, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE7
    {
        get;
    } = new QuoteField(900042, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE8
    {
        get;
    } = new QuoteField(900043, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE9
    {
        get;
    } = new QuoteField(900044, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE10
    {
        get;
    } = new QuoteField(900045, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE11
    {
        get;
    } = new QuoteField(900046, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE12
    {
        get;
    } = new QuoteField(900047, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE13
    {
        get;
    } = new QuoteField(900048, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE14
    {
        get;
    } = new QuoteField(900049, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE15
    {
        get;
    } = new QuoteField(900050, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE16
    {
        get;
    } = new QuoteField(900051, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE17
    {
        get;
    } = new QuoteField(900052, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE18
    {
        get;
    } = new QuoteField(900053, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE19
    {
        get;
    } = new QuoteField(900054, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE20
    {
        get;
    } = new QuoteField(900055, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE21
    {
        get;
    } = new QuoteField(900056, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField DATE22
    {
        get;
    } = new QuoteField(900057, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// BELONGSINDUSTRY through LIMITDOWNTYPE continue directly after DATE22, on 900058 to 900065.
    /// </summary>
    public static QuoteField BELONGSINDUSTRY
    {
        get;
    } = new QuoteField(900058, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField OPENBOARDNUM
    {
        get;
    } = new QuoteField(900059, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField LOCKEDVALUE
    {
        get;
    } = new QuoteField(900060, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField LOCKEDVOLUME
    {
        get;
    } = new QuoteField(900061, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField LOCKLIMITBOARDRADIOLASTYEAR
    {
        get;
    } = new QuoteField(900062, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField FIRSTLIMITDOWN
    {
        get;
    } = new QuoteField(900063, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField LASTLIMITDOWN
    {
        get;
    } = new QuoteField(900064, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField LIMITDOWNTYPE
    {
        get;
    } = new QuoteField(900065, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// IsXieYi (900023), IsReg (900024) and LocalSecurities (900030) go through the lookup, unlike
    /// most of their neighbours in this block, which are constructed directly.
    /// </summary>
    public static QuoteField IsXieYi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900023, TradeClass.Stock);
    public static QuoteField IsReg
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900024, TradeClass.Stock);
    public static QuoteField LocalSecurities
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900030, TradeClass.Stock);
    /// <summary>
    /// Despite the name, this holds a constructed QuoteField with id 900100, not null.
    /// </summary>
    public static QuoteField Empty
    {
        get;
    } = new QuoteField(900100, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// calltype, exerciseprice and puttype take 900110, 900111 and 900112 as direct constructions.
    /// They are separate from the option lookups on 148 and 280.
    /// </summary>
    public static QuoteField calltype
    {
        get;
    } = new QuoteField(900110, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField exerciseprice
    {
        get;
    } = new QuoteField(900111, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField puttype
    {
        get;
    } = new QuoteField(900112, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// yz_rise_limit_count (900113) and fyz_rise_limit_count (900114) are separate from
    /// rise_limit_count, which is looked up on 271.
    /// </summary>
    public static QuoteField yz_rise_limit_count
    {
        get;
    } = new QuoteField(900113, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField fyz_rise_limit_count
    {
        get;
    } = new QuoteField(900114, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// hgt_money, sgt_money and lgt_money take 900115, 900116 and 900117.
    /// </summary>
    public static QuoteField hgt_money
    {
        get;
    } = new QuoteField(900115, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField sgt_money
    {
        get;
    } = new QuoteField(900116, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField lgt_money
    {
        get;
    } = new QuoteField(900117, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// One of the few direct constructions in the 900100s given a non-empty literal name.
    /// FinanceData and FinanceDataYearOnYear follow on 900119 and 900120.
    /// </summary>
    public static QuoteField FundLimitTip
    {
        get;
    } = new QuoteField(900118, "涨跌幅限制", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField FinanceData
    {
        get;
    } = new QuoteField(900119, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField FinanceDataYearOnYear
    {
        get;
    } = new QuoteField(900120, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// ZCFZL starts a run of lookups from 900200 through 900232 with one id per member.
    /// NotYepEarning on 900231 is the only member in that run built directly.
    /// </summary>
    public static QuoteField ZCFZL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900200, TradeClass.Stock);
    public static QuoteField SYJZCB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900201, TradeClass.Stock);
    public static QuoteField ZYZGBB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900202, TradeClass.Stock);
    public static QuoteField CDKBL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900203, TradeClass.Stock);
    public static QuoteField SXFJYJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900204, TradeClass.Stock);
    public static QuoteField LXJSR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900205, TradeClass.Stock);
    public static QuoteField YZBF
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900206, TradeClass.Stock);
    public static QuoteField TBL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900207, TradeClass.Stock);
    public static QuoteField YFFYL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900208, TradeClass.Stock);
    public static QuoteField XJDZB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900209, TradeClass.Stock);
    public static QuoteField TCYSKHZCFZL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900210, TradeClass.Stock);
    public static QuoteField BLDKL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900211, TradeClass.Stock);
    public static QuoteField TZSY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900212, TradeClass.Stock);
    public static QuoteField RCZJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900213, TradeClass.Stock);
    public static QuoteField CFCZL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900214, TradeClass.Stock);
    public static QuoteField XSFYL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900215, TradeClass.Stock);
    public static QuoteField JFZL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900216, TradeClass.Stock);
    public static QuoteField transactionLatestVolume
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900217, TradeClass.Stock);
    /// <summary>
    /// Inside this class the identifier data refers to this property (900218). The initializers
    /// name Data.DataModelConstants with a capital D, and C# keeps the two apart by case.
    /// </summary>
    public static QuoteField data
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900218, TradeClass.Stock);
    /// <summary>
    /// amplitudeplus (900219) and rise_amountplus (900220) are separate from amplitude (526792) and
    /// rise_amount (264648).
    /// </summary>
    public static QuoteField amplitudeplus
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900219, TradeClass.Stock);
    public static QuoteField rise_amountplus
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900220, TradeClass.Stock);
    public static QuoteField KFJLRTB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900221, TradeClass.Stock);
    public static QuoteField MLL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900222, TradeClass.Stock);
    public static QuoteField JLL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900223, TradeClass.Stock);
    public static QuoteField CYSSJJJY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900224, TradeClass.Stock);
    public static QuoteField CYSCBDTJJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900225, TradeClass.Stock);
    /// <summary>
    /// ZLLR, ZLLC and ZLJLR take 900226, 900227 and 900228 in declaration order.
    /// </summary>
    public static QuoteField ZLLR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900226, TradeClass.Stock);
    public static QuoteField ZLLC
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900227, TradeClass.Stock);
    public static QuoteField ZLJLR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900228, TradeClass.Stock);
    public static QuoteField LX
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900229, TradeClass.Stock);
    public static QuoteField CJL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900230, TradeClass.Stock);
    /// <summary>
    /// The one member in the 900200–900232 lookup run that is constructed directly, with its
    /// literal name and INTEGER_TYPE.
    /// </summary>
    public static QuoteField NotYepEarning
    {
        get;
    } = new QuoteField(900231, "尚未盈利", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField PopularRank
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900232, TradeClass.Stock);
    /// <summary>
    /// The deviation members are all direct constructions: values on 264900 to 264903, counts on
    /// 264904 and 264905, day counts to the maximum on 264906 to 264908, and first-change day
    /// counts on 264910 and 264911. They are not declared in id order.
    /// </summary>
    public static QuoteField TodayDeviateValue
    {
        get;
    } = new QuoteField(264900, "当日偏离值", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField ChangeDeviateValue
    {
        get;
    } = new QuoteField(264901, "异动偏离值", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField MaxChangeDeviateDays
    {
        get;
    } = new QuoteField(264906, "最大偏离值至今天数", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField TenDaysDeviateValue
    {
        get;
    } = new QuoteField(264902, "10日内偏离值", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField MaxTenDaysDeviateDays
    {
        get;
    } = new QuoteField(264907, "10日内最大偏离值至今天数", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField ThirtyDaysDeviateValue
    {
        get;
    } = new QuoteField(264903, "30日内异动偏离值", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField MaxThirtyDaysDeviateDays
    {
        get;
    } = new QuoteField(264908, "30日内最大偏离值至今天数", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField TenDaysChangeTimes
    {
        get;
    } = new QuoteField(264904, "10日异动次数", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField FirstUpChangeDays
    {
        get;
    } = new QuoteField(264910, "第一次向上异动至今天数", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField TenDaysDownChangeTimes
    {
        get;
    } = new QuoteField(264905, "10日向下异动次数", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    public static QuoteField FirstDownChangeDays
    {
        get;
    } = new QuoteField(264911, "第一次向下异动至今天数", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// Built directly on 2558408, unlike the other change members, which are lookups.
    /// </summary>
    public static QuoteField kzhangdie
    {
        get;
    } = new QuoteField(2558408, "", FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// HSGB (900021) and HGBL (900022) are lookups just below IsXieYi (900023) and IsReg (900024).
    /// </summary>
    public static QuoteField HSGB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900021, TradeClass.Stock);
    public static QuoteField HGBL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(900022, TradeClass.Stock);
    /// <summary>
    /// SFYL (681) and HTPQCY (682) are adjacent.
    /// </summary>
    public static QuoteField SFYL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(681, TradeClass.Stock);
    public static QuoteField HTPQCY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(682, TradeClass.Stock);
    /// <summary>
    /// HKMRn is built on 160 + n, so HKMR10 = 170. The HKMC series continues directly after it.
    /// </summary>
    public static QuoteField HKMR1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(161, TradeClass.Stock);
    public static QuoteField HKMR2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(162, TradeClass.Stock);
    public static QuoteField HKMR3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(163, TradeClass.Stock);
    public static QuoteField HKMR4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(164, TradeClass.Stock);
    public static QuoteField HKMR5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(165, TradeClass.Stock);
    public static QuoteField HKMR6
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(166, TradeClass.Stock);
    public static QuoteField HKMR7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(167, TradeClass.Stock);
    public static QuoteField HKMR8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(168, TradeClass.Stock);
    public static QuoteField HKMR9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(169, TradeClass.Stock);
    public static QuoteField HKMR10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(170, TradeClass.Stock);
    /// <summary>
    /// HKMCn is built on 170 + n, so HKMC1 = 171 and HKMC10 = 180, which ends just below
    /// weiduoMairu_count's 182.
    /// </summary>
    public static QuoteField HKMC1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(171, TradeClass.Stock);
    public static QuoteField HKMC2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(172, TradeClass.Stock);
    public static QuoteField HKMC3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(173, TradeClass.Stock);
    public static QuoteField HKMC4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(174, TradeClass.Stock);
    public static QuoteField HKMC5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(175, TradeClass.Stock);
    public static QuoteField HKMC6
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(176, TradeClass.Stock);
    public static QuoteField HKMC7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(177, TradeClass.Stock);
    public static QuoteField HKMC8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(178, TradeClass.Stock);
    public static QuoteField HKMC9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(179, TradeClass.Stock);
    public static QuoteField HKMC10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(180, TradeClass.Stock);
    /// <summary>
    /// SSRQ (1603), FXJ (1606) and ZJL (1612) share a range, while SGR (670) and the ZXDW/TGTQ pair
    /// (645, 646) sit far below it.
    /// </summary>
    public static QuoteField SSRQ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1603, TradeClass.Stock);
    public static QuoteField ZJL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1612, TradeClass.Stock);
    public static QuoteField SGR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(670, TradeClass.Stock);
    public static QuoteField FXJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1606, TradeClass.Stock);
    public static QuoteField ZXDW
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(645, TradeClass.Stock);
    public static QuoteField TGTQ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(646, TradeClass.Stock);
    /// <summary>
    /// Shares id 74 with QZXCJL and with TASVolume's direct construction.
    /// </summary>
    public static QuoteField AfterVolume
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(74, TradeClass.Stock);
    /// <summary>
    /// Uses 134299; no other member shares it.
    /// </summary>
    public static QuoteField AfterMoney
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134299, TradeClass.Stock);
    /// <summary>
    /// Uses 1050, one above HSJZ's 1049.
    /// </summary>
    public static QuoteField GDRRate
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1050, TradeClass.Stock);
    /// <summary>
    /// CCGPn is built on 1298 + 2n and CCSZn on 1299 + 2n. For example, n = 1 gives 1300 and 1301,
    /// and n = 10 gives 1318 and 1319.
    /// </summary>
    public static QuoteField CCGP1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1300, TradeClass.Stock);
    public static QuoteField CCSZ1
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1301, TradeClass.Stock);
    public static QuoteField CCGP2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1302, TradeClass.Stock);
    public static QuoteField CCSZ2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1303, TradeClass.Stock);
    public static QuoteField CCGP3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1304, TradeClass.Stock);
    public static QuoteField CCSZ3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1305, TradeClass.Stock);
    public static QuoteField CCGP4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1306, TradeClass.Stock);
    public static QuoteField CCSZ4
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1307, TradeClass.Stock);
    public static QuoteField CCGP5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1308, TradeClass.Stock);
    public static QuoteField CCSZ5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1309, TradeClass.Stock);
    public static QuoteField CCGP6
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1310, TradeClass.Stock);
    public static QuoteField CCSZ6
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1311, TradeClass.Stock);
    public static QuoteField CCGP7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1312, TradeClass.Stock);
    public static QuoteField CCSZ7
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1313, TradeClass.Stock);
    public static QuoteField CCGP8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1314, TradeClass.Stock);
    public static QuoteField CCSZ8
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1315, TradeClass.Stock);
    public static QuoteField CCGP9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1316, TradeClass.Stock);
    public static QuoteField CCSZ9
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1317, TradeClass.Stock);
    public static QuoteField CCGP10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1318, TradeClass.Stock);
    public static QuoteField CCSZ10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1319, TradeClass.Stock);
    /// <summary>
    /// JJDWJZ (1468) and JJLJJZ (1469) are adjacent.
    /// </summary>
    public static QuoteField JJDWJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1468, TradeClass.Stock);
    public static QuoteField JJLJJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1469, TradeClass.Stock);
    /// <summary>
    /// WFDWSY (1320) and QRNHSY (1321) continue directly after CCSZ10's 1319, and Interest follows
    /// with 1322.
    /// </summary>
    public static QuoteField WFDWSY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1320, TradeClass.Stock);
    public static QuoteField QRNHSY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1321, TradeClass.Stock);
    /// <summary>
    /// JJTGL uses 1440 and JJGLR uses 1403; they are not adjacent.
    /// </summary>
    public static QuoteField JJTGL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1440, TradeClass.Stock);
    public static QuoteField JJGLR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1403, TradeClass.Stock);
    /// <summary>
    /// The RZF, RZCZB and RPM members mix ranges. RZF2, RZF3 and RZF5 use 331096 to 331098, but
    /// RZF10 uses 625298. RZCZB2 to RZCZB10 use 331077 to 331080, and RPM2 to RPM10 use 331124 to
    /// 331127.
    /// </summary>
    public static QuoteField RZF2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331096, TradeClass.Stock);
    public static QuoteField RPM2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331124, TradeClass.Stock);
    public static QuoteField RZCZB2
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331077, TradeClass.Stock);
    public static QuoteField RPM3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331125, TradeClass.Stock);
    public static QuoteField RZCZB3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331078, TradeClass.Stock);
    public static QuoteField RZF3
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331097, TradeClass.Stock);
    public static QuoteField RZF5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331098, TradeClass.Stock);
    /// <summary>
    /// The only RZF member outside the 331096–331098 run.
    /// </summary>
    public static QuoteField RZF10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(625298, TradeClass.Stock);
    public static QuoteField RZCZB5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331079, TradeClass.Stock);
    public static QuoteField RZCZB10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331080, TradeClass.Stock);
    public static QuoteField RPM5
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331126, TradeClass.Stock);
    public static QuoteField RPM10
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331127, TradeClass.Stock);
    /// <summary>
    /// TAS代码
    /// </summary>
    public static QuoteField TASCode
    {
        // TASCode (144), TASBuyCount (276) and TASSellCount (277) are lookups. TASVolume above is
        // constructed directly on 74.
        get;
    } = Data.DataModelConstants.GetQuoteField(144, TradeClass.Stock);
    public static QuoteField TASBuyCount
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(276, TradeClass.Stock);

    public static QuoteField TASSellCount
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(277, TradeClass.Stock);
    /// <summary>
    /// 发行方式
    /// </summary>
    public static QuoteField IssuingBusiness
    {
        // Built directly on 8000101, outside the 8000000–8000008 run, and not included in
        // BoldFieldList.
        get;
    } = new QuoteField(8000101, "发行方式",FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 投票权差异
    /// </summary>
    public static QuoteField VoteRightDifference
    {
        // Built directly on 8000102. This is a different member and id from DefineVoteRightDiff
        // (8000007).
        get;
    } = new QuoteField(8000102, "投票权差异",FieldDataType.INTEGER_TYPE, TradeClass.Stock);
    /// <summary>
    /// 业务状态
    /// </summary>
    public static QuoteField BusinessStatus
    {
        // BusinessStatus (159), TransactionStatus (281), HKMarketStatus (282), RemainingLimit
        // (290) and NewListingSign (299) are declared in ascending id order.
        get;
    } = Data.DataModelConstants.GetQuoteField(159, TradeClass.Stock);
    public static QuoteField TransactionStatus
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(281, TradeClass.Stock);
    public static QuoteField HKMarketStatus
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(282, TradeClass.Stock);
    /// <summary>
    /// 剩余额度
    /// </summary>
    public static QuoteField RemainingLimit
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(290, TradeClass.Stock);
    /// <summary>
    /// 新上市标志
    /// </summary>
    public static QuoteField NewListingSign
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(299, TradeClass.Stock);
    /// <summary>
    /// 行使价
    /// </summary>
    public static QuoteField XingShiJia
    {
        // XingShiJia (887), HuiShouJia (879) and HuanGuBiLv (888) sit near the 873–877 run used by
        // the next members, while GangGanBiLi and YiJia use 134237 and 134238.
        get;
    } = Data.DataModelConstants.GetQuoteField(887, TradeClass.Stock);
    /// <summary>
    /// 回收价
    /// </summary>
    public static QuoteField HuiShouJia
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(879, TradeClass.Stock);
    /// <summary>
    /// 换股比率
    /// </summary>
    public static QuoteField HuanGuBiLv
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(888, TradeClass.Stock);
    /// <summary>
    /// 杠杆比例
    /// </summary>
    public static QuoteField GangGanBiLi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134237, TradeClass.Stock);
    /// <summary>
    /// 距回收价涨跌
    /// </summary>
    public static QuoteField JieHuoLiang
    {
        // JieHuoLiang (876) and JieHuoBi (875) share a summary but use adjacent, different ids.
        get;
    } = Data.DataModelConstants.GetQuoteField(876, TradeClass.Stock);
    /// <summary>
    /// 距回收价涨跌
    /// </summary>
    public static QuoteField JieHuoBi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(875, TradeClass.Stock);
    /// <summary>
    /// 距回收价涨跌
    /// </summary>
    public static QuoteField WoLunLeiXing
    {
        // WoLunLeiXing (2078) and DaoQiRi (2077) are adjacent, with the type on the higher id.
        get;
    } = Data.DataModelConstants.GetQuoteField(2078, TradeClass.Stock);
    /// <summary>
    /// 到期日
    /// </summary>
    public static QuoteField DaoQiRi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2077, TradeClass.Stock);
    /// <summary>
    /// 最后交易日
    /// </summary>
    public static QuoteField ZuiHouJiaoYiRi
    {
        // ZuiHouJiaoYiRi (877), DuiChongZhi (874) and YinShenBoFu (873) complete the 873–879
        // range.
        get;
    } = Data.DataModelConstants.GetQuoteField(877, TradeClass.Stock);
    /// <summary>
    /// 兑冲值
    /// </summary>
    public static QuoteField DuiChongZhi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(874, TradeClass.Stock);
    /// <summary>
    /// 隐含波幅
    /// </summary>
    public static QuoteField YinShenBoFu
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(873, TradeClass.Stock);
    /// <summary>
    /// 溢价
    /// </summary>
    public static QuoteField YiJia
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134238, TradeClass.Stock);
    /// <summary>
    /// SCZTTIME (330323) and ZZZTTIME (330324) precede RiseLimitType's 330325.
    /// </summary>
    public static QuoteField SCZTTIME
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330323, TradeClass.Stock);
    public static QuoteField ZZZTTIME
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330324, TradeClass.Stock);
    /// <summary>
    /// PriceCageUpLimit (264729) and PriceCageDownLimit (264730) are adjacent, up limit first.
    /// </summary>
    public static QuoteField PriceCageUpLimit
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(264729, TradeClass.Stock);
    public static QuoteField PriceCageDownLimit
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(264730, TradeClass.Stock);
    /// <summary>
    /// ZPWPPL uses 287 and ZPWPPJE uses 134075, while ZPJJL and ZPJJJE use 68763 and 68758. JJZF
    /// (68762) and PPJ (68759) fall in the same range.
    /// </summary>
    public static QuoteField ZPWPPL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(287, TradeClass.Stock);
    public static QuoteField ZPWPPJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134075, TradeClass.Stock);
    public static QuoteField ZPJJL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(68763, TradeClass.Stock);
    public static QuoteField ZPJJJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(68758, TradeClass.Stock);
    /// <summary>
    /// WPWPPL down to WPJJJE take 199713 to 199710 in descending order, and JZZPJJLBZ follows on
    /// 199714.
    /// </summary>
    public static QuoteField WPWPPL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199713, TradeClass.Stock);
    public static QuoteField WPWPPJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199712, TradeClass.Stock);
    public static QuoteField WPJJL
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199711, TradeClass.Stock);
    public static QuoteField WPJJJE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199710, TradeClass.Stock);
    public static QuoteField JJZF
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(68762, TradeClass.Stock);
    public static QuoteField PPJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(68759, TradeClass.Stock);
    public static QuoteField JZZPJJLBZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199714, TradeClass.Stock);
    /// <summary>
    /// Uses 1674, four above GDZS's 1670.
    /// </summary>
    public static QuoteField StockA
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1674, TradeClass.Stock);
    public static QuoteField BackUp
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134245, TradeClass.Stock);
    public static QuoteField SellSignal
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2570, TradeClass.Stock);
    /// <summary>
    /// AverageAmount (24117248) and ChangeToHands (25165824) are among the largest ids passed in
    /// this class.
    /// </summary>
    public static QuoteField AverageAmount
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(24117248, TradeClass.Stock);
    public static QuoteField ChangeToHands
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(25165824, TradeClass.Stock);
    /// <summary>
    /// OptionalTime, OptionalPrice and OptionalProfit take 199151 to 199153 in declaration order.
    /// </summary>
    public static QuoteField OptionalTime
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199151, TradeClass.Stock);
    public static QuoteField OptionalPrice
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199152, TradeClass.Stock);
    public static QuoteField OptionalProfit
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199153, TradeClass.Stock);
    /// <summary>
    /// StockMark (1121) is one above StockMarketDiary (1120), which is declared later.
    /// </summary>
    public static QuoteField StockMark
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1121, TradeClass.Stock);
    /// <summary>
    /// BuySignal, Good and Bearish take 658784 to 658786. SellSignal above uses 2570 instead.
    /// </summary>
    public static QuoteField BuySignal
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(658784, TradeClass.Stock);
    public static QuoteField Good
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(658785, TradeClass.Stock);
    public static QuoteField Bearish
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(658786, TradeClass.Stock);
    /// <summary>
    /// Uses 1110, near StockMarketDiary's 1120.
    /// </summary>
    public static QuoteField StarLevel
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1110, TradeClass.Stock);
    /// <summary>
    /// LevelBid (330322) and AbnormalBid (330321) are declared in descending id order.
    /// ChangeHandsBid (330347) and IncreaseWithin24 (330346) sit above them.
    /// </summary>
    public static QuoteField LevelBid
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330322, TradeClass.Stock);
    public static QuoteField AbnormalBid
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330321, TradeClass.Stock);
    public static QuoteField ChangeHandsBid
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330347, TradeClass.Stock);
    /// <summary>
    /// Uses 97, directly after year_low's 96.
    /// </summary>
    public static QuoteField IsHadThunder
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(97, TradeClass.Stock);
    public static QuoteField StockMarketDiary
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1120, TradeClass.Stock);
    /// <summary>
    /// IncreaseWithin19 (330340) is one above BidYesterdayDealPercentage (330339), which is
    /// declared later.
    /// </summary>
    public static QuoteField IncreaseWithin19
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330340, TradeClass.Stock);
    public static QuoteField IncreaseWithin24
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330346, TradeClass.Stock);
    public static QuoteField DetailIndustry
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(133702, TradeClass.Stock);
    /// <summary>
    /// TomorrowLimitUp (264679) and TomorrowLimitDown (264680) are adjacent.
    /// </summary>
    public static QuoteField TomorrowLimitUp
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(264679, TradeClass.Stock);
    public static QuoteField TomorrowLimitDown
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(264680, TradeClass.Stock);
    /// <summary>
    /// WeekLimitUp, MonthLimitUp and YearLimitUp use 17825792, 18874368 and 19922944, with the same
    /// spacing between each pair.
    /// </summary>
    public static QuoteField WeekLimitUp
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(17825792, TradeClass.Stock);
    public static QuoteField MonthLimitUp
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(18874368, TradeClass.Stock);
    public static QuoteField YearLimitUp
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(19922944, TradeClass.Stock);
    /// <summary>
    /// Uses 920428, near implied_volatility (920341) and position_increase_daily (920456).
    /// </summary>
    public static QuoteField StockClassficationMark
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(920428, TradeClass.Stock);
    public static QuoteField ExtraLargeOrderNetAmount
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(3197, TradeClass.Stock);
    public static QuoteField InstitutionalShareholdingRatio
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2579, TradeClass.Stock);
    public static QuoteField BidYesterdayDealPercentage
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(330339, TradeClass.Stock);
    /// <summary>
    /// GZJG uses 497, two below ZQYE's 499. The next member uses 1024, three below ZGQSR's 1047.
    /// </summary>
    public static QuoteField GZJG
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(497, TradeClass.Stock);
    public static QuoteField GM
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1024, TradeClass.Stock);
    /// <summary>
    /// 专户过期时间
    /// </summary>
    public static QuoteField ZGQSR
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1047, TradeClass.Stock);
    /// <summary>
    /// HSJZ (1049) sits between ZGQSR (1047) and GDRRate (1050).
    /// </summary>
    public static QuoteField HSJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(1049, TradeClass.Stock);
    /// <summary>
    /// SYGM (2025) and PZ (2026) are adjacent. CZJZ, HSJG and QQJZ take 2039 to 2041.
    /// </summary>
    public static QuoteField SYGM
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2025, TradeClass.Stock);
    public static QuoteField CZJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2039, TradeClass.Stock);
    public static QuoteField HSJG
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2040, TradeClass.Stock);
    public static QuoteField QQJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2041, TradeClass.Stock);
    public static QuoteField PZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(2026, TradeClass.Stock);
    public static QuoteField ZQYE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(499, TradeClass.Stock);
    /// <summary>
    /// ZGJC (134442) and ZGDM (134443) are adjacent. ZGJG through SellBackStatus take 592503 to
    /// 592510, one per member in declaration order.
    /// </summary>
    public static QuoteField ZGJC
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134442, TradeClass.Stock);
    public static QuoteField ZGDM
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(134443, TradeClass.Stock);
    public static QuoteField ZGJG
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592503, TradeClass.Stock);
    public static QuoteField ZGZF
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592504, TradeClass.Stock);
    public static QuoteField ZGJZ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592505, TradeClass.Stock);
    public static QuoteField ZGYJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592506, TradeClass.Stock);
    public static QuoteField TLKJ
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592507, TradeClass.Stock);
    public static QuoteField ZGIndustry
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592508, TradeClass.Stock);
    public static QuoteField ConvertStatus
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592509, TradeClass.Stock);
    public static QuoteField SellBackStatus
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(592510, TradeClass.Stock);
    /// <summary>
    /// Uses 199492; no other member shares it.
    /// </summary>
    public static QuoteField SQSY
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(199492, TradeClass.Stock);
    /// <summary>
    /// JingLiuRu uses 331068, two below JRZCZB's 331070.
    /// </summary>
    public static QuoteField JingLiuRu
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331068, TradeClass.Stock);
    /// <summary>
    /// For each money-flow measure the large, medium and small order members use three consecutive
    /// ids, large highest. For example, the inflow members are 4525377, 4525376 and 4525375.
    /// </summary>
    public static QuoteField DadanLiuRu
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(4525377, TradeClass.Stock);
    public static QuoteField DadanLiuChu
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8719681, TradeClass.Stock);
    public static QuoteField DadanJingE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(12913985, TradeClass.Stock);
    public static QuoteField DadanJingEZhanbi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(17108289, TradeClass.Stock);
    public static QuoteField DadanZongE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(21302593, TradeClass.Stock);
    public static QuoteField DadanZongEZhanbi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(25496897, TradeClass.Stock);
    /// <summary>
    /// ZhongdanJingE (12913984) is one below DadanJingE (12913985) and one above XiaodanJingE
    /// (12913983), matching the large/medium/small ordering of the other measures.
    /// </summary>
    public static QuoteField ZhongdanJingE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(12913984, TradeClass.Stock);
    public static QuoteField ZhongdanLiuru
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(4525376, TradeClass.Stock);
    public static QuoteField ZhongdanLiuchu
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8719680, TradeClass.Stock);
    public static QuoteField ZhongdanJingEZhanbi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(17108288, TradeClass.Stock);
    public static QuoteField ZhongdanZongE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(21302592, TradeClass.Stock);
    public static QuoteField ZhongdanZongEZhanbi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(25496896, TradeClass.Stock);
    public static QuoteField XiaodanLiuru
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(4525375, TradeClass.Stock);
    public static QuoteField XiaodanLiuchu
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(8719679, TradeClass.Stock);
    public static QuoteField XiaodanJingE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(12913983, TradeClass.Stock);
    public static QuoteField XiaodanJingEZhanbi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(17108287, TradeClass.Stock);
    public static QuoteField XiaodanZongE
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(21302591, TradeClass.Stock);
    public static QuoteField XiaodanZongEZhanbi
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(25496895, TradeClass.Stock);
    /// <summary>
    /// UsaBeforePrice (254) and UsaAfterPrice (278) are lookups, while the US pre-market and
    /// after-hours change members in the 900016–900020 range are direct constructions.
    /// </summary>
    public static QuoteField UsaBeforePrice
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(254, TradeClass.Stock);
    public static QuoteField UsaAfterPrice
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(278, TradeClass.Stock);
    /// <summary>
    /// JRZCZB (331070) and JRPM (331128) sit just outside the RZCZB (331077–331080) and RPM
    /// (331124–331127) runs.
    /// </summary>
    public static QuoteField JRZCZB
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331070, TradeClass.Stock);
    public static QuoteField JRPM
    {
        get;
    } = Data.DataModelConstants.GetQuoteField(331128, TradeClass.Stock);

    /// <summary>
    /// Static initializers run top to bottom, so when this list is built the five properties above
    /// already hold their values. Moving this declaration above ZYZB would fill the list with
    /// nulls, because their backing fields would still be unassigned. It is a public, non-readonly
    /// List, so both the reference and its contents can change at run time, and IsValid reads
    /// whatever it holds when called. separator is not in it; IsValid checks that one separately.
    /// </summary>
    public static System.Collections.Generic.List<QuoteField> BoldFieldList = new System.Collections.Generic.List<QuoteField>() { ZYZB, LRB, ZCFZB, XJLLB, GSJBXX };

}
