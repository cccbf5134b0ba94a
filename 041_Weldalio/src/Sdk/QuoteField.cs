/*
 * Creates QuoteField values from numeric field ids and holds a shared id-to-label table plus a
 * long list of predefined static fields. FromID(id) looks the id up in id_name_map through
 * PropertyOfID and uses a fixed default label when no entry exists. FromID(id, value) uses the
 * caller's string as the label instead. Both routes build a (label, FieldDataType.UserDefined)
 * tuple and hand its parts to the (id, name, type) constructor. Static state is set at type
 * initialization in textual order, so id_name_map is filled before any predefined field calls
 * FromID, and BoldFieldList is filled after the five fields it lists. IsIwencaiId is a separate
 * range test and reads none of this state.
 */
namespace Weldalio.Core
{
  using System.Collections.Generic;

  
  /// <summary>
  /// The old SDK's catalog of quote fields by numeric identifier, part of the core QuoteField. Its
  /// fields are built through FromID, whose constructors are private; the display name is fixed at
  /// construction, and the data type is always FieldDataType.UserDefined.
  /// </summary>
  public partial class QuoteField
  {
    /// <summary>
    /// Returns a new instance on every call, with no cache, so two calls with the same id give two
    /// distinct objects. The label is read from id_name_map at the moment of the call. FromID(10)
    /// takes the entry stored under 10. FromID(3) finds no entry and gets the default label from
    /// PropertyOfID.
    /// </summary>
    public static QuoteField FromID(uint id)
    {
      return new QuoteField(id);
    }

    /// <summary>
    /// Uses value directly as the display name and never consults id_name_map. FromID(10, "x") is
    /// labelled "x" even though 10 has a table entry. The id is kept unchanged and the type is
    /// still UserDefined. A null value is carried into the tuple as it is.
    /// </summary>
    public static QuoteField FromID(uint id, string value)
    {
      return new QuoteField(id, value);
    }

    /// <summary>
    /// Resolves the label through PropertyOfID while the constructor chain runs, so the lookup
    /// happens once, at construction. Later edits to id_name_map never reach an instance that is
    /// already built.
    /// </summary>
    QuoteField(uint id)
      : this(id, PropertyOfID(id))
    { }

    /// <summary>
    /// Wraps the caller's string in the same tuple shape that PropertyOfID returns, so both FromID
    /// routes meet at the tuple constructor.
    /// </summary>
    QuoteField(uint id, string value)
      : this(id, new System.Tuple<string, FieldDataType>(value, FieldDataType.UserDefined))
    { }

    /// <summary>
    /// Single funnel into the public constructor. Item1 is the display name and Item2 is the data
    /// type.
    /// </summary>
    QuoteField(uint id, System.Tuple<string, FieldDataType> property)
      : this(id, property.Item1, property.Item2)
    { }

    /// <summary>
    /// Returns a fresh (label, UserDefined) pair for id. A present entry is used exactly as stored.
    /// Keys mapped to a blank or space-padded string, such as 900011 or 682, therefore keep that
    /// string rather than the default label.
    /// </summary>
    static System.Tuple<string, FieldDataType> PropertyOfID(uint id)
    {
      string name;
      // The bool result of TryGetValue is ignored. On a miss, TryGetValue leaves name as null, and
      // the null check below is what detects the miss. For this to work the table must hold no
      // null values: an entry added with a null value would be treated exactly like a missing key.
      id_name_map.TryGetValue(id, out name);
      // Example: id 2, used by market_type below, has no entry, so name is still null here and
      // becomes the default label.
      if (name == null)
        name = "<字段>";
      return new System.Tuple<string, FieldDataType>(name, FieldDataType.UserDefined);
    }

    /// <summary>
    /// Inclusive range test on a signed int: 33619967 gives false, 33619968 and 2147418112 give
    /// true, and 2147418113 gives false. Zero and every negative id give false. FromID takes uint,
    /// so callers must convert a uint id to int first; an unchecked cast of a value above
    /// int.MaxValue wraps to a negative number and yields false. Every key in id_name_map and every
    /// id passed to FromID here is below the lower bound, so the test is false for all of them.
    /// </summary>
    public static bool IsIwencaiId(int id)
    {
      // The upper bound sits below int.MaxValue, so ids from 2147418113 to 2147483647 fall outside
      // the range, just as ids below 33619968 do.
      if (((id >= 33619968)
                  && (id <= 2147418112)))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Label table read by PropertyOfID. It must stay declared above every static QuoteField field
    /// here, because static initializers run top to bottom. Those fields call FromID, and with the
    /// map declared after them TryGetValue would run on a null reference and type initialization
    /// would fail. The initializer calls Add once per pair, so a repeated key throws and likewise
    /// stops the type from loading. Labels may repeat across ids, for example 625689 and 2034120,
    /// or 2947 and 1149395. readonly fixes only the reference: entries can still change, and a
    /// change affects only fields built afterwards.
    /// </summary>
    public readonly static Dictionary<uint, string> id_name_map = new Dictionary<uint, string>() 
    { 
{1, "时间"},
{5, "代码"},
{6, "昨收"},
{7, "开盘"},
{8, "最高"},
{9, "最低"},
{10, "最新"}, 
{11, "收盘"},
{13, "总量"},
{14, "外盘"},
{15, "内盘"},
{18, "成交次数"},
{19, "成交额"},
{20, "买入"},
{21, "卖出"},
{22, "委买"},
{23, "委卖"},
{24, "买价"},
{25, "买量"},
{26, "价格买2"},
{27, "数量买2"},
{28, "价格买3"},
{29, "数量买3"},
{150, "价格买4"},
{151, "数量买4"},
{154, "价格买5"},
{155, "数量买5"},

{102, "价格买6"},
{103, "数量买6"},
{106, "价格买7"},
{107, "数量买7"},
{110, "价格买8"},
{111, "数量买8"},
{114, "价格买9"},
{115, "数量买9"},
{118, "价格买10"},
{119, "数量买10"},

{30, "卖价"},
{31, "卖量"},
{32, "价格卖2"},
{33, "数量卖2"},
{34, "价格卖3"},
{35, "数量卖3"},
{152, "价格卖4"},
{153, "数量卖4"},
{156, "价格卖5"},
{157, "数量卖5"},

{104, "价格卖6"},
{105, "数量6"},
{108, "价格卖7"},
{109, "数量卖7"},
{113, "数量卖8"},
{112, "价格卖8"},
{116, "价格卖9"},
{117, "数量卖9"},
{120, "价格卖10"},
{121, "数量卖10"},

{38, "上涨家数"},
{39, "下跌家数"},
{40, "领先"},
{41, "上涨趋势"},
{42, "下跌趋势"},
{49, "现量"},
{55, "名称"},
{69, "涨停"},
{70, "跌停"},
{90, "流通值"},
{92, "总市值"},
{93, "每手股数"},
{94, "交易单位"},
{95, "52周高"},
{96, "52周低"},
{97, "是否有雷"},
{122, "均买价"},
{123, "总买量"},
{124, "均卖价"},
{125, "总卖量"},
{127, "停牌"},
{191, "买卖价差"},
{223, "买入特大单"},
{224, "卖出特大单"},
{225, "买入大单"},
{226, "卖出大单"},
{227, "被动买入特大单"},
{228, "被动卖出特大单"},
{229, "被动买入大单"},
{230, "被动卖出大单"},
{237, "买入小单"},
{238, "卖出小单"},
{250, "买金额"},
{251, "卖金额"},
{259, "买入中单"},
{260, "卖出中单"},
{261, "被动买入中单"},
{262 ,"被动卖出中单"},

{201, "主动买入特大单量"},
{202, "主动卖出特大单量"},
{203, "主动买入大单量"},
{204, "主动卖出大单量"},
{205, "主动买入中单量"},
{206, "主动卖出中单量"},
{207, "被动买入特大单量"},
{208, "被动卖出特大单量"},
{209, "被动买入大单量"},
{210, "被动卖出大单量"},
{211, "被动买入中单量"},
{212, "被动卖出中单量"},
{213, "主动买入小单量"},
{214, "主动卖出小单量"},

{380, "自由流通股本"},
{402, "总股本"},
{407, "流通股"},
{543, "资产总计"},
{569, "负债合计"},
{574, "未分配利润"},
{593, "公积金"},
{602, "营业收入"},
{605, "营业利润"},
{619, "净利润"},
{915, "经营现金流净额"},
{970, "52周高"},
{971, "52周低"},
{981, "港币汇率"},
{1002, "每股盈利"},
{1003, "每股收益"},
{1005, "每股净资产"},
{1120, "股市日记"},
{1121, "股市标记"},
{13408, "股市日记"},
{20504, "买价"},
{20510, "卖价"},
{32769, "市场时区"},
{32770, "市场交易时段"},
{199112, "涨幅"},
{264648, "涨跌"},
{526792, "振幅"},
{592888, "主力净量"},
{625689, "市盈(动)"},
{2034120, "市盈(动)"}, //现在的动态市盈率的新id
{2942, "市盈率(动)"},
{2947, "市净率"},
{1149395, "市净率"},
{12913985, "大单净额"},
{1771976, "量比"},
{1968584, "换手率"},
{68295, "换手率"},
{2561, "换手"},
{2361800, "平盘家数"},
{2656718, "均价"},
{3541450, "总市值"},
{527527, "1分钟涨速"},
{527526, "3分钟涨速"},
{3934664, "5分钟涨速"},
{461438, "10分钟涨速"},
{461439, "15分钟涨速"},
{1670, "股东总数"},
{2740, "每股未分配利润"},
{134141, "净利润同比"},
{134143, "营业收入同比"},
{592544, "全天贡献度"},
{625362, "每股公积金"},
{134152, "市盈"},
{625640, "财报日期"},
{2034121, "资产负债比率"},
{2525656, "人均持股数"},
{283243, "年报净利润"},
{3475914, "流通值"},
{66, "昨结"},
{133778, "期现差"},
{54, "均价"},
{72, "今结"}, //结算价
{625676,"标的涨幅"},
{920456,"日增仓"},
{73, "昨持仓"},
{71, "现增仓"},
{65,"持仓"},
{133773,"开平仓"},
{1247699,"开仓"},
{1378771,"平仓"},
{1837518,"委比"},
{1903054,"委卖"},
{3082712,"涨幅[结]"},
{3148248,"涨跌"},
{658784,"买入信号"},
{658785,"利好"},
{658786,"利空"},
{61, "精灵类型"},
{64, "精灵颜色"},
{3397,"净值"},
{3304,"溢价"},
{3305,"溢价率"},
{3302,"昨收净值"},
{3306,"净值涨跌"},
{3303,"净值涨幅"},
{81, "净值(动)"},
{82, "撤单时间"},
{80, "净值"},
{91, "昨收净值"},
{463, "派息率"},
{460, "转增比率"},
{456, "配股价"},
{455, "配股比率"}, // 配股比率
{454, "送股比率"},//送股比率
{471, "权息说明"},
{2097453,  " 当期流通股"},
{899, "上一变更日期"},
{900, "当期流通股增减信息"},
{592890,"主力净额"},
{789140,"A股关联主题"},
{2946, "市盈(静)"},
{3153, "市盈"},
{1015, "净资产收益率"},
{9990, "每股现金流"},
{9991, "股东人数环比"},
{9992, "营业利润同比"},
{926, "投资现金流净额"},
{940, "筹资现金流净额"},
{575, "所有者权益总计"},
{8000001, "主要指标"},
{8000002, "利润表"},
{8000003, "资产负债表"},
{8000004, "现金流量表"},
{8000005, "公司基本信息"},
{1322, "利率"},
{428494, "收益"},
{1214933, "全价"},
{723604, "净利润"},
{1566, "净利润"},
{410, "流通B股"},
{13398, "星级"},
{592946, "多空比"},
{184, "非限售股本"},
{160, "市场分层"},
{195, "做市商数量"},
{100, "证券级别"},
{88, "货币种类"},
{87, "行业种类"},
{128, "转让状态"},
{158, "起息日"},
{130, "票面股息率"},
{185, "上年每股收益"},
{920428, "分类标记"},
{900000, "利空原因"},
{900001, "剩余回避天数"},
{900002, "总回避天数"},
{900003, "加入时间"},
{900007, "复牌时间"},
{900005, "业绩预告类型"},
{900006, "停牌至复牌涨幅"},
{900010, "AI关联度"},
{900011, " "},
{900014, "行业市盈率"},
{161,"买入券商一"},
{162,"买入券商二"},
{163,"买入券商三"},
{164,"买入券商四"},
{165,"买入券商五"},
{166,"买入券商六"},
{167,"买入券商七"},
{168,"买入券商八"},
{169,"买入券商九"},
{170,"买入券商十"},
{171,"卖出券商一"},
{172,"卖出券商二"},
{173,"卖出券商三"},
{174,"卖出券商四"},
{175,"卖出券商五"},
{176,"卖出券商六"},
{177,"卖出券商七"},
{178,"卖出券商八"},
{179,"卖出券商九"},
{180,"卖出券商十"},
{271, "CAS和ACM是否使用标志"},
{3279305, "主营利润率"},
{3606985, "净资产收益率"},
{625490, "净利润"},
{670, "申购日"},
{671, "申购代码"},
{672, "申购限额(万股)"},
{673, "中签公布日期"},
{674, "首日涨幅"},
{675, "实际涨幅"},
{676, "首日振幅"},
{1603, "上市日期"},
{1608, "发行总数(万股)"},
{1609, "发行市盈率"},
{1606, "发行价"},
{1612, "中签率"},
{900021, "换算港币"},
{900022, "换股比率"},
{681, "是否盈利"},
{682, "     含投票权差异"}
    };

    /// <summary>
    /// These four fields and every field below are created during type initialization, after
    /// id_name_map, so each takes its label from the table at that time. m_nflag here and
    /// rise_limit_count further down both use id 271. They therefore get the same label but are
    /// separate objects, and ReferenceEquals between them is false.
    /// </summary>
    public readonly static QuoteField m_nflag = QuoteField.FromID(271);
    public readonly static QuoteField jlr = QuoteField.FromID(625490);
    public readonly static QuoteField zylrl = QuoteField.FromID(3279305);
    public readonly static QuoteField jzcsyl = QuoteField.FromID(3606985);
    


    /// <summary>
    /// Id 0 is not a key in id_name_map, so this field carries the default label.
    /// </summary>
    public readonly static QuoteField zero = QuoteField.FromID(0);
    public readonly static QuoteField date_time = QuoteField.FromID(1);
    /// <summary>
    /// Id 2 is not in the table either, so market_type also gets the default label.
    /// </summary>
    public readonly static QuoteField market_type = QuoteField.FromID(2);
    public readonly static QuoteField full_code = QuoteField.FromID(5);
    public readonly static QuoteField prev_close = QuoteField.FromID(6);
    public readonly static QuoteField open = QuoteField.FromID(7);
    public readonly static QuoteField high = QuoteField.FromID(8);
    public readonly static QuoteField low = QuoteField.FromID(9);
    public readonly static QuoteField latest = QuoteField.FromID(10);
    /// <summary>
    /// 3837076 is not a table key, so snew gets the default label, unlike latest (10) just above
    /// it, which has an entry.
    /// </summary>
    public readonly static QuoteField snew = QuoteField.FromID(3837076);
    public readonly static QuoteField close = QuoteField.FromID(11);
    /// <summary>
    /// Id 12 has no table entry; volclass carries the default label.
    /// </summary>
    public readonly static QuoteField volclass = QuoteField.FromID(12);
    public readonly static QuoteField transaction_volume = QuoteField.FromID(13);
    public readonly static QuoteField out_volume = QuoteField.FromID(14);
    public readonly static QuoteField in_volume = QuoteField.FromID(15);
    public readonly static QuoteField transaction_count = QuoteField.FromID(18);
    public readonly static QuoteField transaction_amount = QuoteField.FromID(19);
    public readonly static QuoteField buy_in = QuoteField.FromID(20);
    public readonly static QuoteField buy_out = QuoteField.FromID(21);
    /// <summary>
    /// Ids 37, 45, 48, 56 and 84, used by fields in this run, have no table entries, so all of
    /// those fields resolve to the default label.
    /// </summary>
    public readonly static QuoteField total_stock_count_in_current_kind = QuoteField.FromID(37);
    public readonly static QuoteField rise_count = QuoteField.FromID(38);
    public readonly static QuoteField fall_count = QuoteField.FromID(39);
    public readonly static QuoteField lead_index = QuoteField.FromID(40);
    public readonly static QuoteField rise_trend = QuoteField.FromID(41);
    public readonly static QuoteField fall_trend = QuoteField.FromID(42);
    public readonly static QuoteField transaction_volume_in_5_days = QuoteField.FromID(45);
    public readonly static QuoteField rise_per_five_minutes = QuoteField.FromID(48);
    public readonly static QuoteField latest_transaction_volume = QuoteField.FromID(49);
    public readonly static QuoteField security_name = QuoteField.FromID(55);
    public readonly static QuoteField trade_time = QuoteField.FromID(56);
    public readonly static QuoteField unusual_type = QuoteField.FromID(61);
    public readonly static QuoteField unusual_color = QuoteField.FromID(64);
    public readonly static QuoteField pre_settlement = QuoteField.FromID(66);
    public readonly static QuoteField upperlim = QuoteField.FromID(69);
    public readonly static QuoteField lowerlim = QuoteField.FromID(70);
    public readonly static QuoteField industry = QuoteField.FromID(84);
    public readonly static QuoteField shared_capitalization = QuoteField.FromID(90);
    public readonly static QuoteField total_capitalization = QuoteField.FromID(92);
    public readonly static QuoteField trading_count = QuoteField.FromID(93);
    public readonly static QuoteField trading_unit = QuoteField.FromID(94);
    /// <summary>
    /// year_high and year_low use ids 95 and 96. Ids 970 and 971, used by ZGJ52Z and ZDJ52Z below,
    /// are stored with the same label text. The label alone cannot tell these pairs apart; only the
    /// id can.
    /// </summary>
    public readonly static QuoteField year_high = QuoteField.FromID(95);
    public readonly static QuoteField year_low = QuoteField.FromID(96);
    public readonly static QuoteField avg_buy_price = QuoteField.FromID(122);
    public readonly static QuoteField all_buy_count = QuoteField.FromID(123);
    public readonly static QuoteField avg_sell_price = QuoteField.FromID(124);
    public readonly static QuoteField all_sell_count = QuoteField.FromID(125);
    public readonly static QuoteField stop_brand = QuoteField.FromID(127);
    /// <summary>
    /// Uses id 130, the same id as PMGXL below. Both fields get the same label but remain distinct
    /// instances.
    /// </summary>
    public readonly static QuoteField stock_type = QuoteField.FromID(130);
    public readonly static QuoteField lower_spread = QuoteField.FromID(191);

    /// <summary>
    /// Every id in this block, 223–230, 237, 238, 259–262, 201–214, 250 and 251, has a table entry,
    /// so all of these fields take labels from id_name_map. The numeric suffixes in the names do
    /// not follow id order: BIGBUYMONEY4 is 237 while BIGBUYMONEY3 is 259.
    /// </summary>
    public readonly static QuoteField BIGBUYMONEY1 = QuoteField.FromID(223);
    public readonly static QuoteField BIGSELLMONEY1 = QuoteField.FromID(224);
    public readonly static QuoteField BIGBUYMONEY2 = QuoteField.FromID(225);
    public readonly static QuoteField BIGSELLMONEY2 = QuoteField.FromID(226);
    public readonly static QuoteField BIGBUYMONEY4 = QuoteField.FromID(237);
    public readonly static QuoteField BIGSELLMONEY4 = QuoteField.FromID(238);
    public readonly static QuoteField P_BIGBUYMONEY1 = QuoteField.FromID(227);
    public readonly static QuoteField P_BIGSELLMONEY1 = QuoteField.FromID(228);
    public readonly static QuoteField P_BIGBUYMONEY2 = QuoteField.FromID(229);
    public readonly static QuoteField P_BIGSELLMONEY2 = QuoteField.FromID(230);
    public readonly static QuoteField P_BIGBUYMONEY3 = QuoteField.FromID(261);
    public readonly static QuoteField P_BIGSELLMONEY3 = QuoteField.FromID(262);
    /// <summary>
    /// Id 2299 has no table entry, so PRETYPE carries the default label.
    /// </summary>
    public readonly static QuoteField PRETYPE = QuoteField.FromID(2299);
    public readonly static QuoteField BIGBUY1 = QuoteField.FromID(201);
    public readonly static QuoteField BIGSELL1 = QuoteField.FromID(202);
    public readonly static QuoteField BIGBUY2 = QuoteField.FromID(203);
    public readonly static QuoteField BIGSELL2 = QuoteField.FromID(204);
    public readonly static QuoteField BIGBUY3 = QuoteField.FromID(205);
    public readonly static QuoteField BIGSELL3 = QuoteField.FromID(206);
    public readonly static QuoteField P_BIGBUY1 = QuoteField.FromID(207);
    public readonly static QuoteField P_BIGSELL1 = QuoteField.FromID(208);
    public readonly static QuoteField P_BIGBUY2 = QuoteField.FromID(209);
    public readonly static QuoteField P_BIGSELL2 = QuoteField.FromID(210);
    public readonly static QuoteField P_BIGBUY3 = QuoteField.FromID(211);
    public readonly static QuoteField P_BIGSELL3 = QuoteField.FromID(212);
    public readonly static QuoteField BIGBUY4 = QuoteField.FromID(213);
    public readonly static QuoteField BIGSELL4 = QuoteField.FromID(214);
    public readonly static QuoteField BUYMONEY5 = QuoteField.FromID(250);
    public readonly static QuoteField SELLMONEY5 = QuoteField.FromID(251);
    public readonly static QuoteField BIGBUYMONEY3 = QuoteField.FromID(259);
    public readonly static QuoteField BIGSELLMONEY3 = QuoteField.FromID(260);
    /// <summary>
    /// Shares id 271 with m_nflag above. The next field, 272, has no table entry and gets the
    /// default label.
    /// </summary>
    public readonly static QuoteField rise_limit_count = QuoteField.FromID(271);
    public readonly static QuoteField fall_limit_count = QuoteField.FromID(272);
    public readonly static QuoteField ZGJ52Z = QuoteField.FromID(970);
    public readonly static QuoteField ZDJ52Z = QuoteField.FromID(971);
    public readonly static QuoteField exchange_rate = QuoteField.FromID(981);
    /// <summary>
    /// Ids 1384, 1385, 2597, 2649, 2650 and 2708–2710 used in this run have no table entries, so
    /// these fields carry the default label.
    /// </summary>
    public readonly static QuoteField rz_money = QuoteField.FromID(1384);
    public readonly static QuoteField rq_money = QuoteField.FromID(1385);
    public readonly static QuoteField AH_PREMIUM = QuoteField.FromID(2597);
    public readonly static QuoteField zxb_contribution = QuoteField.FromID(2649);
    public readonly static QuoteField cyb_contribution = QuoteField.FromID(2650);
    public readonly static QuoteField contribution = QuoteField.FromID(2708);
    public readonly static QuoteField section_rise_percentage = QuoteField.FromID(2709);
    public readonly static QuoteField section_volume = QuoteField.FromID(2710);
    /// <summary>
    /// BUYPRICE1 and SELLPRICE1 (20504, 20510) are separate ids from bid_price_1 (24) and
    /// ask_price_1 (30) below, even though the table gives them matching labels.
    /// </summary>
    public readonly static QuoteField BUYPRICE1 = QuoteField.FromID(20504);
    public readonly static QuoteField SELLPRICE1 = QuoteField.FromID(20510);
    public readonly static QuoteField rise_percentage = QuoteField.FromID(199112);
    public readonly static QuoteField rise_amount = QuoteField.FromID(264648);
    /// <summary>
    /// turnover_rate (1968584) and turnover_NewYestodayrate (68295) share a single table label,
    /// while real_turnover_rate (2561) has its own.
    /// </summary>
    public readonly static QuoteField turnover_rate = QuoteField.FromID(1968584);
    public readonly static QuoteField turnover_NewYestodayrate = QuoteField.FromID(68295);
    public readonly static QuoteField real_turnover_rate = QuoteField.FromID(2561);
    public readonly static QuoteField futures_rise_percentage = QuoteField.FromID(3082712);
    public readonly static QuoteField futures_rise_amount = QuoteField.FromID(3148248);
    public readonly static QuoteField futures_price_diff = QuoteField.FromID(133778);
    public readonly static QuoteField subject_rise = QuoteField.FromID(625676);
    public readonly static QuoteField open_close_position = QuoteField.FromID(133773);
    public readonly static QuoteField position_increase_daily = QuoteField.FromID(920456);
    public readonly static QuoteField open_position = QuoteField.FromID(1247699);
    public readonly static QuoteField close_position = QuoteField.FromID(1378771);
    public readonly static QuoteField futures_commission_ratio = QuoteField.FromID(1837518);
    public readonly static QuoteField futures_commission_difference = QuoteField.FromID(1903054);
    /// <summary>
    /// bid_count and ask_count use 22 and 23. Depth levels 1–3 follow: bid price/count at 24–29 and
    /// ask price/count at 30–35, each price id followed by its count id.
    /// </summary>
    public readonly static QuoteField bid_count = QuoteField.FromID(22);
    public readonly static QuoteField ask_count = QuoteField.FromID(23);
    public readonly static QuoteField bid_price_1 = QuoteField.FromID(24);
    /// <summary>
    /// Id 182 has no table entry, so weiduoMairu_count gets the default label.
    /// </summary>
    public readonly static QuoteField weiduoMairu_count = QuoteField.FromID(182);
    public readonly static QuoteField bid_count_1 = QuoteField.FromID(25);
    public readonly static QuoteField bid_price_2 = QuoteField.FromID(26);
    public readonly static QuoteField bid_count_2 = QuoteField.FromID(27);
    public readonly static QuoteField bid_price_3 = QuoteField.FromID(28);
    public readonly static QuoteField bid_count_3 = QuoteField.FromID(29);

    /// <summary>
    /// Bid levels 4 and 5 leave the 24–29 run and use 150/151 and 154/155. The matching ask ids,
    /// 152/153 and 156/157, fall in between, two above each bid pair.
    /// </summary>
    public readonly static QuoteField bid_price_4 = QuoteField.FromID(150);
    public readonly static QuoteField bid_count_4 = QuoteField.FromID(151);
    public readonly static QuoteField bid_price_5 = QuoteField.FromID(154);
    public readonly static QuoteField bid_count_5 = QuoteField.FromID(155);

 //10档
        public readonly static QuoteField bid_price_6 = QuoteField.FromID(102);
        /// <summary>
        /// Bid levels 6–10 step by four. The price id for level n is 102 + 4·(n−6) and the count id
        /// is one higher. So this level 7 field is 106 with count 107, and level 10 is 118 with
        /// 119.
        /// </summary>
        public readonly static QuoteField bid_price_7 = QuoteField.FromID(106);
        public readonly static QuoteField bid_price_8 = QuoteField.FromID(110);
        public readonly static QuoteField bid_price_9 = QuoteField.FromID(114);
        public readonly static QuoteField bid_price_10  = QuoteField.FromID(118);
        public readonly static QuoteField bid_count_6 = QuoteField.FromID(103);
        public readonly static QuoteField bid_count_7 = QuoteField.FromID(107);
        public readonly static QuoteField bid_count_8 = QuoteField.FromID(111);
        public readonly static QuoteField bid_count_9 = QuoteField.FromID(115);
        public readonly static QuoteField bid_count_10 = QuoteField.FromID(119);

   


    public readonly static QuoteField ask_price_1 = QuoteField.FromID(30);
    public readonly static QuoteField ask_count_1 = QuoteField.FromID(31);
    public readonly static QuoteField ask_price_2 = QuoteField.FromID(32);
    public readonly static QuoteField ask_count_2 = QuoteField.FromID(33);
    public readonly static QuoteField ask_price_3 = QuoteField.FromID(34);
    public readonly static QuoteField ask_count_3 = QuoteField.FromID(35);

    /// <summary>
    /// Ask levels 4 and 5 sit two above the matching bid ids: level 4 is 152/153 against bid
    /// 150/151.
    /// </summary>
    public readonly static QuoteField ask_price_4 = QuoteField.FromID(152);
    public readonly static QuoteField ask_count_4 = QuoteField.FromID(153);
    public readonly static QuoteField ask_price_5 = QuoteField.FromID(156);
    public readonly static QuoteField ask_count_5 = QuoteField.FromID(157);

 //10档

        public readonly static QuoteField ask_price_6 = QuoteField.FromID(104);
        /// <summary>
        /// Ask levels 6–10 follow the same stride of four starting at 104, two above the bid side.
        /// This level 7 price is 108 with count 109, and level 10 is 120/121.
        /// </summary>
        public readonly static QuoteField ask_price_7 = QuoteField.FromID(108);
        public readonly static QuoteField ask_price_8 = QuoteField.FromID(112);
        public readonly static QuoteField ask_price_9 = QuoteField.FromID(116);
        public readonly static QuoteField ask_price_10 = QuoteField.FromID(120);
        public readonly static QuoteField ask_count_6 = QuoteField.FromID(105);
        public readonly static QuoteField ask_count_7 = QuoteField.FromID(109);
        public readonly static QuoteField ask_count_8 = QuoteField.FromID(113);
        public readonly static QuoteField ask_count_9 = QuoteField.FromID(117);
        public readonly static QuoteField ask_count_10 = QuoteField.FromID(121);

    
    /// <summary>
    /// None of the six ids in this block is a table key, so all six fields carry the default label.
    /// By contrast, futures_commission_ratio and futures_commission_difference above, at 1837518
    /// and 1903054, have entries.
    /// </summary>
    public readonly static QuoteField commission_ratio = QuoteField.FromID(461256);
    public readonly static QuoteField commission_difference = QuoteField.FromID(395720);
    public readonly static QuoteField Level2commission_ratio = QuoteField.FromID(625318);
    public readonly static QuoteField Level2commission_difference = QuoteField.FromID(625319);
    public readonly static QuoteField market_commission_ratio = QuoteField.FromID(1509832);
    public readonly static QuoteField market_commission_difference = QuoteField.FromID(1575368);

    public readonly static QuoteField market_time_zone = QuoteField.FromID(32769);
    public readonly static QuoteField market_time_index = QuoteField.FromID(32770);

    /// <summary>
    /// Id 34056 has no table entry, so ranking_total_count gets the default label.
    /// </summary>
    public readonly static QuoteField ranking_total_count = QuoteField.FromID(34056);

    public readonly static QuoteField outstanding_shares = QuoteField.FromID(407); // 流通股
    public readonly static QuoteField total_capital_stock = QuoteField.FromID(402); // 总股本
    public readonly static QuoteField total_shareholders_equity = QuoteField.FromID(575); // 所有者权益总计
    public readonly static QuoteField JLR = QuoteField.FromID(619); // 净利润
    /// <summary>
    /// zxjlr (1566), JLR (619), JLR_NEW (723604) and jlr (625490) use four different ids that the
    /// table maps to the same label text. Code must choose among them by id.
    /// </summary>
    public readonly static QuoteField zxjlr = QuoteField.FromID(1566);
    public readonly static QuoteField JLR_NEW = QuoteField.FromID(723604); // 净利润

    /// <summary>
    /// Ids 660–662, and below them 1330, 1701 and 3250–3252, are not table keys. All of these
    /// fields carry the default label.
    /// </summary>
    public readonly static QuoteField static_market_net_profit = QuoteField.FromID(660);
    public readonly static QuoteField dynamic_market_net_profit = QuoteField.FromID(661);
    public readonly static QuoteField market_total_shareholders_equity = QuoteField.FromID(662);
    public readonly static QuoteField MGYL = QuoteField.FromID(1002); // 每股盈利
    public readonly static QuoteField dynamic_earnings_per_share = QuoteField.FromID(1003); // 每股收益
    public readonly static QuoteField net_assets_per_share = QuoteField.FromID(1005); // 每股净资产
    public readonly static QuoteField market_circulation_capitalization = QuoteField.FromID(1330);
    public readonly static QuoteField nqmbz = QuoteField.FromID(1701);

    public readonly static QuoteField ZHANGDIFU_5D = QuoteField.FromID(3250);
    public readonly static QuoteField ZHANGDIFU_10D = QuoteField.FromID(3251);
    public readonly static QuoteField ZHANGDIFU_20D = QuoteField.FromID(3252);

    //开板数
    public readonly static QuoteField opened_duration = QuoteField.FromID(2310);

    //总开板次数
    public readonly static QuoteField total_open_duration = QuoteField.FromID(2311);

    //涨停买入金额
    public readonly static QuoteField ZDMRJE = QuoteField.FromID(1380);

    //涨停撤单金额
    public readonly static QuoteField ZDMCJE = QuoteField.FromID(1381);

    //跌停买入金额
    public readonly static QuoteField BDMRJE = QuoteField.FromID(1382);

    //跌停撤单金额
    public readonly static QuoteField BDMCJE = QuoteField.FromID(1383);

    //大宗Dde大单净额
    public readonly static QuoteField BLOCK_DDE = QuoteField.FromID(68285);

    //大宗DDE总成交金额
    public readonly static QuoteField BLOCK_DDE_MONEY = QuoteField.FromID(331073);

    //大宗交易占流通市值比
    public readonly static QuoteField FREEJEZB = QuoteField.FromID(331074);

    //龙头股
    public readonly static QuoteField HEAD_RISE_STOCK = QuoteField.FromID(331151);

    //总市值
    public readonly static QuoteField market_capitalization = QuoteField.FromID(3541450);

    //流通值
    public readonly static QuoteField LTSZ = QuoteField.FromID(3475914);




//涨速
    public readonly static QuoteField futures_rise_one_minutes = QuoteField.FromID(527527);
    /// <summary>
    /// The speed ids do not rise with the horizon: one minute is 527527 and this three-minute field
    /// is 527526. The ten- and fifteen-minute fields are 461438 and 461439.
    /// </summary>
    public readonly static QuoteField futures_rise_three_minutes = QuoteField.FromID(527526);
    /// <summary>
    /// BLOCK_ACCER takes id 3934664, the five-minute id in this run, despite its different naming
    /// style.
    /// </summary>
    public readonly static QuoteField BLOCK_ACCER = QuoteField.FromID(3934664);
    public readonly static QuoteField futures_rise_ten_minutes = QuoteField.FromID(461438);
    public readonly static QuoteField futures_rise_fifteen_minutes = QuoteField.FromID(461439);

//均价
    public readonly static QuoteField average_price = QuoteField.FromID(2656718);

//市净率
     public readonly static QuoteField price_to_book_ratio = QuoteField.FromID(2947);

//振幅
     public readonly static QuoteField amplitude = QuoteField.FromID(526792);

//对盘流盈
     public readonly static QuoteField DPLX = QuoteField.FromID(592328);

//Dde大单净额
      public readonly static QuoteField DDE = QuoteField.FromID(592888);

//DDE_MONEY(动态)
      public readonly static QuoteField DDE_MONEY = QuoteField.FromID(592890);

//PB(动态)
      public readonly static QuoteField SJL = QuoteField.FromID(2947);

      //平盘家数
      public readonly static QuoteField PPJS = QuoteField.FromID(2361800);

      //动态市盈率（TTM）
       public readonly static QuoteField dynamic_price_earning_ratio = QuoteField.FromID(625689);

       //静态市盈率(TTM)
        public readonly static QuoteField JTSCSYL = QuoteField.FromID(625690);
      //对盘国债换手
        public readonly static QuoteField DPHSL = QuoteField.FromID(625510);

       //市净率
        public readonly static QuoteField market_price_to_book_ratio = QuoteField.FromID(625736);

       //每笔瘦
        public readonly static QuoteField MEIBISHOU = QuoteField.FromID(1640904);

       //量比
        public readonly static QuoteField volume_ratio = QuoteField.FromID(1771976);

        //动态市盈率
       public readonly static QuoteField price_to_earning_ratio = QuoteField.FromID(2034120); // 现在的动态市盈率的新id
        /// <summary>
        /// Three related fields use separate ids, each with a table label: 625689
        /// (dynamic_price_earning_ratio), 2034120 (price_to_earning_ratio) and 2942 (this one).
        /// </summary>
        public readonly static QuoteField price_to_earning_ratio_new = QuoteField.FromID(2942); // 市盈率(动)

     //每笔成交
      public readonly static QuoteField MBJE = QuoteField.FromID(2427336);

     //换入换出法历史换手
      public readonly static QuoteField HIS_HUANSHOU = QuoteField.FromID(7997896);
      
      //大单净额
      public readonly static QuoteField DDJE = QuoteField.FromID(12913985);


      /// <summary>
      /// Every id from here through ZGB has a table entry except HLZ (1345997), which gets the
      /// default label.
      /// </summary>
      public readonly static QuoteField ZYLTGB = QuoteField.FromID(380);
      public readonly static QuoteField ZCZJ = QuoteField.FromID(543); // 资产总计
      public readonly static QuoteField FZHJ = QuoteField.FromID(569); // 负债合计
      public readonly static QuoteField WFPLR = QuoteField.FromID(574); // 未分配利润
      public readonly static QuoteField GJJ = QuoteField.FromID(593); // 公积金
      public readonly static QuoteField ZYYWSR = QuoteField.FromID(602); // 营业收入
      public readonly static QuoteField ZYYWLR = QuoteField.FromID(605); // 营业利润
      public readonly static QuoteField JYJE = QuoteField.FromID(915); // 经营现金流净额
      public readonly static QuoteField GDZS = QuoteField.FromID(1670); // 股东数
      public readonly static QuoteField MGWFPLR = QuoteField.FromID(2740); // 每股未分配利润
      public readonly static QuoteField JLRZZL = QuoteField.FromID(134141); // 净利润增长率
      public readonly static QuoteField ZYZZL = QuoteField.FromID(134143); // 营业增长率
      public readonly static QuoteField HLZ = QuoteField.FromID(1345997); // 换流通值
      public readonly static QuoteField MGGJJ = QuoteField.FromID(625362); // 每股公积金
      public readonly static QuoteField JTPE = QuoteField.FromID(134152); // 静态市盈
      public readonly static QuoteField CWGXSJ = QuoteField.FromID(625640); // 财务更新时间
      public readonly static QuoteField ZCFZBL = QuoteField.FromID(2034121); // 资产负债比
      public readonly static QuoteField RJCGS = QuoteField.FromID(2525656); // 人均持股数
      public readonly static QuoteField YEARJLR = QuoteField.FromID(283243); // 年报净利润
      /// <summary>
      /// Uses 402, the same id as total_capital_stock above, so the two fields share a label but
      /// are distinct objects.
      /// </summary>
      public readonly static QuoteField ZGB = QuoteField.FromID(402); // 总股本
     


      /// <summary>
      /// Ids 133722 and 133723 are not table keys, so both fields carry the default label.
      /// </summary>
      public readonly static QuoteField IndexRiseFall = QuoteField.FromID(133722); // 指数领涨领跌
      public readonly static QuoteField IndustryRiseFall = QuoteField.FromID(133723); // 行业领涨领跌

      /// <summary>
      /// Bid level n uses 6000100 + n and ask level n uses 6000110 + n. So bid level 1 is 6000101
      /// and ask level 10 is 6000120. None of these twenty ids is a table key, so every one of
      /// these fields carries the default label.
      /// </summary>
      public readonly static QuoteField bid_count_diff_1 = QuoteField.FromID(6000101); // 买一委差
      public readonly static QuoteField bid_count_diff_2 = QuoteField.FromID(6000102); // 买二委差
      public readonly static QuoteField bid_count_diff_3 = QuoteField.FromID(6000103); // 买三委差
      public readonly static QuoteField bid_count_diff_4 = QuoteField.FromID(6000104); // 买四委差
      public readonly static QuoteField bid_count_diff_5 = QuoteField.FromID(6000105); // 买五委差
      public readonly static QuoteField bid_count_diff_6 = QuoteField.FromID(6000106); // 买六委差
      public readonly static QuoteField bid_count_diff_7 = QuoteField.FromID(6000107); // 买七委差
      public readonly static QuoteField bid_count_diff_8 = QuoteField.FromID(6000108); // 买八委差
      public readonly static QuoteField bid_count_diff_9 = QuoteField.FromID(6000109); // 买九委差
      public readonly static QuoteField bid_count_diff_10 = QuoteField.FromID(6000110); // 买十委差
      public readonly static QuoteField ask_count_diff_1 = QuoteField.FromID(6000111); // 卖一委差
      public readonly static QuoteField ask_count_diff_2 = QuoteField.FromID(6000112); // 卖二委差
      public readonly static QuoteField ask_count_diff_3 = QuoteField.FromID(6000113); // 卖三委差
      public readonly static QuoteField ask_count_diff_4 = QuoteField.FromID(6000114); // 卖四委差
      public readonly static QuoteField ask_count_diff_5 = QuoteField.FromID(6000115); // 卖五委差
      public readonly static QuoteField ask_count_diff_6 = QuoteField.FromID(6000116); // 卖六委差
      public readonly static QuoteField ask_count_diff_7 = QuoteField.FromID(6000117); // 卖七委差
      public readonly static QuoteField ask_count_diff_8 = QuoteField.FromID(6000118); // 卖八委差
      public readonly static QuoteField ask_count_diff_9 = QuoteField.FromID(6000119); // 卖九委差
      public readonly static QuoteField ask_count_diff_10 = QuoteField.FromID(6000120); // 卖十委差

      /// <summary>
      /// Id 53 has no table entry. Ids 54, 72, 73, 71 and 65, used by the next five fields, all
      /// have entries.
      /// </summary>
      public readonly static QuoteField NOrderHeader_item = QuoteField.FromID(53);
      public readonly static QuoteField index_futures_average = QuoteField.FromID(54);
      public readonly static QuoteField settlement_price = QuoteField.FromID(72);
      public readonly static QuoteField pre_posistion = QuoteField.FromID(73);
      public readonly static QuoteField position_increase = QuoteField.FromID(71);
      public readonly static QuoteField position = QuoteField.FromID(65);
      /// <summary>
      /// Ids 1340, 1342, 1344 and 1346 step by two and none is a table key, so these four fields
      /// carry the default label.
      /// </summary>
      public readonly static QuoteField ZDMR = QuoteField.FromID(1340);
      public readonly static QuoteField ZDMC = QuoteField.FromID(1342);
      public readonly static QuoteField BDMR = QuoteField.FromID(1344);
      public readonly static QuoteField BDMC = QuoteField.FromID(1346);
      /// <summary>
      /// Id 8000000 is not a table key, so separator gets the default label. The five ids after it,
      /// 8000001–8000005, do have entries.
      /// </summary>
      public readonly static QuoteField separator = QuoteField.FromID(8000000);
      public readonly static QuoteField YJLX = QuoteField.FromID(80);
      public readonly static QuoteField JJJZ = QuoteField.FromID(3397);
      public readonly static QuoteField ETFYJ = QuoteField.FromID(3304);
      public readonly static QuoteField ETFYJL = QuoteField.FromID(3305);
      public readonly static QuoteField ETFZSJZ = QuoteField.FromID(3302);
      public readonly static QuoteField ETFJZZD = QuoteField.FromID(3306);
      public readonly static QuoteField ETFJZZDF = QuoteField.FromID(3303);
      public readonly static QuoteField HQSYL2 = QuoteField.FromID(81);
      public readonly static QuoteField REQUESTTime = QuoteField.FromID(82);
      public readonly static QuoteField HQSYL = QuoteField.FromID(91);
      public readonly static QuoteField PXL = QuoteField.FromID(463);
      public readonly static QuoteField ZZBL = QuoteField.FromID(460);
      public readonly static QuoteField PGJ = QuoteField.FromID(456);
      public readonly static QuoteField PGBL = QuoteField.FromID(455);
      public readonly static QuoteField SGBL = QuoteField.FromID(454);
      public readonly static QuoteField QXSM = QuoteField.FromID(471);
      /// <summary>
      /// 2097453 is stored with a label that begins with a space. PropertyOfID replaces only null,
      /// so the space stays part of this field's name.
      /// </summary>
      public readonly static QuoteField DQLTG = QuoteField.FromID(2097453);
      public readonly static QuoteField DQLTG2 = QuoteField.FromID(899);
      public readonly static QuoteField DQLTG3 = QuoteField.FromID(900);
      public readonly static QuoteField AGGLZT = QuoteField.FromID(789140);
      /// <summary>
      /// Id 461346 has no table entry, so NCZJ gets the default label.
      /// </summary>
      public readonly static QuoteField NCZJ = QuoteField.FromID(461346);
      public readonly static QuoteField static_price_earnings = QuoteField.FromID(2946);
      public readonly static QuoteField price_earnings_ttm = QuoteField.FromID(3153);
      public readonly static QuoteField ROE = QuoteField.FromID(1015);
      public readonly static QuoteField MGXJL = QuoteField.FromID(9990);
      public readonly static QuoteField GDRSBHL = QuoteField.FromID(9991);
      public readonly static QuoteField TZXJLJE = QuoteField.FromID(926);
      public readonly static QuoteField CZXJLJE = QuoteField.FromID(940);
      public readonly static QuoteField YYLRZZL = QuoteField.FromID(9992);
      public readonly static QuoteField ZYZB = QuoteField.FromID(8000001);
      public readonly static QuoteField LRB = QuoteField.FromID(8000002);
      public readonly static QuoteField ZCFZB = QuoteField.FromID(8000003);
      public readonly static QuoteField XJLLB = QuoteField.FromID(8000004);
      public readonly static QuoteField GSJBXX = QuoteField.FromID(8000005);
      public readonly static QuoteField Interest = QuoteField.FromID(1322);
      public readonly static QuoteField Income = QuoteField.FromID(428494);
      public readonly static QuoteField FullPrice = QuoteField.FromID(1214933);
      /// <summary>
      /// Id 1673690 has no table entry, so ZZGZ gets the default label.
      /// </summary>
      public readonly static QuoteField ZZGZ = QuoteField.FromID(1673690);
      /// <summary>
      /// Filled after ZYZB, LRB, ZCFZB, XJLLB and GSJBXX (ids 8000001–8000005, in that order)
      /// because static initializers run top to bottom. Declared above them, the list would hold
      /// five nulls. It holds the same instances as those fields, so reference checks against them
      /// succeed. The field is not readonly and the list is mutable, so callers can replace it or
      /// change its contents.
      /// </summary>
      public static List<QuoteField> BoldFieldList = new List<QuoteField>
      {
          ZYZB,
          LRB,
          ZCFZB,
          XJLLB,
          GSJBXX
      };
      public readonly static QuoteField FXSGB = QuoteField.FromID(184);
      public readonly static QuoteField SCFC = QuoteField.FromID(160);
      public readonly static QuoteField ZSSSL = QuoteField.FromID(195);
      public readonly static QuoteField ZQJB = QuoteField.FromID(100);
      /// <summary>
      /// Id 89 has no table entry. PMGXL below reuses id 130, the same id as stock_type.
      /// </summary>
      public readonly static QuoteField ZRZT = QuoteField.FromID(89);
      public readonly static QuoteField HBZL = QuoteField.FromID(88);
      public readonly static QuoteField HYZL = QuoteField.FromID(87);
      public readonly static QuoteField TPBZ = QuoteField.FromID(128);
      public readonly static QuoteField PMGXL = QuoteField.FromID(130);
      public readonly static QuoteField QXR = QuoteField.FromID(158);
      public readonly static QuoteField SNMGSY = QuoteField.FromID(185);
      public readonly static QuoteField LKYY = QuoteField.FromID(900000);
      /// <summary>
      /// Id 900004 has no table entry, so security_selection gets the default label. The next
      /// field, selection_winrate, uses 900005, which has one.
      /// </summary>
      public readonly static QuoteField security_selection = QuoteField.FromID(900004);
      public readonly static QuoteField selection_winrate = QuoteField.FromID(900005);
      public readonly static QuoteField AI_Similiarty = QuoteField.FromID(900010);
      /// <summary>
      /// Id 900011 is stored with a single-space label. The value is not null, so it is kept as the
      /// name instead of being replaced by the default label.
      /// </summary>
      public readonly static QuoteField AISimiliartyIsOverlap = QuoteField.FromID(900011);

      public readonly static QuoteField HSGB = QuoteField.FromID(900021);

      public readonly static QuoteField HGBL = QuoteField.FromID(900022);

      public readonly static QuoteField SFYL = QuoteField.FromID(681);

      /// <summary>
      /// The 682 entry begins with several spaces, and those spaces are kept in the label.
      /// </summary>
      public readonly static QuoteField HTPQCY = QuoteField.FromID(682);

    

     /// <summary>
     /// HKMR level n uses id 160 + n (161–170) and HKMC level n uses 170 + n (171–180). Every one
     /// of these ids has a table entry.
     /// </summary>
     public readonly static QuoteField HKMR1 = QuoteField.FromID(161);
     public readonly static QuoteField HKMR2 = QuoteField.FromID(162);
     public readonly static QuoteField HKMR3 = QuoteField.FromID(163);
     public readonly static QuoteField HKMR4 = QuoteField.FromID(164);
     public readonly static QuoteField HKMR5 = QuoteField.FromID(165);
     public readonly static QuoteField HKMR6 = QuoteField.FromID(166);
     public readonly static QuoteField HKMR7 = QuoteField.FromID(167);
     public readonly static QuoteField HKMR8 = QuoteField.FromID(168);
     public readonly static QuoteField HKMR9 = QuoteField.FromID(169);
     public readonly static QuoteField HKMR10 = QuoteField.FromID(170);
     public readonly static QuoteField HKMC1 = QuoteField.FromID(171);
     public readonly static QuoteField HKMC2 = QuoteField.FromID(172);
     public readonly static QuoteField HKMC3 = QuoteField.FromID(173);
     public readonly static QuoteField HKMC4 = QuoteField.FromID(174);
     public readonly static QuoteField HKMC5 = QuoteField.FromID(175);
     public readonly static QuoteField HKMC6 = QuoteField.FromID(176);
     public readonly static QuoteField HKMC7 = QuoteField.FromID(177);
     public readonly static QuoteField HKMC8 = QuoteField.FromID(178);
     public readonly static QuoteField HKMC9 = QuoteField.FromID(179);
     public readonly static QuoteField HKMC10 = QuoteField.FromID(180);

     /// <summary>
     /// SSRQ, ZJL and SGR take ids 1603, 1612 and 670, all of which have table labels.
     /// </summary>
     public readonly static QuoteField SSRQ = QuoteField.FromID(1603);
     public readonly static QuoteField ZJL = QuoteField.FromID(1612);
     public readonly static QuoteField SGR = QuoteField.FromID(670);

 
}
}
