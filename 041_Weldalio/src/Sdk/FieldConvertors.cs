/*
 * Pairs market-quote fields with display settings through two static lookup tables: TextMap gives
 * each listed Field a FieldValueFormat, and ColorMap gives a FieldValueColor. Nothing here
 * computes or formats a value. Callers look a field up in one table or the other and act on the
 * enum they get back. The type's static initializer builds both tables once, in textual order, on
 * the first access to the class, and all callers then share them. The two key sets overlap but
 * differ, so a field present in one table may be missing from the other.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using System.Collections.Generic;
using Weldalio.DataModel.Business;
using Weldalio.Core.DataModel;
using Weldalio.Table;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Has no instance state; everything a caller needs sits in the two static dictionaries, which
    /// are filled the first time the type is touched. If building either dictionary throws, for
    /// example because a key is added twice or is null, the runtime wraps that in a
    /// TypeInitializationException. Every later access to the class then fails the same way.
    /// </summary>
    public class FieldConvertors
    {
        /// <summary>
        /// Does nothing. Both tables are static, so callers reach them as FieldConvertors.TextMap
        /// and FieldConvertors.ColorMap, and creating an instance neither sets them up nor changes
        /// them.
        /// </summary>
        public FieldConvertors()
        {
        }


        /// <summary>
        /// Maps a Field to the FieldValueFormat it is shown with. The collection initializer calls
        /// Add once per entry, so a new entry must use a key not already present, or static
        /// initialization throws. Keys are compared with Field's own equality. Several fields share
        /// a format: latest, high, low, open and every bid and ask price level map to Price, while
        /// the matching count levels map to Volume. Use TryGetValue when a field may be unlisted,
        /// since the indexer throws KeyNotFoundException for absent keys, such as buy_in, which
        /// appears only in ColorMap. readonly fixes only the reference, so entries can still be
        /// changed at run time, and every caller sees the change.
        /// </summary>
        public static readonly Dictionary<Field, FieldValueFormat> TextMap = new Dictionary<Field, FieldValueFormat>
        {
            { QuoteFields.security_name, FieldValueFormat.Normal},
            { QuoteFields.latest, FieldValueFormat.Price},//最新价
            { QuoteFields.rise_amount, FieldValueFormat.Price},//涨跌额
            { QuoteFields.rise_percentage, FieldValueFormat.RatioValue},//涨跌幅
            { QuoteFields.futures_rise_amount, FieldValueFormat.Price},//涨跌额
            { QuoteFields.futures_rise_percentage, FieldValueFormat.RatioValue},//涨跌幅
            
            { QuoteFields.YinShenBoFu,FieldValueFormat.RatioValue},//引伸
            { QuoteFields.DuiChongZhi,FieldValueFormat.RatioValue},//对冲值
            {QuoteFields.transaction_amount,FieldValueFormat.StockUnit},//成交额
            {QuoteFields.commission_difference,FieldValueFormat.CommissionAmount},//委差
            {QuoteFields.commission_ratio,FieldValueFormat.RatioValue},//委比
            
            {QuoteFields.shared_capitalization,FieldValueFormat.StockUnit},//总股本
            {QuoteFields.out_volume,FieldValueFormat.Volume},//外盘
            { QuoteFields.in_volume,FieldValueFormat.Volume},//内盘
            { QuoteFields.new_in_volume,FieldValueFormat.Volume},//内盘
            { QuoteFields.volume_ratio,FieldValueFormat.Ratio},//量比
            
            { QuoteFields.transaction_volume,FieldValueFormat.Volume},//成交量
            {QuoteFields.JieHuoLiang,FieldValueFormat.Volume},//解禁量
            {QuoteFields.outstanding_shares,FieldValueFormat.StockUnit},//流通股
            { QuoteFields.prev_close,FieldValueFormat.Price},//昨收
            {QuoteFields.XingShiJia,FieldValueFormat.Price},//行使价
            {QuoteFields.HuiShouJia,FieldValueFormat.Price},//回售价
            {QuoteFields.latest_transaction_volume,FieldValueFormat.Volume},//现手
            
            {QuoteFields.high,FieldValueFormat.Price},//最高
            {QuoteFields.low,FieldValueFormat.Price},//最低
            {QuoteFields.open,FieldValueFormat.Price},//今开
            {QuoteFields.average_price,FieldValueFormat.Price},//均价
            {QuoteFields.amplitude,FieldValueFormat.PercentValue},//振幅
            {QuoteFields.total_capital_stock,FieldValueFormat.StockUnit},//总股本
            {QuoteFields.dynamic_price_earning_ratio,FieldValueFormat.Ratio},//动态市盈
            {QuoteFields.market_capitalization,FieldValueFormat.StockUnit},//总市值
            
            {QuoteFields.upperlim,FieldValueFormat.Price},//涨停价
            {QuoteFields.lowerlim,FieldValueFormat.Price},//跌停价
            {QuoteFields.DPHSL,FieldValueFormat.RatioValue},//点盘活跃度
            {QuoteFields.turnover_rate,FieldValueFormat.PercentValue},//换手率
            {QuoteFields.JieHuoBi,FieldValueFormat.PercentValue},//解禁比
            
            {QuoteFields.turnover_NewYestodayrate,FieldValueFormat.PercentValue},//新的昨日换手率
            {QuoteFields.real_turnover_rate,FieldValueFormat.PercentValue},//自由换手率
            {QuoteFields.ask_price_5,FieldValueFormat.Price},//卖5价
            {QuoteFields.ask_price_4,FieldValueFormat.Price},//卖4价
            {QuoteFields.ask_price_3,FieldValueFormat.Price},//卖3价
            {QuoteFields.ask_price_2,FieldValueFormat.Price},//卖2价
            {QuoteFields.ask_price_1,FieldValueFormat.Price},//卖1价
            {QuoteFields.ask_count_5,FieldValueFormat.Volume},//卖5量
            {QuoteFields.ask_count_4,FieldValueFormat.Volume},//卖4量
            {QuoteFields.ask_count_3,FieldValueFormat.Volume},//卖3量
            {QuoteFields.ask_count_2,FieldValueFormat.Volume},//卖2量
            {QuoteFields.ask_count_1,FieldValueFormat.Volume},//卖1量
            
            {QuoteFields.bid_price_5,FieldValueFormat.Price},//买5价
            {QuoteFields.bid_price_4,FieldValueFormat.Price},//买4价
            {QuoteFields.bid_price_3,FieldValueFormat.Price},//买3价
            {QuoteFields.bid_price_2,FieldValueFormat.Price},//买2价
            {QuoteFields.bid_price_1,FieldValueFormat.Price},//买1价
            {QuoteFields.bid_count_5,FieldValueFormat.Volume},//买5量
            {QuoteFields.bid_count_4,FieldValueFormat.Volume},//买4量
            {QuoteFields.bid_count_3,FieldValueFormat.Volume},//买3量
            {QuoteFields.bid_count_2,FieldValueFormat.Volume},//买2量
            {QuoteFields.bid_count_1,FieldValueFormat.Volume},//买1量
            {QuoteFields.bid_count,FieldValueFormat.Volume},//买量
            {QuoteFields.ask_count,FieldValueFormat.Volume},//卖量
            {QuoteFields.BUYMONEY5,FieldValueFormat.StockUnit},//买五金额
            {QuoteFields.rise_count,FieldValueFormat.StockUnit},//上涨家数
            {QuoteFields.PPJS,FieldValueFormat.StockUnit},//破盘缩
            {QuoteFields.fall_count,FieldValueFormat.StockUnit},//下跌家数
            {QuoteFields.SELLMONEY5,FieldValueFormat.StockUnit},//卖五金额
            
            {QuoteFields.year_high,FieldValueFormat.Price},//年最高价
            {QuoteFields.year_low,FieldValueFormat.Price},//年最低价
            {QuoteFields.ZGJ52Z,FieldValueFormat.Price},//年最高价
            {QuoteFields.ZDJ52Z,FieldValueFormat.Price},//年最低价
            {QuoteFields.JLR,FieldValueFormat.StockUnit},//净利润
            {QuoteFields.zxjlr,FieldValueFormat.StockUnit},//上期净利润
            {QuoteFields.price_to_earning_ratio,FieldValueFormat.PERatio},//市盈率
            {QuoteFields.price_to_earning_ratio_new,FieldValueFormat.PERatio},//新浪市盈率
            {QuoteFields.MGYL,FieldValueFormat.PerShareValue},//每股盈利

            {QuoteFields.lower_spread,FieldValueFormat.Price},//跌停差
            {QuoteFields.trading_count,FieldValueFormat.StockUnit},//交易笔数 SecurityStatus_TradingCount
            {QuoteFields.ZD2,FieldValueFormat.Ratio},//短线涨速
            {QuoteFields.HYZL,FieldValueFormat.Normal},//行业归属
            {QuoteFields.stop_brand,FieldValueFormat.Normal},//停牌标志
            {QuoteFields.business_total,FieldValueFormat.StockUnit},//业务总额
            {QuoteFields.business_volume,FieldValueFormat.StockUnit},//业务总量
            {QuoteFields.ZYLTGB,FieldValueFormat.StockUnit},////最新流通股
            {QuoteFields.ZCZJ,FieldValueFormat.StockUnit},//最新资产总计
            {QuoteFields.FZHJ,FieldValueFormat.StockUnit},//最新负债合计
           {QuoteFields.LTSZ,FieldValueFormat.StockUnit},//最新流通市值
            {QuoteFields.WFPLR,FieldValueFormat.Ratio},//最新未分配利润
           {QuoteFields.GJJ,FieldValueFormat.Ratio},//最新股权集中度
           {QuoteFields.ZYYWSR,FieldValueFormat.StockUnit},//最新营业收入
           {QuoteFields.ZYYWLR,FieldValueFormat.StockUnit},//最新营业毛利润
           {QuoteFields.JYJE,FieldValueFormat.StockUnit},//最新经营净额
           {QuoteFields.GDZS,FieldValueFormat.StockUnit},//本期股东人数
           {QuoteFields.MGWFPLR,FieldValueFormat.Ratio},//本期每股未分配利润
           {QuoteFields.JLRZZL,FieldValueFormat.RatioValue},//最新净利润增长率
           {QuoteFields.ZYZZL,FieldValueFormat.RatioValue},//最新主营收入增长率
            {QuoteFields.static_price_earnings,FieldValueFormat.PERatio},//静态市盈率
            {QuoteFields.price_earnings_ttm ,FieldValueFormat.PERatio},//市盈率（TTM）
           {QuoteFields.MGGJJ,FieldValueFormat.Ratio},//本期每股公积金
           {QuoteFields.JTPE,FieldValueFormat.PERatio},//本期静态市盈率
           {QuoteFields.CWGXSJ,FieldValueFormat.Date},//财务更新日
           {QuoteFields.MGXJL,FieldValueFormat.Ratio},//本期每股现金流
           {QuoteFields.ZCFZBL,FieldValueFormat.RatioValue},//资产负债率
           {QuoteFields.RJCGS,FieldValueFormat.StockUnit},//机构持股数
           {QuoteFields.net_assets_per_share,FieldValueFormat.Ratio},//每股净资产
           {QuoteFields.futures_commission_ratio,FieldValueFormat.RatioValue},//最新委比
            {QuoteFields.futures_commission_difference,FieldValueFormat.FuturesCommissionAmount},//最新委差
            {QuoteFields.pre_settlement,FieldValueFormat.Price},//昨结
            {QuoteFields.settlement_price,FieldValueFormat.Price},//结算价
            {QuoteFields.position,FieldValueFormat.Position},//持仓量
            {QuoteFields.index_futures_average,FieldValueFormat.Price},//指数	
            {QuoteFields.position_increase,FieldValueFormat.FuturesCommissionAmount},//增仓
            {QuoteFields.pre_posistion,FieldValueFormat.Position},//前持
            {QuoteFields.position_increase_daily,FieldValueFormat.FuturesCommissionAmount},//日增	
            {QuoteFields.futures_price_diff,FieldValueFormat.Price},//最新价基差
            {QuoteFields.total_capitalization,FieldValueFormat.StockUnit},//总市值
            {QuoteFields.open_close_position,FieldValueFormat.Normal},//开平仓
            {QuoteFields.MBJE,FieldValueFormat.StockUnit},//买单金额
            {QuoteFields.transaction_count,FieldValueFormat.StockUnit},//成交笔数
            {QuoteFields.DDE_MONEY,FieldValueFormat.StockUnit},//DDE金额
            {QuoteFields.DDE,FieldValueFormat.Ratio},//DDE
            {QuoteFields.rise_per_five_minutes,FieldValueFormat.Ratio},//五分钟涨幅
            {QuoteFields.futures_rise_one_minutes,FieldValueFormat.Ratio},//一分钟涨幅
            {QuoteFields.futures_rise_three_minutes,FieldValueFormat.Ratio},//三分钟涨幅
            {QuoteFields.BLOCK_ACCER,FieldValueFormat.Ratio},//大单加速
            {QuoteFields.futures_rise_ten_minutes,FieldValueFormat.Ratio},//十分钟涨幅
            {QuoteFields.futures_rise_fifteen_minutes,FieldValueFormat.Ratio},//十五分钟涨幅
            
            {QuoteFields.SJL,FieldValueFormat.PERatio},
            {QuoteFields.ETFJZZD,FieldValueFormat.Price},//ETF基金净值增长
            {QuoteFields.ETFJZZDF,FieldValueFormat.RatioValue},//ETF基金增长幅
            {QuoteFields.ETFYJ,FieldValueFormat.Price},//ETF基金单位折溢价
            {QuoteFields.ETFYJL,FieldValueFormat.RatioValue},//ETF基金增单位折溢价率
            {QuoteFields.JJJZ,FieldValueFormat.Price},//基金净值
            {QuoteFields.HQSYL2,FieldValueFormat.Price},//货币型基金每万份收益（元）
            {QuoteFields.HQSYL,FieldValueFormat.Price},//货币型基金7日年化收益率（倍）
            {QuoteFields.YJLX,FieldValueFormat.Price},//货币型基金单位折溢价率
            {QuoteFields.TZXJLJE,FieldValueFormat.StockUnit},//投资现金流净额（近四季度）
            {QuoteFields.CZXJLJE,FieldValueFormat.StockUnit},//筹资现金流净额（近四季度）
            {QuoteFields.ROE,FieldValueFormat.RatioValue},//ROE
            {QuoteFields.GDRSBHL,FieldValueFormat.RatioValue},//股东人数比上次增幅
            {QuoteFields.YYLRZZL,FieldValueFormat.RatioValue},//营业利润增长率
            {QuoteFields.total_shareholders_equity,FieldValueFormat.StockUnit},//归属于母公司股东的权益（最新）
            {QuoteFields.FXSGB,FieldValueFormat.StockUnit},//非限售股本（最新）
            {QuoteFields.PMGXL,FieldValueFormat.RatioValue},//普通股股息率	
            {QuoteFields.SNMGSY,FieldValueFormat.RatioValue}, //每股收益(近四季度)
            {QuoteFields.CDR_LTG,FieldValueFormat.StockUnit},//CDR流通股
            {QuoteFields.CDR_LTBH,FieldValueFormat.StockUnit},//CDR流通比例
            {QuoteFields.CDR_HGBL,FieldValueFormat.Ratio},//CDR换股比例
            {QuoteFields.CDR_YJL,FieldValueFormat.RatioValue},//CDR溢价率
            {QuoteFields.futures_base_diff,FieldValueFormat.Ratio},//基差	
            {QuoteFields.spot_price,FieldValueFormat.Ratio},//现货价	
            {QuoteFields.QZXCCBHL,FieldValueFormat.Normal}, //权证行策策略例
            {QuoteFields.JYHBDW,FieldValueFormat.Normal}, //交易活跃度排名
            {QuoteFields.ZXDW,FieldValueFormat.StockUnit}, //折算单位
            {QuoteFields.TGTQ,FieldValueFormat.Normal}, //标的提前
           { QuoteFields.AfterVolume,FieldValueFormat.Volume},//盘后成交量
           { QuoteFields.AfterMoney,FieldValueFormat.StockUnit},//盘后金额
            {QuoteFields.krise_percent,FieldValueFormat.RatioValue},//kc50		rise_per_millisecond涨跌幅对冲
            {QuoteFields.JJDWJZ,FieldValueFormat.Price},//基金单位净值
            {QuoteFields.JJLJJZ,FieldValueFormat.Price},//基金累计净值
            {QuoteFields.WFDWSY,FieldValueFormat.Price},//基金万份单位收益
            {QuoteFields.QRNHSY,FieldValueFormat.Price},//基金七日年化收益
            {QuoteFields.JJTGL,FieldValueFormat.Normal},//基金托管人
            {QuoteFields.JJGLR,FieldValueFormat.Normal},//基金管理人
            {QuoteFields.JJZF,FieldValueFormat.RatioValue},//基金增幅
            {QuoteFields.PPJ,FieldValueFormat.Price},//基金PPJ
            {QuoteFields.ZPJJL,FieldValueFormat.Volume},//主披沙金量
            {QuoteFields.ZPJJJE,FieldValueFormat.StockUnit},//主披沙金额
            {QuoteFields.ZPWPPL,FieldValueFormat.ColorVolume},//主破盘量
            {QuoteFields.ZPWPPJE,FieldValueFormat.ColorStockUnit},//主破盘金额
            {QuoteFields.WPJJL,FieldValueFormat.Volume},//无批沙资量
            {QuoteFields.WPJJJE,FieldValueFormat.StockUnit},//无破沙金额
            {QuoteFields.WPWPPL,FieldValueFormat.ColorVolume},//无破盘量
            {QuoteFields.WPWPPJE,FieldValueFormat.ColorStockUnit},//无破盘金额
            {QuoteFields.JZZPJJLBZ,FieldValueFormat.Ratio},//基金增披此利比值
            {QuoteFields.SCZTTIME,FieldValueFormat.Time},//首次涨停时间
            {QuoteFields.ZZZTTIME,FieldValueFormat.Time},//最终住停时间
            {QuoteFields.RiseLimitState,FieldValueFormat.First10},//涨停状态
           {QuoteFields.RiseLimitType,FieldValueFormat.UpLimitType},//涨停类型
           {QuoteFields.GZJG,FieldValueFormat.Price},//到期执行价
           {QuoteFields.GM,FieldValueFormat.StockUnit},//规模
            {QuoteFields.ZGQSR,FieldValueFormat.Normal},//最终到期日
            {QuoteFields.SYGM,FieldValueFormat.StockUnit},//剩余规模
           {QuoteFields.CZJZ,FieldValueFormat.Price},//初始权证价值
           {QuoteFields.QQJZ,FieldValueFormat.Price},//权证内在价值
            {QuoteFields.PZ,FieldValueFormat.Normal},//权证行权比例，每一标的证券对应的权证份额，
            {QuoteFields.ZQYE,FieldValueFormat.StockUnit},//实际权证杠杆倍数
            {QuoteFields.ZGJC,FieldValueFormat.Normal},//杠杆倍数
            {QuoteFields.ZGJG,FieldValueFormat.Ratio},//诱多	
            {QuoteFields.ZGZF,FieldValueFormat.RatioValue},//最高涨幅	
            {QuoteFields.ZGJZ,FieldValueFormat.Price},//最高净值	
            {QuoteFields.ZGYJ,FieldValueFormat.RatioValue},//多头盈亏	
            {QuoteFields.TLKJ,FieldValueFormat.Price},//头寸空间
            {QuoteFields.SQSY,FieldValueFormat.Price},//送桥收益
            {QuoteFields.JingLiuRu,FieldValueFormat.MoneyFlow},//	净流入
            {QuoteFields.DadanLiuRu,FieldValueFormat.MoneyFlow},//	大单流入
            {QuoteFields.DadanLiuChu,FieldValueFormat.MoneyFlow},//	大单流出
            {QuoteFields.DadanJingE,FieldValueFormat.NetAmount},//	 大单净额
            {QuoteFields.DadanJingEZhanbi,FieldValueFormat.Ratio},//	 大单净额占比
            {QuoteFields.DadanZongE,FieldValueFormat.MoneyFlow},//	  大单总额
            {QuoteFields.DadanZongEZhanbi,FieldValueFormat.Ratio},//	  大单总额占比
            {QuoteFields.ZhongdanLiuchu,FieldValueFormat.MoneyFlow},//	  中单流出
            {QuoteFields.ZhongdanLiuru,FieldValueFormat.MoneyFlow},//	中单流入
            {QuoteFields.ZhongdanJingE,FieldValueFormat.MoneyFlow},//	中单净额
            {QuoteFields.ZhongdanJingEZhanbi,FieldValueFormat.Ratio},//	中单净额占比
            {QuoteFields.ZhongdanZongE,FieldValueFormat.MoneyFlow},//	中单总额
            {QuoteFields.ZhongdanZongEZhanbi,FieldValueFormat.Ratio},//中单总额占比
            {QuoteFields.XiaodanLiuchu,FieldValueFormat.MoneyFlow},//	小单流出
            {QuoteFields.XiaodanJingE,FieldValueFormat.MoneyFlow},//	小单净额
            {QuoteFields.XiaodanLiuru,FieldValueFormat.MoneyFlow},//	小单流入
            {QuoteFields.XiaodanJingEZhanbi,FieldValueFormat.Ratio},//	小单净额占比
            {QuoteFields.XiaodanZongE,FieldValueFormat.MoneyFlow},//	小单总额
            {QuoteFields.XiaodanZongEZhanbi,FieldValueFormat.Ratio},//小单总额占比
            {QuoteFields.JRZCZB,FieldValueFormat.PercentRatio},//近日主力成本
            {QuoteFields.JRPM,FieldValueFormat.StockUnit},//近日排名
            {QuoteFields.RZCZB2,FieldValueFormat.PercentRatio},//近2日主力成本
            {QuoteFields.RPM2,FieldValueFormat.StockUnit},//近2日排名
            {QuoteFields.RZF2,FieldValueFormat.PercentRatio},//	近2日涨跌幅
            {QuoteFields.RZCZB3,FieldValueFormat.PercentRatio},//近3日主力成本
            {QuoteFields.RPM3,FieldValueFormat.StockUnit},//近3日排名
            {QuoteFields.RZF3,FieldValueFormat.PercentRatio},//近3日涨跌幅			
            {QuoteFields.RZCZB5,FieldValueFormat.PercentRatio},//近5日主力成本
            {QuoteFields.RPM5,FieldValueFormat.StockUnit},//近5日排名
            {QuoteFields.RZF5,FieldValueFormat.PercentRatio},//近5日涨跌幅
            {QuoteFields.RZCZB10,FieldValueFormat.PercentRatio},//近10日主力成本	
            {QuoteFields.RPM10,FieldValueFormat.StockUnit},//近10日排名
            {QuoteFields.RZF10,FieldValueFormat.PercentRatio},//近10日涨跌幅
            {QuoteFields.ZHANGDIFU_5D,FieldValueFormat.Ratio},//五日幅度
            {QuoteFields.ZHANGDIFU_10D,FieldValueFormat.Ratio},//十日幅度
            {QuoteFields.ZHANGDIFU_20D,FieldValueFormat.Ratio},//二十日幅度
            {QuoteFields.TodayHighestPercentage,FieldValueFormat.RatioValue},//当日最高涨幅
            {QuoteFields.TodayHighestPercentageDifference,FieldValueFormat.RatioValue},//当日最高涨幅差
            {QuoteFields.HuanGuBiLv,FieldValueFormat.ChangeStockRatio},//换股比率
            {QuoteFields.GangGanBiLi,FieldValueFormat.ChangeStockRatio},//港股比例（带*）
            {QuoteFields.PriceCageUpLimit,FieldValueFormat.Price},//价格缰上限（只有港股有）
            {QuoteFields.PriceCageDownLimit,FieldValueFormat.Price},//价格ヤ带下限（只有港股有）
        };


        /// <summary>
        /// Maps a Field to the FieldValueColor used to color it, with the same Add-per-entry and
        /// missing-key rules as TextMap. Its keys are not the same set: SJL, YinShenBoFu,
        /// price_to_earning_ratio and static_price_earnings have a format but no color here, while
        /// buy_in and buy_out have a color but no format. Order-book entries show the pattern:
        /// price levels 1 to 5 on both sides take SelfRiseValue and count levels 2 to 5 take
        /// ColorWhite. Only level 1 differs, with bid_count_1 ColorRed and ask_count_1 ColorGreen.
        /// Likewise out_volume is ColorRed and in_volume ColorGreen.
        /// </summary>
        public static readonly Dictionary<Field, FieldValueColor> ColorMap = new Dictionary<Field, FieldValueColor>
        {
            { QuoteFields.security_name, FieldValueColor.AutoStockColor},
            { QuoteFields.latest, FieldValueColor.SelfRiseValue},//最新价
  
            {QuoteFields.rise_amount,FieldValueColor.SelfRiseValueK1Blue},////涨跌额
            {QuoteFields.futures_rise_amount,FieldValueColor.SelfRiseValueK1Blue},//期货涨跌额
            {QuoteFields.rise_percentage,FieldValueColor.SelfRiseValueK1Blue},//涨跌幅
            {QuoteFields.futures_rise_percentage,FieldValueColor.SelfRiseValueK1Blue},//期货涨跌幅
            {QuoteFields.transaction_amount,FieldValueColor.ColorWhite},//成交额
            {QuoteFields.commission_difference,FieldValueColor.SelfRiseValueK1Blue},//委差
            {QuoteFields.commission_ratio,FieldValueColor.SelfRiseValueK1Blue},//委比
            
            {QuoteFields.shared_capitalization,FieldValueColor.ColorWhite},//股本
            {QuoteFields.out_volume,FieldValueColor.ColorRed},//外盘
            { QuoteFields.in_volume,FieldValueColor.ColorGreen},//内盘
            { QuoteFields.new_in_volume,FieldValueColor.ColorGreen},//内盘
            { QuoteFields.volume_ratio,FieldValueColor.ColorWhite},//量比
            
            { QuoteFields.transaction_volume,FieldValueColor.ColorWhite},//成交量
            {QuoteFields.outstanding_shares,FieldValueColor.ColorWhite},//流通股
            { QuoteFields.prev_close,FieldValueColor.PrevClose},//昨收
            {QuoteFields.latest_transaction_volume,FieldValueColor.ColorWhite},//现手
            
            {QuoteFields.high,FieldValueColor.SelfRiseValue},//最高
            {QuoteFields.low,FieldValueColor.SelfRiseValue},//最低
            {QuoteFields.open,FieldValueColor.SelfRiseValue},//今开
            {QuoteFields.average_price,FieldValueColor.SelfRiseValue},//均价
            {QuoteFields.amplitude,FieldValueColor.ColorWhite},//振幅
            {QuoteFields.total_capital_stock,FieldValueColor.ColorWhite},//总股本
            {QuoteFields.dynamic_price_earning_ratio,FieldValueColor.ColorWhite},//动态市盈
            {QuoteFields.price_to_earning_ratio_new,FieldValueColor.ColorWhite},//新浪市盈
            {QuoteFields.market_capitalization,FieldValueColor.ColorWhite},//总市值
            
            {QuoteFields.upperlim,FieldValueColor.ColorRed},//涨停价
            {QuoteFields.lowerlim,FieldValueColor.ColorGreen},//跌停价
            {QuoteFields.DPHSL,FieldValueColor.ColorWhite},//点盘活跃度
            {QuoteFields.turnover_rate,FieldValueColor.ColorWhite},//换手率
            {QuoteFields.turnover_NewYestodayrate,FieldValueColor.ColorWhite},//新的昨日换手率
            
            {QuoteFields.ask_price_5,FieldValueColor.SelfRiseValue},//卖5价
            {QuoteFields.ask_price_4,FieldValueColor.SelfRiseValue},//卖4价
            {QuoteFields.ask_price_3,FieldValueColor.SelfRiseValue},//卖3价
            {QuoteFields.ask_price_2,FieldValueColor.SelfRiseValue},//卖2价
            {QuoteFields.ask_price_1,FieldValueColor.SelfRiseValue},//卖1价
            {QuoteFields.ask_count_5,FieldValueColor.ColorWhite},//卖5量
            {QuoteFields.ask_count_4,FieldValueColor.ColorWhite},//卖4量
            {QuoteFields.ask_count_3,FieldValueColor.ColorWhite},//卖3量
            {QuoteFields.ask_count_2,FieldValueColor.ColorWhite},//卖2量
            {QuoteFields.ask_count_1,FieldValueColor.ColorGreen},//卖1量
            
            {QuoteFields.bid_price_5,FieldValueColor.SelfRiseValue},//买5价
            {QuoteFields.bid_price_4,FieldValueColor.SelfRiseValue},//买4价
            {QuoteFields.bid_price_3,FieldValueColor.SelfRiseValue},//买3价
            {QuoteFields.bid_price_2,FieldValueColor.SelfRiseValue},//买2价
            {QuoteFields.bid_price_1,FieldValueColor.SelfRiseValue},//买1价
            {QuoteFields.bid_count_5,FieldValueColor.ColorWhite},//买5量
            {QuoteFields.bid_count_4,FieldValueColor.ColorWhite},//买4量
            {QuoteFields.bid_count_3,FieldValueColor.ColorWhite},//买3量
            {QuoteFields.bid_count_2,FieldValueColor.ColorWhite},//买2量
            {QuoteFields.bid_count_1,FieldValueColor.ColorRed},//买1量
            {QuoteFields.bid_count,FieldValueColor.ColorRed},//买量
            {QuoteFields.ask_count,FieldValueColor.ColorGreen},//卖量
  
            {QuoteFields.BUYMONEY5,FieldValueColor.ColorRed},//买五金额
  
            {QuoteFields.rise_count,FieldValueColor.ColorRed},//上涨家数
            {QuoteFields.PPJS,FieldValueColor.RedRed},//破盘缩
            {QuoteFields.fall_count,FieldValueColor.ColorGreen},//下跌家数
  
  
            {QuoteFields.SELLMONEY5,FieldValueColor.ColorGreen},//卖五金额
  
            {QuoteFields.year_high,FieldValueColor.SelfRiseValue},//年最高价
            {QuoteFields.year_low,FieldValueColor.SelfRiseValue},//年最低价
            {QuoteFields.MGYL,FieldValueColor.SelfRiseValueK1Blue},//每股盈利

            {QuoteFields.lower_spread,FieldValueColor.SelfRiseValueK1Blue},//跌停差
            {QuoteFields.trading_count,FieldValueColor.ColorRed},//交易笔数 SecurityStatus_TradingCount
            {QuoteFields.ZGJ52Z,FieldValueColor.SelfRiseValue},/////年最高价
            {QuoteFields.ZDJ52Z,FieldValueColor.SelfRiseValue},//年最低价
           {QuoteFields.JLR,FieldValueColor.SelfRiseValueK1Blue},///净利润
           {QuoteFields.zxjlr,FieldValueColor.SelfRiseValueK1Blue},//上期净利润
           {QuoteFields.net_assets_per_share,FieldValueColor.SelfRiseValueK1Blue},///每股净资产
           {QuoteFields.ZYLTGB,FieldValueColor.ColorWhite},//最新总股本	
            {QuoteFields.ZCZJ,FieldValueColor.ColorWhite},//最新资产总计	
            {QuoteFields.FZHJ,FieldValueColor.ColorWhite},//最新负债合计	
           {QuoteFields.LTSZ,FieldValueColor.ColorWhite},//最新流通市值	
            {QuoteFields.WFPLR,FieldValueColor.ColorWhite},//最新未分配利润	
           {QuoteFields.GJJ,FieldValueColor.ColorWhite},//最新股权集中度	
           {QuoteFields.ZYYWSR,FieldValueColor.SelfRiseValueK1Blue},//最新营业收入	
           {QuoteFields.ZYYWLR,FieldValueColor.SelfRiseValueK1Blue},//最新营业毛利润	
           {QuoteFields.JYJE,FieldValueColor.SelfRiseValueK1Blue},//最新经营净额	
           {QuoteFields.GDZS,FieldValueColor.ColorWhite},//本期股东人数	
           {QuoteFields.MGWFPLR,FieldValueColor.ColorWhite},//本期每股未分配利润	
           {QuoteFields.JLRZZL,FieldValueColor.SelfRiseValueK1Blue},//最新净利润增长率	
           {QuoteFields.ZYZZL,FieldValueColor.SelfRiseValueK1Blue},//最新主营收入增长率	
           {QuoteFields.MGXJL,FieldValueColor.SelfRiseValueK1Blue},//本期每股现金流	
           {QuoteFields.MGGJJ,FieldValueColor.ColorWhite},//本期每股公积金	
           {QuoteFields.JTPE,FieldValueColor.ColorWhite},//本期静态市盈率	
           {QuoteFields.CWGXSJ,FieldValueColor.ColorWhite},//财务更新日	
           {QuoteFields.ZCFZBL,FieldValueColor.ColorWhite},//资产负债率	
           {QuoteFields.RJCGS,FieldValueColor.ColorWhite},//机构持股数	
        
            {QuoteFields.futures_commission_ratio,FieldValueColor.SelfRiseValueK1Blue},//期货委比
            {QuoteFields.futures_commission_difference,FieldValueColor.SelfRiseValueK1Blue},//期货委差
            {QuoteFields.pre_settlement,FieldValueColor.PrevClose},//昨结
            {QuoteFields.settlement_price,FieldValueColor.ColorWhite},//结算价
            {QuoteFields.position,FieldValueColor.ColorWhite},//持仓量
            {QuoteFields.index_futures_average,FieldValueColor.PosColor2},//指数
            {QuoteFields.position_increase,FieldValueColor.ColorWhite},//增仓
            {QuoteFields.pre_posistion,FieldValueColor.ColorWhite},//前持
            {QuoteFields.position_increase_daily,FieldValueColor.SelfRiseValueK1Blue},//日增	
            {QuoteFields.futures_price_diff,FieldValueColor.SelfRiseValueK1Blue},//最新价基差	
           { QuoteFields.open_close_position,FieldValueColor.ColorBlack},//开平仓
           {QuoteFields.DDE,FieldValueColor.SelfRiseValueK1Blue},//DDE
           {QuoteFields.DDE_MONEY,FieldValueColor.SelfRiseValueK1Blue},//DDE
           {QuoteFields.rise_per_five_minutes,FieldValueColor.SelfRiseValueK1Blue},//5分涨幅
            {QuoteFields.futures_rise_one_minutes,FieldValueColor.SelfRiseValueK1Blue},//1分涨幅
            {QuoteFields.futures_rise_three_minutes,FieldValueColor.SelfRiseValueK1Blue},//3分涨幅
            {QuoteFields.BLOCK_ACCER,FieldValueColor.SelfRiseValueK1Blue},//大单加速
            {QuoteFields.futures_rise_ten_minutes,FieldValueColor.SelfRiseValueK1Blue},//10分涨幅
            {QuoteFields.futures_rise_fifteen_minutes,FieldValueColor.SelfRiseValueK1Blue},//15分涨幅
            
            {QuoteFields.ETFJZZD,FieldValueColor.SelfRiseValueK1Blue},//ETF基金净值增长
            {QuoteFields.ETFJZZDF,FieldValueColor.SelfRiseValueK1Blue},//ETF基金增长幅
            {QuoteFields.ETFYJ,FieldValueColor.SelfRiseValueK1Blue},//ETF基金单位折溢价
            {QuoteFields.ETFYJL,FieldValueColor.SelfRiseValueK1Blue},//ETF基金增单位折溢价率
            {QuoteFields.JJJZ,FieldValueColor.SelfRiseValue},//基金净值
            {QuoteFields.HQSYL2,FieldValueColor.SelfRiseValue},//货币型基金每万份收益（元）
            {QuoteFields.HQSYL,FieldValueColor.SelfRiseValue},//货币型基金7日年化收益率（倍）
            {QuoteFields.YJLX,FieldValueColor.SelfRiseValue},//货币型基金单位折溢价率
            {QuoteFields.buy_in,FieldValueColor.SelfRiseValue},//基金折扣套利买场内卖出价格
            {QuoteFields.buy_out,FieldValueColor.SelfRiseValue},//基金折扣套利买场外卖出价格
            {QuoteFields.GDRSBHL,FieldValueColor.SelfRiseValueK1Blue},//股东人数比上次增幅
            {QuoteFields.YYLRZZL,FieldValueColor.SelfRiseValueK1Blue},//营业利润增长率
            {QuoteFields.ROE,FieldValueColor.SelfRiseValueK1Blue},//ROE
            {QuoteFields.TZXJLJE,FieldValueColor.SelfRiseValueK1Blue},//投资现金流净额（近四季度）
            {QuoteFields.CZXJLJE,FieldValueColor.SelfRiseValueK1Blue},//筹资现金流净额（近四季度）
            {QuoteFields.CDR_LTG,FieldValueColor.ColorWhite},//CDR流通股
            {QuoteFields.CDR_LTBH,FieldValueColor.ColorWhite},//CDR流通比例
            {QuoteFields.CDR_HGBL,FieldValueColor.ColorWhite},//CDR换股比例
            {QuoteFields.CDR_YJL,FieldValueColor.SelfRiseValueK1Blue},//CDR溢价率
            {QuoteFields.futures_base_diff,FieldValueColor.SelfRiseValueK1Blue},//基差	
            {QuoteFields.spot_price,FieldValueColor.ColorWhite},//现货价	
            {QuoteFields.QZXCCBHL,FieldValueColor.ColorWhite},//权证行策策略例
            {QuoteFields.JYHBDW,FieldValueColor.ColorWhite},//交易活跃度排名
            {QuoteFields.ZXDW,FieldValueColor.ColorWhite},//折算单位
            {QuoteFields.TGTQ,FieldValueColor.ColorWhite},//标的提前 SecurityStatus_UnderlySecurityAdvance
           { QuoteFields.AfterVolume,FieldValueColor.ColorWhite},//盘后成交量
           { QuoteFields.AfterMoney,FieldValueColor.ColorWhite},//盘后金额
            {QuoteFields.krise_percent,FieldValueColor.SelfRiseValueK1Blue},//kc50		rise_per_millisecond涨跌幅对冲
            {QuoteFields.JJDWJZ,FieldValueColor.AutoStockColor},//基金单位净值
            {QuoteFields.JJLJJZ,FieldValueColor.AutoStockColor},//基金累计净值
            {QuoteFields.WFDWSY,FieldValueColor.ColorWhite},//基金万份单位收益
            {QuoteFields.QRNHSY,FieldValueColor.ColorWhite},//基金七日年化收益
            {QuoteFields.JJTGL,FieldValueColor.AutoStockColor},//基金托管人
            {QuoteFields.JJGLR,FieldValueColor.AutoStockColor},//基金管理人
            {QuoteFields.JJZF,FieldValueColor.SelfRiseValueK1Blue},//基金增幅
            {QuoteFields.PPJ,FieldValueColor.SelfRiseValue},//基金PPJ
            {QuoteFields.ZPJJL,FieldValueColor.ColorWhite},//主披沙金量
            {QuoteFields.ZPJJJE,FieldValueColor.ColorWhite},//主披沙金额
            {QuoteFields.ZPWPPL,FieldValueColor.SelfRiseValueK1Blue},//主破盘量
            {QuoteFields.ZPWPPJE,FieldValueColor.SelfRiseValueK1Blue},//主破盘金额
            {QuoteFields.WPJJL,FieldValueColor.ColorWhite},//无批沙资量
            {QuoteFields.WPJJJE,FieldValueColor.ColorWhite},//无破沙金额
            {QuoteFields.WPWPPL,FieldValueColor.SelfRiseValueK1Blue},//无破盘量
            {QuoteFields.WPWPPJE,FieldValueColor.SelfRiseValueK1Blue},//无破盘金额
            {QuoteFields.JZZPJJLBZ,FieldValueColor.ColorWhite},//基金增披此利比值
            {QuoteFields.SCZTTIME,FieldValueColor.ColorWhite},//首次涨停时间
            {QuoteFields.ZZZTTIME,FieldValueColor.ColorWhite},//最终住停时间
            {QuoteFields.RiseLimitType,FieldValueColor.ColorWhite},//首板情绪标签
            {QuoteFields.RiseLimitState,FieldValueColor.ColorWhite},//首板情绪标签
           {QuoteFields.GZJG,FieldValueColor.ColorWhite},//到期执行价
           {QuoteFields.GM,FieldValueColor.ColorWhite},//规模
            {QuoteFields.ZGQSR,FieldValueColor.ColorWhite},//最终到期日
            {QuoteFields.SYGM,FieldValueColor.ColorWhite},//剩余规模
           {QuoteFields.CZJZ,FieldValueColor.ColorWhite},//初始权证价值
           {QuoteFields.QQJZ,FieldValueColor.ColorWhite},//权证内在价值
            {QuoteFields.PZ,FieldValueColor.ColorWhite},//权证行权比例，每一标的证券对应的权证份额，
            {QuoteFields.ZQYE,FieldValueColor.ColorWhite},//实际权证杠杆倍数
            {QuoteFields.ZGJC,FieldValueColor.ColorWhite},//杠杆倍数
            {QuoteFields.ZGJG,FieldValueColor.ZGJGColor},//诱多
            {QuoteFields.ZGZF,FieldValueColor.SelfRiseValueK1Blue},//最高涨幅	
            {QuoteFields.ZGJZ,FieldValueColor.ColorWhite},//最高净值	
            {QuoteFields.ZGYJ,FieldValueColor.SelfRiseValueK1Blue},//多头盈亏	
            {QuoteFields.TLKJ,FieldValueColor.ColorWhite},//头寸空间
            {QuoteFields.SQSY,FieldValueColor.SelfRiseValueK1Blue},//送桥收益
            {QuoteFields.JingLiuRu,FieldValueColor.SelfRiseValueK1Blue},//	净流入
            {QuoteFields.DadanLiuRu,FieldValueColor.ColorRed},//	大单流入
            {QuoteFields.DadanLiuChu,FieldValueColor.ColorGreen},//	大单流出
            {QuoteFields.DadanJingE,FieldValueColor.SelfRiseValueK1Blue},//	 大单净额
            {QuoteFields.DadanJingEZhanbi,FieldValueColor.SelfRiseValueK1Blue},//	 大单净额占比
            {QuoteFields.DadanZongE,FieldValueColor.ColorWhite},//	  大单总额
            {QuoteFields.DadanZongEZhanbi,FieldValueColor.SelfRiseValueK1Blue},//	  大单总额占比
            {QuoteFields.ZhongdanLiuru,FieldValueColor.ColorRed},//	中单流入
            {QuoteFields.ZhongdanLiuchu,FieldValueColor.ColorGreen},//	  中单流出
            {QuoteFields.ZhongdanJingE,FieldValueColor.SelfRiseValueK1Blue},//	中单净额
            {QuoteFields.ZhongdanJingEZhanbi,FieldValueColor.SelfRiseValueK1Blue},//	中单净额占比
            {QuoteFields.ZhongdanZongE,FieldValueColor.ColorWhite},//	中单总额
            {QuoteFields.ZhongdanZongEZhanbi,FieldValueColor.SelfRiseValueK1Blue},//中单总额占比
            {QuoteFields.XiaodanJingE,FieldValueColor.SelfRiseValueK1Blue},//	小单净额
            {QuoteFields.XiaodanJingEZhanbi,FieldValueColor.SelfRiseValueK1Blue},//	小单净额占比
            {QuoteFields.XiaodanZongE,FieldValueColor.ColorWhite},//	小单总额
            {QuoteFields.XiaodanZongEZhanbi,FieldValueColor.SelfRiseValueK1Blue},//小单总额占比
            {QuoteFields.XiaodanLiuru,FieldValueColor.ColorRed},//	小单流入
            {QuoteFields.XiaodanLiuchu,FieldValueColor.ColorGreen},//	小单流出
            {QuoteFields.JRZCZB,FieldValueColor.SelfRiseValueK1Blue},//近日主力成本
            {QuoteFields.JRPM,FieldValueColor.ColorWhite},//近日排名
            {QuoteFields.RZCZB2,FieldValueColor.SelfRiseValueK1Blue},//近2日主力成本
            {QuoteFields.RPM2,FieldValueColor.ColorWhite},//近2日排名
            {QuoteFields.RZF2,FieldValueColor.SelfRiseValueK1Blue},//	近2日涨跌幅
            {QuoteFields.RZCZB3,FieldValueColor.SelfRiseValueK1Blue},//近3日主力成本
            {QuoteFields.RPM3,FieldValueColor.ColorWhite},//近3日排名
            {QuoteFields.RZF3,FieldValueColor.SelfRiseValueK1Blue},//近3日涨跌幅			
            {QuoteFields.RZCZB5,FieldValueColor.SelfRiseValueK1Blue},//近5日主力成本
            {QuoteFields.RPM5,FieldValueColor.ColorWhite},//近5日排名
            {QuoteFields.RZF5,FieldValueColor.SelfRiseValueK1Blue},//近5日涨跌幅
            {QuoteFields.RZCZB10,FieldValueColor.SelfRiseValueK1Blue},//近10日主力成本	
            {QuoteFields.RPM10,FieldValueColor.ColorWhite},//近10日排名
            {QuoteFields.RZF10,FieldValueColor.SelfRiseValueK1Blue},//近10日涨跌幅
            {QuoteFields.ZHANGDIFU_5D,FieldValueColor.SelfRiseValueK1Blue},//五日幅度
            {QuoteFields.ZHANGDIFU_10D,FieldValueColor.SelfRiseValueK1Blue},//十日幅度
            {QuoteFields.ZHANGDIFU_20D,FieldValueColor.SelfRiseValueK1Blue},//二十日幅度
            {QuoteFields.price_earnings_ttm,FieldValueColor.ColorWhite},//市盈率 _TTM
            {QuoteFields.TodayHighestPercentage,FieldValueColor.SelfRiseValueK1Blue},//当日最高涨幅
            {QuoteFields.TodayHighestPercentageDifference,FieldValueColor.SelfRiseValueK1Blue},//当日最高涨幅差
            {QuoteFields.PriceCageUpLimit,FieldValueColor.SelfRiseValue},//价格缰上限（只有港股有）		
            {QuoteFields.PriceCageDownLimit,FieldValueColor.SelfRiseValue},//价格ヤ带下限（只有港股有）
        };
    }
}
