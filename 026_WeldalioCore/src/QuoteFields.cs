/*
 * Exposes a fixed catalogue of quote field descriptors as static members. Nearly all of them are
 * obtained by passing a numeric id to Constants.GetQuoteField, and a few are built directly with
 * new QuoteField(id, name, FieldDataType.UserDefined). Every member is initialized once, in
 * textual order, when the class is first touched. Each later read returns that stored value, and
 * an exception from any single lookup leaves the whole type unusable. The IsValid extension reads
 * BoldFieldList and separator to reject six specific fields. Several members share an id, so two
 * names can stand for fields built from the same number.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace Weldalio.Core
{
    /// <summary>
    /// Members declared with { get; } cannot be reassigned. The ones declared as plain public
    /// static fields can be overwritten by any caller, and the new value is then seen by every user
    /// of the class: latest_transaction_volume_shou, spot_price, futures_base_diff,
    /// futures_spot_price and BoldFieldList.
    /// </summary>
    public static class QuoteFields
    {
        #region Constant

        /// <summary>
        /// Extension method, callable as field.IsValid(). It returns false when the field is one of
        /// the five entries of BoldFieldList (ZYZB, LRB, ZCFZB, XJLLB, GSJBXX) or compares equal to
        /// separator, and true otherwise. Example: IsValid(LRB) is false because LRB is in the
        /// list, and IsValid(separator) is false through the second test.
        /// </summary>
        public static bool IsValid(this QuoteField qf)
        {
            // List.Contains matches through QuoteField's Equals, while the separator test uses the
            // != operator. Both static members are initialized before their first read, so neither
            // the list nor separator is unset here. Entries added to the public list later change
            // this result on the very next call.
            return !BoldFieldList.Contains(qf) && qf != separator;
        }

        #endregion
        #region 变量

        /// <summary>
        /// Built from id 271, the same id that rise_limit_count uses further down. Both names
        /// therefore reach Constants.GetQuoteField with one number, and editing either id does not
        /// change the other.
        /// </summary>
        public static QuoteField m_nflag { get; } = Constants.GetQuoteField(271u); // 271

        /// <summary>
        /// Ids in this class follow no numeric order: large values such as 625490 sit beside small
        /// ones like 271. Find a field by its member name or its id, not by its position in the
        /// file.
        /// </summary>
        public static QuoteField jlr { get; } = Constants.GetQuoteField(625490u); // 625490

        public static QuoteField zylrl { get; } = Constants.GetQuoteField(3279305u); // 3279305

        public static QuoteField jzcsyl { get; } = Constants.GetQuoteField(3606985u); // 3606985

        public static QuoteField krise_percent { get; } = Constants.GetQuoteField(3672520u); // 3672520

        public static QuoteField kaverage_price { get; } = Constants.GetQuoteField(330184u); //330184

        public static QuoteField zero { get; } = Constants.GetQuoteField(0u); // 0

        public static QuoteField date_time { get; } = Constants.GetQuoteField(1u); // 1

        public static QuoteField market_type { get; } = Constants.GetQuoteField(2u); // 2

        public static QuoteField full_code { get; } = Constants.GetQuoteField(5u); // 5

        /// <summary>
        /// Ids 6 through 11 run consecutively across prev_close, open, high, low, latest and close.
        /// snew is declared between latest and close, but its id, 3837076, lies far outside that
        /// run.
        /// </summary>
        public static QuoteField prev_close { get; } = Constants.GetQuoteField(6u); // 昨收 6

        public static QuoteField open { get; } = Constants.GetQuoteField(7u); // 开 7

        public static QuoteField high { get; } = Constants.GetQuoteField(8u); // 高 8

        public static QuoteField low { get; } = Constants.GetQuoteField(9u); // 低 9

        public static QuoteField latest { get; } = Constants.GetQuoteField(10u); // 新 10

        public static QuoteField snew { get; } = Constants.GetQuoteField(3837076u); //3837076

        public static QuoteField close { get; } = Constants.GetQuoteField(11u); // 收 11

        public static QuoteField volclass { get; } = Constants.GetQuoteField(12u); // 量级 12

        public static QuoteField transaction_volume { get; } = Constants.GetQuoteField(13u); //13

        /// <summary>
        /// Reuses id 13 from transaction_volume, but this member is constructed here with its own
        /// display text and FieldDataType.UserDefined instead of being looked up. The two are
        /// separate instances with equal ids, so any code keyed on the id alone cannot tell them
        /// apart.
        /// </summary>
        public static QuoteField transaction_volume_shou { get; } = new QuoteField(13, "总手", FieldDataType.UserDefined); //13

        public static QuoteField out_volume { get; } = Constants.GetQuoteField(14u); // 外 14

        public static QuoteField in_volume { get; } = Constants.GetQuoteField(15u); // 内 15

        public static QuoteField new_in_volume { get; } = Constants.GetQuoteField(2820564u); // 内 2820564

        public static QuoteField open_vol { get; } = Constants.GetQuoteField(17u); // 仓17

        public static QuoteField transaction_count { get; } = Constants.GetQuoteField(18u); // 笔数 18

        public static QuoteField transaction_amount { get; } = Constants.GetQuoteField(19u); // 额 19

        public static QuoteField buy_in { get; } = Constants.GetQuoteField(20u); // 买 20

        public static QuoteField buy_out { get; } = Constants.GetQuoteField(21u); // 卖 21

        public static QuoteField total_stock_count_in_current_kind { get; } = Constants.GetQuoteField(37u); // 该类股票总数 37

        public static QuoteField rise_count { get; } = Constants.GetQuoteField(38u); // 涨 38

        public static QuoteField fall_count { get; } = Constants.GetQuoteField(39u); // 跌 39

        public static QuoteField lead_index { get; } = Constants.GetQuoteField(40u); // 领先指标 40

        public static QuoteField rise_trend { get; } = Constants.GetQuoteField(41u); // 上涨趋势 41

        public static QuoteField fall_trend { get; } = Constants.GetQuoteField(42u); // 下跌趋势 42

        public static QuoteField transaction_volume_in_5_days { get; } = Constants.GetQuoteField(45u); // 5日成交量 45

        public static QuoteField rise_per_five_minutes { get; } = Constants.GetQuoteField(48u); // 5分钟涨速 48

        public static QuoteField latest_transaction_volume { get; } = Constants.GetQuoteField(49u); // 现成量 49

        /// <summary>
        /// A plain public field rather than a get-only property, so it can be reassigned. Like
        /// transaction_volume_shou, it pairs a directly built UserDefined field with the looked-up
        /// member above it that shares the same id, here 49.
        /// </summary>
        public static QuoteField latest_transaction_volume_shou = new QuoteField(49, "现手", FieldDataType.UserDefined); // 现成量 49

        public static QuoteField security_name { get; } = Constants.GetQuoteField(55u); // 股票名称 55

        public static QuoteField trade_time { get; } = Constants.GetQuoteField(56u); /*交易时间  56*/

        public static QuoteField unusual_type { get; } = Constants.GetQuoteField(61u); /* 异常类型  61 */

        public static QuoteField unusual_color { get; } = Constants.GetQuoteField(64u); /*异常颜色  64*/

        public static QuoteField pre_settlement { get; } = Constants.GetQuoteField(66u); //66

        public static QuoteField upperlim { get; } = Constants.GetQuoteField(69u); //hsupper 69

        public static QuoteField lowerlim { get; } = Constants.GetQuoteField(70u); // hslower 70

        public static QuoteField industry { get; } = Constants.GetQuoteField(84u); // 主要行业

        public static QuoteField sign { get; } = Constants.GetQuoteField(85u); // ST*ST #85

        public static QuoteField shared_capitalization { get; } = Constants.GetQuoteField(90u); // LTAG2 #90

        /// <summary>
        /// Distinct from total_capital_stock (402) and market_capitalization (3541450), even though
        /// the names are similar. Each of the three resolves through its own id.
        /// </summary>
        public static QuoteField total_capitalization { get; } = Constants.GetQuoteField(92u); 

        public static QuoteField trading_count { get; } = Constants.GetQuoteField(93u); // 交易单位 #93

        public static QuoteField trading_unit { get; } = Constants.GetQuoteField(94u); // 每手 #94

        /// <summary>
        /// The trailing note mentions ZGJ52Z, but the member named ZGJ52Z further down is built
        /// from 970, not 95. Likewise year_low uses 96 while ZDJ52Z uses 971, so each pair consists
        /// of two different fields.
        /// </summary>
        public static QuoteField year_high { get; } = Constants.GetQuoteField(95u);// ZGJ52Z #95

        public static QuoteField year_low { get; } = Constants.GetQuoteField(96u); // ZDJ52Z #96

        /// <summary>
        /// These four ids, 122 through 125, come directly after the level-10 order book ids, which
        /// end at ask_count_10 with 121.
        /// </summary>
        public static QuoteField avg_buy_price { get; } = Constants.GetQuoteField(122u); //122

        public static QuoteField all_buy_count { get; } = Constants.GetQuoteField(123u); //123

        public static QuoteField avg_sell_price { get; } = Constants.GetQuoteField(124u); //124

        public static QuoteField all_sell_count { get; } = Constants.GetQuoteField(125u); //125

        public static QuoteField stop_brand { get; } = Constants.GetQuoteField(127u); //127

        /// <summary>
        /// Id 130 is also used by PMGXL, declared much later. Both members look up the same number,
        /// so renumbering one does not move the other.
        /// </summary>
        public static QuoteField stock_type { get; } = Constants.GetQuoteField(130u); //130

        public static QuoteField lower_spread { get; } = Constants.GetQuoteField(191u); /* 最小价差 #191 */

        /// <summary>
        /// In each buy/sell pair in this block and the next, the buy id is odd and the sell id is
        /// the following even number. Example: BIGBUYMONEY1 is 223 and BIGSELLMONEY1 is 224.
        /// </summary>
        public static QuoteField BIGBUYMONEY1 { get; } = Constants.GetQuoteField(223u); //223

        public static QuoteField BIGSELLMONEY1 { get; } = Constants.GetQuoteField(224u); //224

        public static QuoteField BIGBUYMONEY2 { get; } = Constants.GetQuoteField(225u); //225

        public static QuoteField BIGSELLMONEY2 { get; } = Constants.GetQuoteField(226u); //226

        public static QuoteField BIGBUYMONEY4 { get; } = Constants.GetQuoteField(237u); //237

        public static QuoteField BIGSELLMONEY4 { get; } = Constants.GetQuoteField(238u); //238

        public static QuoteField P_BIGBUYMONEY1 { get; } = Constants.GetQuoteField(227u); //227

        public static QuoteField P_BIGSELLMONEY1 { get; } = Constants.GetQuoteField(228u); //228

        public static QuoteField P_BIGBUYMONEY2 { get; } = Constants.GetQuoteField(229u); //229

        public static QuoteField P_BIGSELLMONEY2 { get; } = Constants.GetQuoteField(230u); //230 

        public static QuoteField P_BIGBUYMONEY3 { get; } = Constants.GetQuoteField(261u); //261

        public static QuoteField P_BIGSELLMONEY3 { get; } = Constants.GetQuoteField(262u); //262

        public static QuoteField PRETYPE { get; } = Constants.GetQuoteField(2299u); //2299

        /// <summary>
        /// Declared as a plain public field, so it is reassignable. Its id, 2011, is unrelated to
        /// futures_spot_price (901024), even though the names are close.
        /// </summary>
        public static QuoteField spot_price = Constants.GetQuoteField(2011u);//2011

        /// <summary>
        /// BIGBUY1 through BIGSELL4 occupy the consecutive ids 201 to 214. The P_ variants
        /// (207–212) fall between BIGSELL3 at 206 and BIGBUY4 at 213, although they are declared
        /// between those members here.
        /// </summary>
        public static QuoteField BIGBUY1 { get; } = Constants.GetQuoteField(201u); //201

        public static QuoteField BIGSELL1 { get; } = Constants.GetQuoteField(202u); //202

        public static QuoteField BIGBUY2 { get; } = Constants.GetQuoteField(203u); //203

        public static QuoteField BIGSELL2 { get; } = Constants.GetQuoteField(204u); //204

        public static QuoteField BIGBUY3 { get; } = Constants.GetQuoteField(205u); //205

        public static QuoteField BIGSELL3 { get; } = Constants.GetQuoteField(206u); //206

        public static QuoteField P_BIGBUY1 { get; } = Constants.GetQuoteField(207u); //207

        public static QuoteField P_BIGSELL1 { get; } = Constants.GetQuoteField(208u); //208

        public static QuoteField P_BIGBUY2 { get; } = Constants.GetQuoteField(209u); //209

        public static QuoteField P_BIGSELL2 { get; } = Constants.GetQuoteField(210u); //210

        public static QuoteField P_BIGBUY3 { get; } = Constants.GetQuoteField(211u); //211

        public static QuoteField P_BIGSELL3 { get; } = Constants.GetQuoteField(212u); //212

        public static QuoteField BIGBUY4 { get; } = Constants.GetQuoteField(213u); //213

        public static QuoteField BIGSELL4 { get; } = Constants.GetQuoteField(214u); //214

        /// <summary>
        /// This is the only buy/sell pair here that starts on an even id: 250 for buy and 251 for
        /// sell, the reverse of the odd/even pattern used by the BIG pairs.
        /// </summary>
        public static QuoteField BUYMONEY5 { get; } = Constants.GetQuoteField(250u); //250

        public static QuoteField SELLMONEY5 { get; } = Constants.GetQuoteField(251u); //251

        /// <summary>
        /// BIGBUYMONEY3 and BIGSELLMONEY3 (259, 260) are declared here, apart from the other
        /// BIGBUYMONEY members. Their ids sit just below P_BIGBUYMONEY3 and P_BIGSELLMONEY3 (261,
        /// 262).
        /// </summary>
        public static QuoteField BIGBUYMONEY3 { get; } = Constants.GetQuoteField(259u); //259

        public static QuoteField BIGSELLMONEY3 { get; } = Constants.GetQuoteField(260u); //260

        /// <summary>
        /// Shares id 271 with m_nflag at the top of the class.
        /// </summary>
        public static QuoteField rise_limit_count { get; } = Constants.GetQuoteField(271u); //271

        public static QuoteField fall_limit_count { get; } = Constants.GetQuoteField(272u); //272

        public static QuoteField ZGJ52Z { get; } = Constants.GetQuoteField(970u); //970

        public static QuoteField ZDJ52Z { get; } = Constants.GetQuoteField(971u); //971

        public static QuoteField exchange_rate { get; } = Constants.GetQuoteField(981u); // HBZJ 981

        public static QuoteField rz_money { get; } = Constants.GetQuoteField(1384u); //1384

        public static QuoteField rq_money { get; } = Constants.GetQuoteField(1385u); //1385

        public static QuoteField AH_PREMIUM { get; } = Constants.GetQuoteField(2597u); //2597

        public static QuoteField zxb_contribution { get; } = Constants.GetQuoteField(2649u); //2649

        public static QuoteField cyb_contribution { get; } = Constants.GetQuoteField(2650u); //2650

        public static QuoteField contribution { get; } = Constants.GetQuoteField(2708u); // 贡献点数 2708

        public static QuoteField section_rise_percentage { get; } = Constants.GetQuoteField(2709u); // 区间涨幅 2709

        public static QuoteField section_volume { get; } = Constants.GetQuoteField(2710u); // 区间成交量 2710

        /// <summary>
        /// Separate from bid_price_1 (24) and ask_price_1 (30). Code that reads the first price
        /// level must choose between these ids and the order book members below.
        /// </summary>
        public static QuoteField BUYPRICE1 { get; } = Constants.GetQuoteField(20504u); //20504

        public static QuoteField SELLPRICE1 { get; } = Constants.GetQuoteField(20510u); //20510

        public static QuoteField rise_percentage { get; } = Constants.GetQuoteField(199112u); /*涨幅%  199112*/  //ZDF

        public static QuoteField rise_amount { get; } = Constants.GetQuoteField(264648u); /*涨跌额  264648*/  //ZDE

        public static QuoteField turnover_rate { get; } = Constants.GetQuoteField(1968584u); /*换手率  1968584*/ //HSL 

        public static QuoteField turnover_NewYestodayrate { get; } = Constants.GetQuoteField(68295u); /*换手率  TURNOVER_NEWYESTODAY*/ //HSL 

        public static QuoteField real_turnover_rate { get; } = Constants.GetQuoteField(2561u); /*真实换手率  TURNOVER_REAL*/ //HSL 

        /// <summary>
        /// Futures use their own ids for rise percentage and amount (3082712, 3148248) rather than
        /// rise_percentage and rise_amount. The caller decides which member applies to a given
        /// quote.
        /// </summary>
        public static QuoteField futures_rise_percentage { get; } = Constants.GetQuoteField(3082712u); /* 期货涨幅 */ //ZDbaifenbi

        public static QuoteField futures_rise_amount { get; } = Constants.GetQuoteField(3148248u); /*期货涨跌额 */ //RISE

        public static QuoteField futures_price_diff { get; } = Constants.GetQuoteField(133778u); //133778

        public static QuoteField subject_rise { get; } = Constants.GetQuoteField(625676u); /*与标的涨幅 625676*/

        public static QuoteField open_close_position { get; } = Constants.GetQuoteField(133773u); /*开平仓 BUYSELL*/

        public static QuoteField position_increase_daily { get; } = Constants.GetQuoteField(920456u); /*日增仓 INDEXFUTURESRIS*/

        public static QuoteField open_position { get; } = Constants.GetQuoteField(1247699u); /*开仓价 BUYAVGPRICE*/

        public static QuoteField close_position { get; } = Constants.GetQuoteField(1378771u); /*平仓价 SELLAVGPRICE*/

        /// <summary>
        /// Four separate commission ratio/difference pairs exist, each with its own ids: these
        /// futures ones (1837518/1903054), commission_ratio/commission_difference (461256/395720),
        /// the Level2 pair (625318/625319) and the market pair (1509832/1575368).
        /// </summary>
        public static QuoteField futures_commission_ratio { get; } = Constants.GetQuoteField(1837518u); /* 委比 - WB_FUTURES*/

        public static QuoteField futures_commission_difference { get; } = Constants.GetQuoteField(1903054u); /* 委差 - WC_FUTURES*/

        public static QuoteField option_callput_flag  { get; } = Constants.GetQuoteField(148u); /*期权类型 - FLAG_FUTURES*/

        public static QuoteField option_exercise_price { get; } = Constants.GetQuoteField(280u); /*行使价 - EXERCISPRICE*/

        public static QuoteField option_exercise_day { get; } = Constants.GetQuoteField(283u); /*行权日 - EXECUTIONDATE*/

        public static QuoteField option_expire_day { get; } = Constants.GetQuoteField(284u); /*到期日 - EXPIREDATE*/

        public static QuoteField option_info { get; } = Constants.GetQuoteField(143u); /*详情 - NAMECOMPCAL*/

        /// <summary>
        /// Most option analytics ids cluster in 7236xx and 7238xx. implied_volatility and
        /// theory_price are the exceptions, at 920341 and 920342.
        /// </summary>
        public static QuoteField history_volatility { get; } = Constants.GetQuoteField(723853u); /*历史波动率 - OPT_HIS_IV*/

        public static QuoteField lever_ratio { get; } = Constants.GetQuoteField(723642u); /*杠杆比例 - OPT_LVR*/

        public static QuoteField maturity_premia { get; } = Constants.GetQuoteField(723643u); /*升贴水 - OPT_UDP*/

        public static QuoteField time_value { get; } = Constants.GetQuoteField(723641u); /*时间价值 - OPT_TV*/

        public static QuoteField inner_value { get; } = Constants.GetQuoteField(723646u); /*内在价值 - OPT_INTRINSICVALUE*/

        public static QuoteField implied_volatility { get; } = Constants.GetQuoteField(920341u); /*隐含波动率 - OPT_IV*/

        public static QuoteField theory_price { get; } = Constants.GetQuoteField(920342u); /*理论价格 - OPT_THEROPRICE*/

        /// <summary>
        /// The five Greeks take consecutive ids 723854 to 723858 in the order delta, gamma, rho,
        /// theta, vega. This run starts directly after history_volatility at 723853.
        /// </summary>
        public static QuoteField delta { get; } = Constants.GetQuoteField(723854u); /*Delta - OPT_DELTA*/

        public static QuoteField gamma { get; } = Constants.GetQuoteField(723855u); /*Gamma - OPT_GAMMA*/

        public static QuoteField rho { get; } = Constants.GetQuoteField(723856u); /* Rho - OPT_RHO*/

        public static QuoteField theta { get; } = Constants.GetQuoteField(723857u); /*Theta - OPT_THETA*/

        public static QuoteField vega { get; } = Constants.GetQuoteField(723858u); /*Vega - OPT_VEGA*/

        public static QuoteField real_lever_ratio { get; } = Constants.GetQuoteField(2980u); /*真实杠杆 */

        /// <summary>
        /// Order book levels 1–3 use low consecutive ids: bid prices 24, 26 and 28, bid counts 25,
        /// 27 and 29, ask prices 30, 32 and 34, and ask counts 31, 33 and 35. The aggregate
        /// bid_count and ask_count are 22 and 23.
        /// </summary>
        public static QuoteField bid_count { get; } = Constants.GetQuoteField(22u);
        public static QuoteField ask_count { get; } = Constants.GetQuoteField(23u);
        public static QuoteField bid_price_1 { get; } = Constants.GetQuoteField(24u);
        /// <summary>
        /// Declared inside the order book block, but its id, 182, is unrelated to the depth ids
        /// around it.
        /// </summary>
        public static QuoteField weiduoMairu_count { get; } = Constants.GetQuoteField(182u);
        public static QuoteField bid_count_1 { get; } = Constants.GetQuoteField(25u);
        public static QuoteField bid_price_2 { get; } = Constants.GetQuoteField(26u);
        public static QuoteField bid_count_2 { get; } = Constants.GetQuoteField(27u);
        public static QuoteField bid_price_3 { get; } = Constants.GetQuoteField(28u);
        public static QuoteField bid_count_3 { get; } = Constants.GetQuoteField(29u);
        /// <summary>
        /// Levels 4 and 5 break from the 24–35 run. Each level takes a block of four ids: bid
        /// price, bid count, ask price, ask count. Level 4 uses 150–153 and level 5 uses 154–157.
        /// </summary>
        public static QuoteField bid_price_4 { get; } = Constants.GetQuoteField(150u);
        public static QuoteField bid_count_4 { get; } = Constants.GetQuoteField(151u);
        public static QuoteField bid_price_5 { get; } = Constants.GetQuoteField(154u);
        public static QuoteField bid_count_5 { get; } = Constants.GetQuoteField(155u);
        public static QuoteField ask_price_1 { get; } = Constants.GetQuoteField(30u);
        public static QuoteField ask_count_1 { get; } = Constants.GetQuoteField(31u);
        public static QuoteField ask_price_2 { get; } = Constants.GetQuoteField(32u);
        public static QuoteField ask_count_2 { get; } = Constants.GetQuoteField(33u);
        public static QuoteField ask_price_3 { get; } = Constants.GetQuoteField(34u);
        public static QuoteField ask_count_3 { get; } = Constants.GetQuoteField(35u);
        public static QuoteField ask_price_4 { get; } = Constants.GetQuoteField(152u);
        public static QuoteField ask_count_4 { get; } = Constants.GetQuoteField(153u);
        public static QuoteField ask_price_5 { get; } = Constants.GetQuoteField(156u);
        public static QuoteField ask_count_5 { get; } = Constants.GetQuoteField(157u);
        /// <summary>
        /// For levels 6 to 10, each level n uses a block of four ids starting at 102 + 4*(n-6): bid
        /// price, then bid count, then ask price, then ask count. Example for level 8: 102 + 8 =
        /// 110 for bid price, 111 for bid count, 112 for ask price and 113 for ask count.
        /// </summary>
        public static QuoteField bid_price_6 { get; } = Constants.GetQuoteField(102u);
        public static QuoteField bid_price_7 { get; } = Constants.GetQuoteField(106u);
        public static QuoteField bid_price_8 { get; } = Constants.GetQuoteField(110u);
        public static QuoteField bid_price_9 { get; } = Constants.GetQuoteField(114u);
        public static QuoteField bid_price_10 { get; } = Constants.GetQuoteField(118u);
        public static QuoteField bid_count_6 { get; } = Constants.GetQuoteField(103u);
        public static QuoteField bid_count_7 { get; } = Constants.GetQuoteField(107u);
        public static QuoteField bid_count_8 { get; } = Constants.GetQuoteField(111u);
        public static QuoteField bid_count_9 { get; } = Constants.GetQuoteField(115u);
        public static QuoteField bid_count_10 { get; } = Constants.GetQuoteField(119u);
        public static QuoteField ask_price_6 { get; } = Constants.GetQuoteField(104u);
        public static QuoteField ask_price_7 { get; } = Constants.GetQuoteField(108u);
        public static QuoteField ask_price_8 { get; } = Constants.GetQuoteField(112u);
        public static QuoteField ask_price_9 { get; } = Constants.GetQuoteField(116u);
        public static QuoteField ask_price_10 { get; } = Constants.GetQuoteField(120u);
        public static QuoteField ask_count_6 { get; } = Constants.GetQuoteField(105u);
        public static QuoteField ask_count_7 { get; } = Constants.GetQuoteField(109u);
        public static QuoteField ask_count_8 { get; } = Constants.GetQuoteField(113u);
        public static QuoteField ask_count_9 { get; } = Constants.GetQuoteField(117u);
        public static QuoteField ask_count_10 { get; } = Constants.GetQuoteField(121u);
        public static QuoteField commission_ratio { get; } = Constants.GetQuoteField(461256u); // 委比 461256
        public static QuoteField commission_difference { get; } = Constants.GetQuoteField(395720u); // 委差 395720

        public static QuoteField Level2commission_ratio { get; } = Constants.GetQuoteField(625318u); // 委比 
        public static QuoteField Level2commission_difference { get; } = Constants.GetQuoteField(625319u); // 委差



        public static QuoteField market_commission_ratio { get; } = Constants.GetQuoteField(1509832u); // 市场委比 
        public static QuoteField market_commission_difference { get; } = Constants.GetQuoteField(1575368u); // 市场委差 

        
        public static QuoteField market_time_zone { get; } = Constants.GetQuoteField(32769u);
        public static QuoteField market_time_index { get; } = Constants.GetQuoteField(32770u);
        /// <summary>
        /// Id 34056 is also used by total_count in the trade statistics region, so both names look
        /// up the same field id.
        /// </summary>
        public static QuoteField ranking_total_count { get; } = Constants.GetQuoteField(34056u);
        public static QuoteField outstanding_shares { get; } = Constants.GetQuoteField(407u); // 流通股本 407
        /// <summary>
        /// Id 402 is also used by ZGB in the share structure region.
        /// </summary>
        public static QuoteField total_capital_stock { get; } = Constants.GetQuoteField(402u); // 总股本 402
        public static QuoteField total_shareholders_equity { get; } = Constants.GetQuoteField(575u); // 股东权益合计 575
        /// <summary>
        /// C# names are case sensitive, so JLR (619) and jlr (625490) near the top are two distinct
        /// members with different ids. JLR_NEW adds a third, at 723604.
        /// </summary>
        public static QuoteField JLR { get; } = Constants.GetQuoteField(619u); // 净利润 619
        public static QuoteField JLRLX { get; } = Constants.GetQuoteField(1565u); // 静利润连续 1565
        public static QuoteField zxjlr { get; } = Constants.GetQuoteField(1566u); // 最新股息 1566
        public static QuoteField JLR_NEW { get; } = Constants.GetQuoteField(723604u); // 静利润 723604
        public static QuoteField static_market_net_profit { get; } = Constants.GetQuoteField(660u); // 静态市即率 660
        public static QuoteField dynamic_market_net_profit { get; } = Constants.GetQuoteField(661u); // 动态市即率 661
        public static QuoteField market_total_shareholders_equity { get; } = Constants.GetQuoteField(662u); // 市现率 662
        public static QuoteField MGYL { get; } = Constants.GetQuoteField(1002u); // 每股收益[基本] 1002
        public static QuoteField dynamic_earnings_per_share { get; } = Constants.GetQuoteField(1003u); // 摊薄每股收益 1003
        public static QuoteField net_assets_per_share { get; } = Constants.GetQuoteField(1005u); // 每股净资产[最新] 1005
        public static QuoteField market_circulation_capitalization { get; } = Constants.GetQuoteField(1330u); //流通市值 1330
        public static QuoteField nqmbz { get; } = Constants.GetQuoteField(1701u); // 内 1701

        /// <summary>
        /// The 5, 10 and 20 day variants take the consecutive ids 3250, 3251 and 3252.
        /// </summary>
        public static QuoteField ZHANGDIFU_5D { get; } = Constants.GetQuoteField(3250u);
        public static QuoteField ZHANGDIFU_10D { get; } = Constants.GetQuoteField(3251u);
        public static QuoteField ZHANGDIFU_20D { get; } = Constants.GetQuoteField(3252u);

		public static QuoteField opened_duration { get; } = Constants.GetQuoteField(2310u); // 开盘时长
		public static QuoteField total_open_duration { get; } = Constants.GetQuoteField(2311u); // 总开盘时长

        #region 盘口数据
        /// <summary>
        /// These four amount fields use the consecutive ids 1380–1383. The matching count fields
        /// ZDMR, ZDMC, BDMR and BDMC further down step by two, from 1340 to 1346.
        /// </summary>
        public static QuoteField ZDMRJE { get; } = Constants.GetQuoteField(1380u); // 主动买入金额
        public static QuoteField ZDMCJE { get; } = Constants.GetQuoteField(1381u); // 主动卖出金额
        public static QuoteField BDMRJE { get; } = Constants.GetQuoteField(1382u); // 被动买入金额
        public static QuoteField BDMCJE { get; } = Constants.GetQuoteField(1383u); // 被动卖出金额

        #endregion

        #region 特色数据

        public static QuoteField BLOCK_DDE { get; } = Constants.GetQuoteField(68285u); // 大宗交易DDE
        public static QuoteField BLOCK_DDE_MONEY { get; } = Constants.GetQuoteField(331073u); // 大宗交易DDE资金
        public static QuoteField FREEJEZB { get; } = Constants.GetQuoteField(331074u); // 流通市值
        public static QuoteField HEAD_RISE_STOCK { get; } = Constants.GetQuoteField(331151u); // 非ST机构扫雷标示

        /// <summary>
        /// FREEJEZB, LTSZ and market_circulation_capitalization carry the same trailing label but
        /// are built from 331074, 3475914 and 1330. They are not interchangeable.
        /// </summary>
        public static QuoteField market_capitalization { get; } = Constants.GetQuoteField(3541450u); // 总市值
        public static QuoteField LTSZ { get; } = Constants.GetQuoteField(3475914u); // 流通市值
        /// <summary>
        /// The futures rise windows do not follow their durations in id order. Example: one minute
        /// is 527527, three minutes is 527526, ten minutes is 461438 and fifteen minutes is 461439.
        /// </summary>
        public static QuoteField futures_rise_one_minutes { get; } = Constants.GetQuoteField(527527u); // 期货涨幅1分钟
        public static QuoteField futures_rise_three_minutes { get; } = Constants.GetQuoteField(527526u); // 期货涨幅3分钟
        public static QuoteField BLOCK_ACCER { get; } = Constants.GetQuoteField(3934664u); // 大宗交易加速大单
        public static QuoteField futures_rise_ten_minutes { get; } = Constants.GetQuoteField(461438u); // 期货涨幅10分钟
        public static QuoteField futures_rise_fifteen_minutes { get; } = Constants.GetQuoteField(461439u); // 期货涨幅15分钟
        public static QuoteField average_price { get; } = Constants.GetQuoteField(2656718u); // 股票均价
        /// <summary>
        /// Id 2947 is also used by SJL below.
        /// </summary>
        public static QuoteField price_to_book_ratio { get; } = Constants.GetQuoteField(2947u); // 静态市净率
        public static QuoteField amplitude { get; } = Constants.GetQuoteField(526792u); // 振幅

        public static QuoteField DPLX { get; } = Constants.GetQuoteField(592328u); // 多盘口类型
        public static QuoteField DDE { get; } = Constants.GetQuoteField(592888u); // 大单净额
        public static QuoteField DDE_MONEY { get; } = Constants.GetQuoteField(592890u); // 大单金额
        public static QuoteField SJL { get; } = Constants.GetQuoteField(2947u); // 市净率
        public static QuoteField PPJS { get; } = Constants.GetQuoteField(2361800u); // 配配加速

        public static QuoteField dynamic_price_earning_ratio { get; } = Constants.GetQuoteField(625689u); // 动态市盈率
        public static QuoteField JTSCSYL { get; } = Constants.GetQuoteField(625690u); // 静态市盈率
        public static QuoteField DPHSL { get; } = Constants.GetQuoteField(625510u); // 单盘换手率
        public static QuoteField market_price_to_book_ratio { get; } = Constants.GetQuoteField(625736u); // 市盈率TTM

        public static QuoteField MEIBISHOU { get; } = Constants.GetQuoteField(1640904u); // 每笔收
        public static QuoteField volume_ratio { get; } = Constants.GetQuoteField(1771976u); // 量比
        /// <summary>
        /// Many price-to-earnings style members exist, each with its own id: 625689, 625690,
        /// 625736, 2034120, 2942, 2946, 3153, 134152 and 681. Pick the member by id, because the
        /// labels overlap.
        /// </summary>
        public static QuoteField price_to_earning_ratio { get; } = Constants.GetQuoteField(2034120u); // 市盈率 - 动
        public static QuoteField price_to_earning_ratio_new { get; } = Constants.GetQuoteField(2942u); // 市盈率 - 动 - 2942
        public static QuoteField MBJE { get; } = Constants.GetQuoteField(2427336u); // 买笔金额
        public static QuoteField HIS_HUANSHOU { get; } = Constants.GetQuoteField(7997896u); // 换手类型
        public static QuoteField DDJE { get; } = Constants.GetQuoteField(12913985u); // 大单净额百分比

        #endregion

        #region 财务分析字段 - Finance, 以及机构持股相关字段

        public static QuoteField ZYLTGB { get; } = Constants.GetQuoteField(380u); // 已流通股
        public static QuoteField ZCZJ { get; } = Constants.GetQuoteField(543u); // 资本公积金
        public static QuoteField FZHJ { get; } = Constants.GetQuoteField(569u); // 负债合计
        public static QuoteField WFPLR { get; } = Constants.GetQuoteField(574u); // 未分配利润
        public static QuoteField GJJ { get; } = Constants.GetQuoteField(593u); // 公积金
        public static QuoteField ZYYWSR { get; } = Constants.GetQuoteField(602u); // 主营业务收入
        public static QuoteField ZYYWLR { get; } = Constants.GetQuoteField(605u); // 主营业务利润
        public static QuoteField JYJE { get; } = Constants.GetQuoteField(915u); // 经营金额
        public static QuoteField GDZS { get; } = Constants.GetQuoteField(1670u); // 股东数量
        public static QuoteField MGWFPLR { get; } = Constants.GetQuoteField(2740u); // 每股未分配利润
        public static QuoteField JLRZZL { get; } = Constants.GetQuoteField(134141u); // 净利润增长率
        public static QuoteField ZYZZL { get; } = Constants.GetQuoteField(134143u); // 每股营业利润增长率
        public static QuoteField HLZ { get; } = Constants.GetQuoteField(1345997u); // 活率值
        public static QuoteField MGGJJ { get; } = Constants.GetQuoteField(625362u); // 每股公积金
        public static QuoteField JTPE { get; } = Constants.GetQuoteField(134152u); // 静态市盈率
        public static QuoteField CWGXSJ { get; } = Constants.GetQuoteField(625640u); // 财务更新日期
        public static QuoteField ZCFZBL { get; } = Constants.GetQuoteField(2034121u); // 资产负债比例
        public static QuoteField RJCGS { get; } = Constants.GetQuoteField(2525656u); // 日间操盘手

        #endregion

        #region 股本结构字段

        public static QuoteField YEARJLR { get; } = Constants.GetQuoteField(283243u); // 股本变更原因

        /// <summary>
        /// Shares id 402 with total_capital_stock.
        /// </summary>
        public static QuoteField ZGB { get; } = Constants.GetQuoteField(402u); // 总股本

        #region A股股本结构专用字段
        /// <summary>
        /// The CDR members mix two id ranges: 134159, 134160 and 134162 on one side, and the small
        /// ids 294, 295 and 296 on the other. YBTRMB (983) is declared among them.
        /// </summary>
        public static QuoteField CDR_LTG { get; } = Constants.GetQuoteField(134159u); // 配套流通股
        public static QuoteField CDR_HGBL { get; } = Constants.GetQuoteField(134160u); // 配转比例
        public static QuoteField CDR_LTBH { get; } = Constants.GetQuoteField(294u); // 流通变化原因
        public static QuoteField CDR_YJL { get; } = Constants.GetQuoteField(134162u); // 预计溢价率
        public static QuoteField CDR_ZQZHJS { get; } = Constants.GetQuoteField(295u); // 最新CDR折合A股数
        public static QuoteField YBTRMB { get; } = Constants.GetQuoteField(983u); // 盈北退人民币
        public static QuoteField CDR_JCZQZHJS { get; } = Constants.GetQuoteField(296u); // 截止CDR折合A股数
        #endregion
        #endregion

        /// <summary>
        /// Plain public field, so it is reassignable. Its id, 901023, differs from
        /// futures_price_diff (133778).
        /// </summary>
        public static QuoteField futures_base_diff = Constants.GetQuoteField(901023u); //901023

        public static QuoteField futures_spot_price = Constants.GetQuoteField(901024u); //901024#

        #region 分时图字段

        /// <summary>
        /// Both members carry the same trailing label but use the adjacent ids 133722 and 133723.
        /// </summary>
        public static QuoteField IndexRiseFall { get; } = Constants.GetQuoteField(133722u); /*指数涨跌*/

        public static QuoteField IndustryRiseFall { get; } = Constants.GetQuoteField(133723u); /*指数涨跌*/

        /// <summary>
        /// Id 74 is also used by AfterVolume at the end of the class.
        /// </summary>
        public static QuoteField QZXCJL { get; } = Constants.GetQuoteField(74u); /*权证持仓量 PUTRATE*/

        public static QuoteField QZXCCBHL { get; } = Constants.GetQuoteField(75u); /*权证溢价 CALLRATE*/
        #endregion

        #region 模拟盘字段
        /// <summary>
        /// In this block, bid_count_diff_n is 6000100 + n and ask_count_diff_n is 6000110 + n.
        /// Example: ask_count_diff_3 is 6000113, and bid_count_diff_10 is 6000110.
        /// </summary>
        public static QuoteField bid_count_diff_1 { get; } = Constants.GetQuoteField(6000101u);
        public static QuoteField bid_count_diff_2 { get; } = Constants.GetQuoteField(6000102u);
        public static QuoteField bid_count_diff_3 { get; } = Constants.GetQuoteField(6000103u);
        public static QuoteField bid_count_diff_4 { get; } = Constants.GetQuoteField(6000104u);
        public static QuoteField bid_count_diff_5 { get; } = Constants.GetQuoteField(6000105u);
        public static QuoteField bid_count_diff_6 { get; } = Constants.GetQuoteField(6000106u);
        public static QuoteField bid_count_diff_7 { get; } = Constants.GetQuoteField(6000107u);
        public static QuoteField bid_count_diff_8 { get; } = Constants.GetQuoteField(6000108u);
        public static QuoteField bid_count_diff_9 { get; } = Constants.GetQuoteField(6000109u);
        public static QuoteField bid_count_diff_10 { get; } = Constants.GetQuoteField(6000110u);
        public static QuoteField ask_count_diff_1 { get; } = Constants.GetQuoteField(6000111u);
        public static QuoteField ask_count_diff_2 { get; } = Constants.GetQuoteField(6000112u);
        public static QuoteField ask_count_diff_3 { get; } = Constants.GetQuoteField(6000113u);
        public static QuoteField ask_count_diff_4 { get; } = Constants.GetQuoteField(6000114u);
        public static QuoteField ask_count_diff_5 { get; } = Constants.GetQuoteField(6000115u);
        public static QuoteField ask_count_diff_6 { get; } = Constants.GetQuoteField(6000116u);
        public static QuoteField ask_count_diff_7 { get; } = Constants.GetQuoteField(6000117u);
        public static QuoteField ask_count_diff_8 { get; } = Constants.GetQuoteField(6000118u);
        public static QuoteField ask_count_diff_9 { get; } = Constants.GetQuoteField(6000119u);
        public static QuoteField ask_count_diff_10 { get; } = Constants.GetQuoteField(6000120u);
        #endregion

        /// <summary>
        /// Built directly as a UserDefined field from the int literal 6000220, in the same 6000xxx
        /// range as the diff fields above but after them.
        /// </summary>
        public static QuoteField PanHouTransferState { get; } = new QuoteField(6000220, "状态", FieldDataType.UserDefined);

        /// <summary>
        /// The futures fields in this group use small ids: 53, 54, 72, 73, 71 and 65.
        /// </summary>
        public static QuoteField NOrderHeader_item { get; } = Constants.GetQuoteField(53u); // 比较符号 53

        public static QuoteField index_futures_average { get; } = Constants.GetQuoteField(54u); // 指数期货均值 54

        public static QuoteField settlement_price { get; } = Constants.GetQuoteField(72u); // 结算价

        public static QuoteField pre_posistion { get; } = Constants.GetQuoteField(73u); // 昨持仓 73

        public static QuoteField position_increase { get; } = Constants.GetQuoteField(71u); /*持仓增仓  71*/

        public static QuoteField position { get; } = Constants.GetQuoteField(65U);

        #region 成交统计相关字段

        /// <summary>
        /// Shares id 34056 with ranking_total_count.
        /// </summary>
        public static QuoteField total_count { get; } = Constants.GetQuoteField(34056U);
        #endregion

        #region 盘口统计相关字段

        /*主动买入成交笔数*/
        public static QuoteField ZDMR { get; } = Constants.GetQuoteField(1340U);

        /// <summary>
        /// Together with ZDMR above, the four trade count fields take ids 1340, 1342, 1344 and
        /// 1346.
        /// </summary>
        public static QuoteField ZDMC { get; } = Constants.GetQuoteField(1342U);

        public static QuoteField BDMR { get; } = Constants.GetQuoteField(1344U);

        public static QuoteField BDMC { get; } = Constants.GetQuoteField(1346U);

        #endregion

        #region Others

        /// <summary>
        /// IsValid rejects this member. Its int literal 8000000 directly precedes the
        /// 8000001–8000005 ids that make up BoldFieldList.
        /// </summary>
        public static QuoteField separator { get; } = Constants.GetQuoteField(8000000); /*分隔符 ' '*/

        /// <summary>
        /// CDR_ZGSPJ and YJLX are both built from id 80.
        /// </summary>
        public static QuoteField CDR_ZGSPJ { get; } = Constants.GetQuoteField(80u); /*参考最高申购价*/

        public static QuoteField YJLX { get; } = Constants.GetQuoteField(80u); /*预计溢价率*/


        /// <summary>
        /// The ETF fields below use the consecutive ids 3302–3306, but they are declared in a
        /// different order. ETFZSJZ is 3302 and ETFJZZDF is 3303, even though ETFYJ (3304) is
        /// listed first.
        /// </summary>
        public static QuoteField JJJZ { get; } = Constants.GetQuoteField(3397u); // 基金净值 3397

        public static QuoteField ETFYJ { get; } = Constants.GetQuoteField(3304u); // ETF折溢价
        public static QuoteField ETFYJL { get; } = Constants.GetQuoteField(3305u); // ETF溢价率
        public static QuoteField ETFZSJZ { get; } = Constants.GetQuoteField(3302u); // ETF指数净值
        public static QuoteField ETFJZZD { get; } = Constants.GetQuoteField(3306u); // ETF净值涨跌
        public static QuoteField ETFJZZDF { get; } = Constants.GetQuoteField(3303u); // ETF净值涨跌幅

        /// <summary>
        /// HQSYL2, REQUESTTime and HQSYL use ids 81, 82 and 91, next to the 80 shared by CDR_ZGSPJ
        /// and YJLX.
        /// </summary>
        public static QuoteField HQSYL2 { get; } = Constants.GetQuoteField(81u); // 近一年回购收益率， 后廷于2008年1月1日进行公告


        public static QuoteField REQUESTTime { get; } = Constants.GetQuoteField(82u); /*申请时间 TM*/

        public static QuoteField HQSYL { get; } = Constants.GetQuoteField(91u); /*回购收益率  SYL1*/

        /*公司财务数据 */
        public static QuoteField PXL { get; } = Constants.GetQuoteField(463u); /*派息率 PXL*/

        /// <summary>
        /// Together with PXL (463) above, the distribution fields are declared with ids 463, 460,
        /// 456, 455 and 454, in descending order. QXSM (471) comes last.
        /// </summary>
        public static QuoteField ZZBL { get; } = Constants.GetQuoteField(460u); /*转增比例 ZZBL*/

        public static QuoteField PGJ { get; } = Constants.GetQuoteField(456u); /*配股价 PGJ*/

        public static QuoteField PGBL { get; } = Constants.GetQuoteField(455u); /*配股比例 PGBL*/

        public static QuoteField SGBL { get; } = Constants.GetQuoteField(454u); /*送股比例 SGBL*/

        public static QuoteField QXSM { get; } = Constants.GetQuoteField(471u); /*股权事件说明 QXSM*/

        /// <summary>
        /// DQLTG uses 2097453, while DQLTG2 and DQLTG3 use the small adjacent ids 899 and 900.
        /// </summary>
        public static QuoteField DQLTG { get; } = Constants.GetQuoteField(2097453u); // 定期流通股 2097453

        public static QuoteField DQLTG2 { get; } = Constants.GetQuoteField(899u);//#899

        public static QuoteField DQLTG3 { get; } = Constants.GetQuoteField(900u); //#900

        public static QuoteField JYHBDW { get; } = Constants.GetQuoteField(2012u);//#2012

        public static QuoteField AGGLZT { get; } = Constants.GetQuoteField(789140u);//#789140

        public static QuoteField NCZJ { get; } = Constants.GetQuoteField(461346u);// #461346

        /// <summary>
        /// MGXJL, GDRSBHL and YYLRZZL take the consecutive ids 9990, 9991 and 9992, although they
        /// are declared apart.
        /// </summary>
        public static QuoteField static_price_earnings { get; } = Constants.GetQuoteField(2946u); 
        public static QuoteField price_earnings_ttm { get; } = Constants.GetQuoteField(3153u); 
         public static QuoteField ROE { get; } = Constants.GetQuoteField(1015u);
          public static QuoteField MGXJL { get; } = Constants.GetQuoteField(9990u);
        public static QuoteField GDRSBHL { get; } = Constants.GetQuoteField(9991u);

        public static QuoteField TZXJLJE { get; } = Constants.GetQuoteField(926u); // 投资现金流净额
        public static QuoteField CZXJLJE { get; } = Constants.GetQuoteField(940u); // 重组现金流净额
        public static QuoteField YYLRZZL { get; } = Constants.GetQuoteField(9992u); //营业利润增长率

        // 本地补充自定义 Attrin
        public static QuoteField ZYZB { get; } = Constants.GetQuoteField(8000001u); // 主要指标
        /// <summary>
        /// These ids continue straight on from separator's 8000000. ZYZB (8000001) through GSJBXX
        /// (8000005) are exactly the members that BoldFieldList collects, so IsValid rejects every
        /// one of them.
        /// </summary>
        public static QuoteField LRB { get; } = Constants.GetQuoteField(8000002u); // 利润表
        public static QuoteField ZCFZB { get; } = Constants.GetQuoteField(8000003u); // 资产负债表
        public static QuoteField XJLLB { get; } = Constants.GetQuoteField(8000004u); // 现金流量表
        public static QuoteField GSJBXX { get; } = Constants.GetQuoteField(8000005u); // 公司基本信息
        public static QuoteField Interest { get; } = Constants.GetQuoteField(1322u); // 利息
        public static QuoteField Income { get; } = Constants.GetQuoteField(428494u); //收入
        public static QuoteField FullPrice { get; } = Constants.GetQuoteField(1214933u); // 全价
        /// <summary>
        /// Labeled like JLRZZL (134141) but built from 1673690, so the two are separate fields.
        /// </summary>
        public static QuoteField ZZGZ { get; } = Constants.GetQuoteField(1673690u); // 净利润增长率
        #endregion
        /// <summary>
        /// This line must stay below the five properties it lists. Static initializers run in
        /// textual order, so placing it above them would fill the list with the null values those
        /// properties hold before assignment. The trailing comma adds no sixth element. The list is
        /// public and mutable, and IsValid reads it on every call.
        /// </summary>
        public static List<QuoteField> BoldFieldList = new List<QuoteField> { ZYZB, LRB, ZCFZB, XJLLB, GSJBXX, };

        public static QuoteField FXSGB { get; } = Constants.GetQuoteField(184u); // 发行股本  184

        public static QuoteField SCFC { get; } = Constants.GetQuoteField(160); // 首次发产审核状态 #160

        /// <summary>
        /// Built directly as a UserDefined field from id 195. SNMGSY (185) and ZD2 (196) below are
        /// constructed the same way instead of being looked up through Constants.
        /// </summary>
        public static QuoteField ZSSSL { get; } = new QuoteField(195u, "做市商数量", FieldDataType.UserDefined); // 做市商 #195

        public static QuoteField ZQJB { get; } = Constants.GetQuoteField(100); // 证券级别

        /// <summary>
        /// ZRZT, HBZL and HYZL take the descending ids 89, 88 and 87.
        /// </summary>
        public static QuoteField ZRZT { get; } = Constants.GetQuoteField(89); /*占比 ZRZT*/

        public static QuoteField HBZL { get; } = Constants.GetQuoteField(88); /*回报原则 HBZL*/

        public static QuoteField HYZL { get; } = Constants.GetQuoteField(87);

        public static QuoteField TPBZ { get; } = Constants.GetQuoteField(128); /* 退票说明 TPBZ */

        /// <summary>
        /// Shares id 130 with stock_type.
        /// </summary>
        public static QuoteField PMGXL { get; } = Constants.GetQuoteField(130); /* 贷款属性 PMGXL */

        public static QuoteField QXR { get; } = Constants.GetQuoteField(158); /*取消日 QXR */

        public static QuoteField SNMGSY { get; } = new QuoteField(185u, "上年每股收益", FieldDataType.UserDefined); // 上年每股收益
        public static QuoteField ZD2 { get; } = new QuoteField(196u, "涨跌2", FieldDataType.UserDefined); // 涨跌 #196
        /*量化宝字段*/
        public static QuoteField LKYY { get; } = Constants.GetQuoteField(900000u); /*连跌原因*/

        /// <summary>
        /// The members in this group use 9000xx ids: 900004, 900005, 900010, 900011, 900012 and
        /// 900013, with LKYY just above at 900000.
        /// </summary>
        public static QuoteField security_selection { get; } = Constants.GetQuoteField(900004); /*量化选股 */

        public static QuoteField selection_winrate { get; } = Constants.GetQuoteField(900005); /*量化选股 */

        public static QuoteField AI_Similiarty { get; } = Constants.GetQuoteField(900010); /*AI相似度 */

        public static QuoteField AISimiliartyIsOverlap { get; } = Constants.GetQuoteField(900011); /*AI相似度 重叠*/

        public static QuoteField IsEarning { get; } = Constants.GetQuoteField(900012);/*是否是财报期： 0：不是 1：是*/
        
        public static QuoteField TradeState { get; } = Constants.GetQuoteField(900013);
        /*股票更多资料*/
        public static QuoteField HSGB { get; } = Constants.GetQuoteField(900021); /*A股法人股*/
   
        /// <summary>
        /// HSGB and HGBL take the adjacent ids 900021 and 900022.
        /// </summary>
        public static QuoteField HGBL { get; } = Constants.GetQuoteField(900022);/* 显示每行的一个方块颜色*/

        public static QuoteField SFYL { get; } = Constants.GetQuoteField(681); /* 市盈率*/

        public static QuoteField HTPQCY { get; } = Constants.GetQuoteField(682); /* 盘前交易*/

        //描红字段
        public static QuoteField Empty { get; } = new QuoteField(900100u, "", FieldDataType.UserDefined); /*占比 */

        /// <summary>
        /// Like Empty above, these are built directly as UserDefined fields with an empty string as
        /// the second argument. Their ids, 900110–900112, sit in the same 9001xx range as Empty's
        /// 900100.
        /// </summary>
        public static QuoteField calltype { get; } = new QuoteField(900110u, "", FieldDataType.UserDefined); /*描红分类 */

        public static QuoteField exerciseprice { get; } = new QuoteField(900111u, "", FieldDataType.UserDefined); /*描红行权价  */

        public static QuoteField puttype { get; } = new QuoteField(900112u, "", FieldDataType.UserDefined); /*描红认沽 */


        //Mtree行，更多资料标签按钮价格
        public static QuoteField HKMR1 { get; } = Constants.GetQuoteField(161);
        /// <summary>
        /// HKMRn is 160 + n, so HKMR1 through HKMR10 span 161 to 170. The id 160 itself belongs to
        /// SCFC.
        /// </summary>
        public static QuoteField HKMR2 { get; } = Constants.GetQuoteField(162);
        public static QuoteField HKMR3 { get; } = Constants.GetQuoteField(163);
        public static QuoteField HKMR4 { get; } = Constants.GetQuoteField(164);
        public static QuoteField HKMR5 { get; } = Constants.GetQuoteField(165);
        public static QuoteField HKMR6 { get; } = Constants.GetQuoteField(166);
        public static QuoteField HKMR7 { get; } = Constants.GetQuoteField(167);
        public static QuoteField HKMR8 { get; } = Constants.GetQuoteField(168);
        public static QuoteField HKMR9 { get; } = Constants.GetQuoteField(169);
        public static QuoteField HKMR10 { get; } = Constants.GetQuoteField(170);


        //Mtree行， 更多资料标签按钮比例涨跌
        public static QuoteField HKMC1 { get; } = Constants.GetQuoteField(171);
        /// <summary>
        /// HKMCn is 170 + n, so HKMC1 through HKMC10 span 171 to 180. Together with HKMR, this
        /// forms the unbroken range 161–180.
        /// </summary>
        public static QuoteField HKMC2 { get; } = Constants.GetQuoteField(172);
        public static QuoteField HKMC3 { get; } = Constants.GetQuoteField(173);
        public static QuoteField HKMC4 { get; } = Constants.GetQuoteField(174);
        public static QuoteField HKMC5 { get; } = Constants.GetQuoteField(175);
        public static QuoteField HKMC6 { get; } = Constants.GetQuoteField(176);
        public static QuoteField HKMC7 { get; } = Constants.GetQuoteField(177);
        public static QuoteField HKMC8 { get; } = Constants.GetQuoteField(178);
        public static QuoteField HKMC9 { get; } = Constants.GetQuoteField(179);
        public static QuoteField HKMC10 { get; } = Constants.GetQuoteField(180);

        public static QuoteField SSRQ { get; } = Constants.GetQuoteField(1603); /*上市时间*/

        public static QuoteField ZJL { get; } = Constants.GetQuoteField(1612); /*总记录*/

        public static QuoteField SGR { get; } = Constants.GetQuoteField(670); /*主承销商  QXR 代表买入*/

        /// <summary>
        /// ZXDW and TGTQ use the adjacent ids 645 and 646. SGR above uses 670.
        /// </summary>
        public static QuoteField ZXDW{ get; } = Constants.GetQuoteField(645);/*最新单位 */

        public static QuoteField TGTQ { get; } = Constants.GetQuoteField(646);/* 上网发行*/

        /// <summary>
        /// AfterVolume shares id 74 with QZXCJL. AfterMoney uses 134299, far from that range.
        /// </summary>
        public static QuoteField AfterVolume { get; } = Constants.GetQuoteField(74);
        public static QuoteField AfterMoney { get; } = Constants.GetQuoteField(134299);

        #endregion

    }

}
