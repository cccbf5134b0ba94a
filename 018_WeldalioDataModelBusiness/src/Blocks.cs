/*
 * Gathers the program's board catalogue in one place. Each Block is built from an integer code and
 * a display name, and a few also take a dotted key such as "Common.Rate" between the two. Callers
 * reach these boards through named static fields instead of repeating the numbers. Beside the
 * single boards sit grouped lists for regions, industries, concepts, index constituents and
 * forty-one numbered custom boards, plus a dictionary that gives the first eight custom boards a
 * string each. The class has no methods, so there is no call order to keep. All state is static,
 * shared across the process, and built once when the type is first initialized.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// Holds only static members and declares no constructor, so C# still supplies a public
    /// parameterless one. An instance made that way carries no state of its own, and every field is
    /// reached through the type name. Being sealed, the class can't be subclassed to add boards, so
    /// a new entry goes here as another static field or list item. The nested StockWithName class
    /// is the only type declared inside it.
    /// </summary>
    public sealed class Blocks
    {
        /// <summary>
        /// Code -100 belongs to this field alone, but the two stock-pool siblings further down take
        /// -101 and -102, right beside it. Any check for this value therefore has to compare the
        /// exact code. A test such as code &lt;= -100 would also match both pools, for example
        /// -101.
        /// </summary>
        public static readonly Block bad = new Block(-100, "");
        /// <summary>
        /// Negative codes in this class run from -1 through -22, then -24, -30 through -48, -60 and
        /// -61, plus -100 to -102. No field uses -23, -25 to -29 or -49 to -59. No negative code is
        /// shared by two fields, so a new negative board can take one of the free values without a
        /// clash. Several positive codes, by contrast, are shared, as the notes further down
        /// record.
        /// </summary>
        public static readonly Block my_favourite = new Block(-1, "自选股");
        /// <summary>
        /// Static readonly fields are assigned in the order they are written, all during the one
        /// type initialization, and none of their references can be replaced afterwards. No
        /// initializer here reads another field, so reordering declarations is harmless as the code
        /// stands. An initializer that read a field declared below it would see null, because that
        /// field would not yet have been assigned.
        /// </summary>
        public static readonly Block my_recent = new Block(-2, "最近浏览");
        /// <summary>
        /// 关联报价
        /// </summary>
        public static readonly Block industry_type = new Block(-3, "关联报价");
        /// <summary>
        /// Unlike most of its neighbours, this field has no doc comment. Its code, -4, is used by
        /// no other field, so a lookup by code resolves only to this board and its label. Renaming
        /// the field has no effect at runtime, but changing -4 changes the code that every
        /// reference to market_type carries.
        /// </summary>
        public static readonly Block market_type = new Block(-4, "市场列表");
        /// <summary>
        /// 中港对比
        /// </summary>
        public static readonly Block china_hongkong_compare = new Block(-5, "中港对比");
        /// <summary>
        /// 今日关注
        /// </summary>
        public static readonly Block today_focus_block = new Block(-6, "今日关注");
        /// <summary>
        /// 近期热点
        /// </summary>
        public static readonly Block recent_focus_block = new Block(-7, "近期热点");
        /// <summary>
        /// 策略集锦
        /// </summary>
        public static readonly Block jgc = new Block(-8, "策略集锦");
        /// <summary>
        /// The stock-pool family is not numbered consecutively: stock_pool takes -10, while the two
        /// pools declared after it take -101 and -102. The values from -11 onward are held by
        /// iWencai and the fields that follow it. A range test such as -20 &lt;= code &amp;&amp;
        /// code &lt;= -10 would catch stock_pool but miss the other two pools, and it would also
        /// catch unrelated boards such as iWencai at -11. Grouping the pools needs their three
        /// codes listed explicitly.
        /// </summary>
        public static readonly Block local_securities = new Block(-9, "列表");
        /// <summary>
        /// 利空股票池
        /// </summary>
        public static readonly Block stock_pool = new Block(-10, "利空股票池");
        /// <summary>
        /// 复牌股票池
        /// </summary>
        public static readonly Block MultitrayStock_pool = new Block(-101, "复牌股票池");
        /// <summary>
        /// 业绩预增股票池
        /// </summary>
        public static readonly Block AchievementStock_pool = new Block(-102, "业绩预增股票池");
        /// <summary>
        /// i问财
        /// </summary>
        public static readonly Block iWencai = new Block(-11, "i问财");
        /// <summary>
        /// AI相似个股
        /// </summary>
        public static readonly Block ai_similiarty_type = new Block(-12, "AI相似个股");
        /// <summary>
        /// AI共同板块
        /// </summary>
        public static readonly Block ai_similarty_belong_block_type = new Block(-13, "共同板块");

        /// <summary>
        /// 次新股
        /// </summary>
        public static readonly Block SecondaryStockPool = new Block(-14, "次新股");
        /// <summary>
        /// 新股发行
        /// </summary>
        public static readonly Block UnlistedStockPool = new Block(-15, "新股发行");
        /// <summary>
        /// 机构小公募
        /// </summary>
        public static readonly Block jigouxiaogongmu_bonds = new Block(-16, "机构小公募");
        /// <summary>
        /// 领涨行业
        /// </summary>
        public static readonly Block lzhy = new Block(-17, "领涨行业");
        /// <summary>
        /// 领涨概念
        /// </summary>
        public static readonly Block lzgn = new Block(-18, "领涨概念");
        /// <summary>
        /// 涨停个股
        /// </summary>
        public static readonly Block MarketView_ZTGG = new Block(-19, "涨停个股");
        /// <summary>
        /// 炸板个股
        /// </summary>
        public static readonly Block MarketView_ZBGG = new Block(-20, "炸板个股");
        /// <summary>
        /// 全屏行情的历史最高
        /// </summary>
        public static readonly Block full_screen_type_history_highest = new Block(-21, "历史最高");
        /// <summary>
        /// 全屏行情的陆股通
        /// </summary>
        public static readonly Block full_screen_type_lgt = new Block(-22, "陆股通");
        /// <summary>
        /// 全屏行情的重仓
        /// </summary>
        public static readonly Block full_screen_type_zc = new Block(-24, "重仓");
        /// <summary>
        /// 港股24H热门
        /// </summary>
        public static readonly Block HkHomePage_24H = new Block(-30, "24H热门");
        /// <summary>
        /// 港股知名公司
        /// </summary>
        public static readonly Block HkHomePage_ZMGS = new Block(-31, "知名公司");
        /// <summary>
        /// 港股AH股
        /// </summary>
        public static readonly Block HkHomePage_AH = new Block(-32, "AH股");
        /// <summary>
        /// 港股主板
        /// </summary>
        public static readonly Block HkHomePage_ZB = new Block(-33, "主板");
        /// <summary>
        /// 港股创业板
        /// </summary>
        public static readonly Block HkHomePage_CYB = new Block(-34, "创业板");
        /// <summary>
        /// 港股已上市新股
        /// </summary>
        public static readonly Block HkHomePage_SSXG = new Block(-35, "已上市新股");
        /// <summary>
        /// 港股港股打新
        /// </summary>
        public static readonly Block HkHomePage_GGDX = new Block(-36, "港股打新");
        /// <summary>
        /// 领涨板块
        /// </summary>
        public static readonly Block lzbk = new Block(-37, "领涨板块");
        /// <summary>
        /// 领跌板块
        /// </summary>
        public static readonly Block ldbk = new Block(-38, "领跌板块");
        /// <summary>
        /// ETF的十大重仓股
        /// </summary>
        public static readonly Block ETF_heavystock = new Block(-39, "十大重仓股");
        /// <summary>
        /// 分时图公告的涨停复盘
        /// </summary>
        public static readonly Block my_limitUp = new Block(-40, "涨停复盘");
        /// <summary>
        /// 用户自定义策略信号标的
        /// </summary>
        public static readonly Block LocalStrategy = new Block(-41, "本地策略");

        /// <summary>
        /// ETF持仓股
        /// </summary>
        public static readonly Block ETFHoldSharesStock = new Block(-42, "持仓股");
        /// <summary>
        /// 涨停榜
        /// </summary>
        public static readonly Block limitup_limit_up = new Block(-43, "涨停榜");
        /// <summary>
        /// 涨停冲刺
        /// </summary>
        public static readonly Block limitup_sprint = new Block(-44, "涨停冲刺");
        /// <summary>
        /// 连扳池
        /// </summary>
        public static readonly Block limitup_even_board = new Block(-45, "连扳池");
        /// <summary>
        /// 炸板池
        /// </summary>
        public static readonly Block limitup_bomb_board = new Block(-46, "炸板池");
        /// <summary>
        /// 跌停池
        /// </summary>
        public static readonly Block limitup_limit_down = new Block(-47, "跌停池");
        /// <summary>
        /// 连板天梯
        /// </summary>
        public static readonly Block even_plate_ladder = new Block(-48, "连板天梯");

        /// <summary>
        /// 用户主页的持仓股栏目
        /// </summary>
        public static readonly Block HoldStock = new Block(-60, "持仓股");
        /// <summary>
        /// 期权异动: the option watch board's client-side list
        /// </summary>
        public static readonly Block OptionWatchAssist = new Block(-61, "期权异动");
        /// <summary>
        /// 陆股通ETF板块
        /// </summary>
        public static readonly Block LGTETF = new Block(50180, "陆股通ETF");
        /// <summary>
        /// 陆股通信托基金
        /// </summary>
        public static readonly Block LGTXTJJ = new Block(50179, "陆股通信托基金");
        /// <summary>
        /// 全部A股
        /// </summary>
        public static readonly Block sh_sz_bj = new Block(50854, "全部A股");
        /// <summary>
        /// The combined and per-exchange A and B share boards use the small codes 14, 15, 21, 22,
        /// 27 and 28, while the all-A board just above uses 50854. Code size follows no rule in
        /// this class: small values such as 4, 8 and 16 also name closed funds, Hong Kong
        /// constituents and bonds. Any grouping therefore has to match exact codes rather than
        /// ranges.
        /// </summary>
        public static readonly Block sh_sz_a = new Block(14, "沪深A股");
        /// <summary>
        /// 全部B股
        /// </summary>
        public static readonly Block sh_sz_b = new Block(15, "全部B股");
        /// <summary>
        /// 沪市A股
        /// </summary>
        public static readonly Block sh_a = new Block(21, "沪市A股");
        /// <summary>
        /// 深市A股
        /// </summary>
        public static readonly Block sz_a = new Block(27, "深市A股");
        /// <summary>
        /// 沪市B股
        /// </summary>
        public static readonly Block sh_b = new Block(22, "沪市B股");
        /// <summary>
        /// 深市B股
        /// </summary>
        public static readonly Block sz_b = new Block(28, "深市B股");
        /// <summary>
        /// 沪市退市
        /// </summary>
        public static readonly Block sh_t = new Block(56262, "风险警示");
        /// <summary>
        /// 深市退市
        /// </summary>
        public static readonly Block sz_t = new Block(56263, "退市整理");
        /// <summary>
        /// ST板块
        /// </summary>
        public static readonly Block st_block = new Block(55429, "ST板块");
        /// <summary>
        /// At 210, this is the only three-digit code among the index boards. The Shanghai and
        /// Shenzhen index boards below use 52793 and 52792, and the series boards use 52797 to
        /// 52799. index_stocks_list mixes the same two styles, with codes 199, 203, 204 and 205
        /// next to five-digit ones, so none of these boards can be picked out by a numeric range.
        /// </summary>
        public static readonly Block sh_sz_index = new Block(210, "A股指数");
        /// <summary>
        /// 上证指数
        /// </summary>
        public static readonly Block sh_index = new Block(52793, "上证指数");
        /// <summary>
        /// 深圳指数
        /// </summary>
        public static readonly Block sz_index = new Block(52792, "深圳指数");
        /// <summary>
        /// 港指指数
        /// </summary>
        public static readonly Block hk_index = new Block(12, "港指指数");
        /// <summary>
        /// 全部美股
        /// </summary>
        public static readonly Block all_usa = new Block(56391, "全部美股");
        /// <summary>
        /// 深股通
        /// </summary>
        public static readonly Block sz_hk = new Block(54047, "深股通");
        /// <summary>
        /// 港股通(深)
        /// </summary>
        public static readonly Block hk_sz = new Block(54045, "港股通(深)");
        /// <summary>
        /// 港股通(沪)
        /// </summary>
        public static readonly Block qs_hk_through = new Block(55826, "港股通(沪)");

        /// <summary>
        /// 港股通（深）
        /// </summary>
        public static readonly Block qs_hk_sz = new Block(54046, "港股通(深)");

        /// <summary>
        /// 沪市CDR
        /// </summary>
        public static readonly Block cdr_sh = new Block(52525, "沪市CDR");
        /// <summary>
        /// 深市CDR
        /// </summary>
        public static readonly Block cdr_sz = new Block(52520, "深市CDR");
        /// <summary>
        /// 沪伦通
        /// </summary>
        public static readonly Block cdr_sh_ld = new Block(52347, "沪伦通");
        /// <summary>
        /// CDR_all
        /// </summary>
        public static readonly Block cdr_all = new Block(52521, "CDR");
        /// <summary>
        /// 上证系列指数
        /// </summary>
        public static readonly Block shxl_index = new Block(52799, "上证系列指数");
        /// <summary>
        /// 深证系列指数
        /// </summary>
        public static readonly Block szxl_index = new Block(52798, "深证系列指数");
        /// <summary>
        /// 中证系列指数
        /// </summary>
        public static readonly Block zzxl_index = new Block(52797, "中证系列指数");
        /// <summary>
        /// 北证系列指数
        /// </summary>
        public static readonly Block bjxl_index = new Block(49840, "北证系列指数");
        /// <summary>
        /// 上交所标的
        /// </summary>
        public static readonly Block sjsbd = new Block(56060, "上交所标的");
        /// <summary>
        /// 创业板
        /// </summary>
        public static readonly Block cyb = new Block(53220, "创业板");
        /// <summary>
        /// 中小版
        /// </summary>
        public static readonly Block zxb = new Block(61437, "中小版");
        /// <summary>
        /// 同花顺行业
        /// </summary>
        public static readonly Block jalsavan_hs_bk = new Block(49208, "A股板块");
        /// <summary>
        /// Uses the same code, 49208, as jalsavan_hs_bk above but a different name. Both fields
        /// therefore request the same board and differ only in the label shown. Likewise
        /// jalsavan_hs_bk_gn and gn_index_bk share 52830, hk_sz and qs_hk_sz carry the same name with
        /// codes 54045 and 54046, and basic_foregin_exchange and GolbalExrate share 55493. Changing
        /// one code of such a pair does not change its twin.
        /// </summary>
        public static readonly Block jalsavan_hszs_bk = new Block(49208, "同花顺指数");
        /// <summary>
        /// 行业指数
        /// </summary>
        public static readonly Block hy_index_bk = new Block(52831, "行业指数");
        /// <summary>
        /// 概念指数
        /// </summary>
        public static readonly Block gn_index_bk = new Block(52830, "概念指数");
        /// <summary>
        /// 大盘风向
        /// </summary>
        public static readonly Block dp_fx_bk = new Block(54152, "大盘风向");
        /// <summary>
        /// 地域指数
        /// </summary>
        public static readonly Block dy_index_bk = new Block(57339, "地域指数");
        /// <summary>
        /// 沪深概念
        /// </summary>
        public static readonly Block jalsavan_hs_bk_gn = new Block(52830, "沪深概念板块");
        /// <summary>
        /// 全部港股
        /// </summary>
        public static readonly Block hk_all = new Block(11, "全部港股");
        /// <summary>
        /// 红筹股
        /// </summary>
        public static readonly Block hk_hcg = new Block(9, "红筹股");
        /// <summary>
        /// 国企H股
        /// </summary>
        public static readonly Block hk_gqhg = new Block(10, "国企H股");
        /// <summary>
        /// 恒指成分股
        /// </summary>
        public static readonly Block hk_hzcfg = new Block(8, "恒指成分股");
        /// <summary>
        /// 主板
        /// </summary>
        public static readonly Block hk_main = new Block(61166, "港股主板");
        /// <summary>
        /// 创业板
        /// </summary>
        public static readonly Block hk_cyb = new Block(61165, "港股创业板");
        /// <summary>
        /// 次新股
        /// </summary>
        public static readonly Block hk_cxg = new Block(52283, "港股次新股");
        /// <summary>
        /// 打新股
        /// </summary>
        public static readonly Block hk_dx = new Block(51902, "港股打新");
        /// <summary>
        /// 所有指数
        /// </summary>
        public static readonly Block hk_AllIndex = new Block(52329, "所有指数");
        /// <summary>
        /// 香港
        /// </summary>
        public static readonly Block hK_XHIndex = new Block(52332, "香港上市指数");
        /// <summary>
        /// 内地
        /// </summary>
        public static readonly Block hK_NDIndex = new Block(52331,"内地上市指数");
        /// <summary>
        /// 跨市场
        /// </summary>
        public static readonly Block hk_CrossIndex = new Block(52330, "跨市场指数");
        /// <summary>
        /// 沪股通
        /// </summary>
        public static readonly Block sh_through = new Block(55689, "沪股通");
        /// <summary>
        /// 港股通
        /// </summary>
        public static readonly Block hk_through = new Block(55812, "港股通(沪)");
        /// <summary>
        /// 牛熊证
        /// </summary>
        public static readonly Block hk_nxz = new Block(61161, "港股牛熊证");
        /// <summary>
        /// 认股证
        /// </summary>
        public static readonly Block hk_rgz = new Block(61164, "港股认股证");
        /// <summary>
        /// 港股同花顺指数
        /// </summary>
        public static readonly Block HK_JALSAVAN = new Block(52291, "港股同花顺指数");
        /// <summary>
        /// 港股行业指数
        /// </summary>
        public static readonly Block HK_HY = new Block(52297, "港股行业指数");
        /// <summary>
        /// 港股概念指数
        /// </summary>
        public static readonly Block HK_GN = new Block(52296, "港股概念指数");
        /// <summary>
        /// 港股特色指数
        /// </summary>
        public static readonly Block HK_TS = new Block(52289, "港股特色指数");
        /// <summary>
        /// Several ETF boards exist side by side with unrelated codes: this one at 51797, etf_fund
        /// at 53235, UsaETF at 54163 (built with the three-argument form), ETFHoldSharesStock at
        /// -42 and ETF_heavystock at -39. The code 51797 sits one below rzrq_fund's 51798, but
        /// nothing in the class links adjacent codes. Choosing among these boards means picking the
        /// field, not working out a number.
        /// </summary>
        public static readonly Block HK_ETF = new Block(51797, "香港ETF");
        /// <summary>
        /// 深港通成交前十
        /// </summary>
        public static readonly Block SGT_Trans_Vol_Top10 = new Block(53974, "深股通成交前十");
        /// <summary>
        /// 沪港通成交前十
        /// </summary>
        public static readonly Block HGT_Trans_Vol_Top10 = new Block(54139, "沪股通成交前十");
        /// <summary>
        /// 重要指数
        /// </summary>
        public static readonly Block important_index = new Block(54149, "重要指数");
        /// <summary>
        /// 知名美股
        /// </summary>
        public static readonly Block famous_usa_stock = new Block(54148, "Product.WellKnownUsa", "知名美股");
        /// <summary>
        /// 深沪封闭式基金
        /// </summary>
        public static readonly Block sh_sz_close_fund = new Block(6, "沪深封闭式基金");
        /// <summary>
        /// 沪市封闭式基金
        /// </summary>
        public static readonly Block sh_close_fund = new Block(4, "上海封闭基金");
        /// <summary>
        /// 深市封闭式基金
        /// </summary>
        public static readonly Block sz_close_fund = new Block(5, "深圳封闭基金");
        /// <summary>
        /// LOFS基金
        /// </summary>
        public static readonly Block lofs_fund = new Block(61324, "lofs基金");
        /// <summary>
        /// T＋0基金
        /// </summary>
        public static readonly Block t_zero_fund = new Block(55564, "t+0基金");
        /// <summary>
        /// ETF基金
        /// </summary>
        public static readonly Block etf_fund = new Block(53235, "ETF基金");
        /// <summary>
        /// 分级基金
        /// </summary>
        public static readonly Block classification_fund = new Block(55313, "分级基金");
        /// <summary>
        /// 外汇的基本汇率
        /// </summary>
        public static readonly Block basic_foregin_exchange = new Block(55493, "基本汇率");
        /// <summary>
        /// 黄金的金交所板块
        /// </summary>
        public static readonly Block shanghai_gold_exchange = new Block(54145, "金交所");
        /// <summary>
        /// 黄金的伦交所板块
        /// </summary>
        public static readonly Block london_gold_exchange = new Block(54370, "伦敦金");
        /// <summary>
        /// 沪深REITs
        /// </summary>
        public static readonly Block reits_hs = new Block(51356, "沪深REITs");
        /// <summary>
        /// 沪市REITs
        /// </summary>
        public static readonly Block reits_h = new Block(51121, "上证REITs");
        /// <summary>
        /// 深市REITs
        /// </summary>
        public static readonly Block reits_s = new Block(51104, "深证REITs");

        /// <summary>
        /// 股指期货
        /// </summary>
        public static readonly Block index_futures = new Block(56158, "股指期货");
        /// <summary>
        /// 国债期货
        /// </summary>
        public static readonly Block country_futures = new Block(56159, "国债期货");
        /// <summary>
        /// 上期夜盘
        /// </summary>
        public static readonly Block shang_night = new Block(55502, "上期夜盘");
        /// <summary>
        /// 大商夜盘
        /// </summary>
        public static readonly Block da_shang_night = new Block(55501, "大商夜盘");
        /// <summary>
        /// 郑商夜盘
        /// </summary>
        public static readonly Block zheng_shang_night = new Block(55500, "郑商夜盘");
        /// <summary>
        /// 外盘连续
        /// </summary>
        public static readonly Block foreign_futures = new Block(48059, "外盘期货连续");
        /// <summary>
        /// 期货综合排名
        /// </summary>
        public static readonly Block FuturesSummaryRank = new Block(57301, "期货综合排名");
        /// <summary>
        /// 股票型开放式基金
        /// </summary>
        public static readonly Block security_otc_fund = new Block(61287, "股票型开放式基金");
        /// <summary>
        /// 债券型开放式基金
        /// </summary>
        public static readonly Block bond_otc_fund = new Block(61286, "债券型开放式基金");
        /// <summary>
        /// 货币型开放式基金
        /// </summary>
        public static readonly Block currency_otc_fund = new Block(52771, "货币型开放式基金");


        /// <summary>
        /// 期货主力合约
        /// </summary>
        public static readonly Block future_main_force = new Block(51936, "期货主力");
        /// <summary>
        /// 上期所
        /// </summary>
        public static readonly Block shang_futures = new Block(54156, "上期所");
        /// <summary>
        /// 大商所
        /// </summary>
        public static readonly Block da_shang_futures = new Block(54155, "大商所");
        /// <summary>
        /// 郑商所
        /// </summary>
        public static readonly Block zheng_shang_futures = new Block(54154, "郑商所");
        /// <summary>
        /// 上能源
        /// </summary>
        public static readonly Block ShanghaiEngery = new Block(54157, "上能源");
        /// <summary>
        /// 广州期货
        /// </summary>
        public static readonly Block GuangZhouFutures = new Block(54158, "广期所");
        /// <summary>
        /// 金融期货
        /// </summary>
        public static readonly Block jinrong_futures = new Block(54153, "Common.jinrong_futures", "金融期货");
        /// <summary>
        /// 全球汇率
        /// </summary>
        public static readonly Block GolbalExrate = new Block(55493, "Common.Rate", "汇率");
        /// <summary>
        /// 全球美洲
        /// </summary>
        public static readonly Block GolbalUsa = new Block(48057, "Common.Usa", "美洲");
        /// <summary>
        /// 全球亚太
        /// </summary>
        public static readonly Block GolbalAsia = new Block(61159, "Common.Asia", "亚太");
        /// <summary>
        /// 全球欧非中东
        /// </summary>
        public static readonly Block GolbalEurope = new Block(57297, "Common.Europe", "欧非中东");
        /// <summary>
        /// 全球商品
        /// </summary>
        public static readonly Block GolbalShangping = new Block(48058, "Common.Shangping", "商品");
        /// <summary>
        /// 全球大中华
        /// </summary>
        public static readonly Block GolbalBigChina = new Block(57299, "Common.BigChina", "大中华");

        /// <summary>
        /// 指标股
        /// </summary>
        public static readonly Block index_stock = new Block(198, "指标股");
        /// <summary>
        /// 标普成份股
        /// </summary>
        public static readonly Block UsaBPCFG = new Block(55722, "Common.UsaBPCFG", "标普成份股");
        /// <summary>
        /// 道指成份股
        /// </summary>
        public static readonly Block UsaDZCFG = new Block(55720, "Common.UsaDZCFG", "道指成份股");
        /// <summary>
        /// 纳指股票
        /// </summary>
        public static readonly Block UsaNZCFG = new Block(55721, "Common.UsaNZCFG", "纳指股票");
        /// <summary>
        /// 中概股
        /// </summary>
        public static readonly Block UsaZGG = new Block(56051, "Common.UsaZGG", "中概股");
        /// <summary>
        /// 美国ETF
        /// </summary>
        public static readonly Block UsaETF = new Block(54163, "Common.UsaETF", "ETF");
        /// <summary>
        /// 所有英股
        /// </summary>
        public static readonly Block all_uk_stock = new Block(53249, "全部英股");
        /// <summary>
        /// Carries the same label as all_uk_stock but code 52271 instead of 53249, so only the code
        /// tells the two apart. A lookup by name returns whichever of them the search meets first,
        /// while a lookup by code separates them. Its code sits close to the UK boards below it,
        /// famous_uk_stock at 52277 and england_GDR at 52275, while all_uk_stock stands apart at
        /// 53249.
        /// </summary>
        public static readonly Block all_uk_stock1 = new Block(52271, "全部英股");
        /// <summary>
        /// 知名英股
        /// </summary>
        public static readonly Block famous_uk_stock = new Block(52277, "知名英股");
        /// <summary>
        /// 伦交所GDR
        /// </summary>
        public static readonly Block england_GDR = new Block(52275, "伦交所GDR");
        /// <summary>
        /// 沪伦通GDR
        /// </summary>
        public static readonly Block cn_GDR = new Block(52147, "沪伦通GDR");
        /// <summary>
        /// 已发行的沪伦通英股GDR
        /// </summary>
        public static readonly Block already_GDR = new Block(52163, "已发沪伦通");
        /// <summary>
        /// 融资融券
        /// </summary>
        public static readonly Block rzrq = new Block(52820, "融资融券");
        /// <summary>
        /// 陆股通
        /// </summary>
        public static readonly Block lgt = new Block(53606, "陆股通");
        /// <summary>
        /// 两融基金
        /// </summary>
        public static readonly Block rzrq_fund = new Block(51798, "两融基金");
        /// <summary>
        /// 沪港通信托基金
        /// </summary>
        public static readonly Block HGTXTJJ = new Block(50202, "沪港通信托基金");
        /// <summary>
        /// 深港通信托基金
        /// </summary>
        public static readonly Block SGTXTJJ = new Block(50201, "深港通信托基金");

        /// <summary>
        /// A pairing of a security with a display name, used as the element type of jalsavan_zs. It is a
        /// plain mutable holder with no validation, so either property may be null.
        /// </summary>
        public class StockWithName
        {
            /// <summary>
            /// A public auto-property with a public setter. It starts null on a new instance, and
            /// any caller can overwrite it at any time. jalsavan_zs, the only list typed on this
            /// class, starts empty, and no member of this class adds to it. Code that reads its
            /// elements must handle an empty list and a null security.
            /// </summary>
            public Security security { get; set; }
            /// <summary>
            /// Stored independently of security: setting one property never updates the other, so
            /// if only one is changed the displayed name and the security can disagree. This
            /// property also starts null, and empty or duplicate values are accepted without any
            /// check.
            /// </summary>
            public string name { get; set; }
        }

        /// <summary>
        /// Holds 33 regional boards with codes from 72 to 106; 77 and 97 are absent. The order is
        /// the one written here, not code order. 黑龙江 (74) comes after 河南 (84), and 深圳 (78), 广东其它
        /// (79), 浦东 (98) and 上海其它 (99) come last, so a binary search by code or a step to the next
        /// code would go wrong. The field is not readonly, so any code can replace the whole list
        /// or add and remove entries at runtime, and every reader in the process sees the change.
        /// </summary>
        public static List<Block> region_stocks_list = new List<Block>
        {
            new Block(72,"安徽"),
            new Block(73,"北京"),
            new Block(75,"福建"),
            new Block(76,"甘肃"),
            new Block(80,"广西"),
            new Block(81,"贵州"),
            new Block(82,"海南"),
            new Block(83,"河北"),
            new Block(84,"河南"),
            new Block(74,"黑龙江"),
            new Block(85,"湖北"),
            new Block(86,"湖南"),
            new Block(87,"吉林"),
            new Block(88,"江苏"),
            new Block(89,"江西"),
            new Block(90,"辽宁"),
            new Block(91,"内蒙古"),
            new Block(92,"宁夏"),
            new Block(93,"青海"),
            new Block(94,"山东"),
            new Block(95,"山西"),
            new Block(96,"陕西"),
            new Block(100,"四川"),
            new Block(101,"天津"),
            new Block(102,"西藏"),
            new Block(103,"新疆"),
            new Block(104,"云南"),
            new Block(105,"浙江"),
            new Block(106,"重庆"),
            new Block(78,"深圳"),
            new Block(79,"广东其它"),
            new Block(98,"浦东"),
            new Block(99,"上海其它"),
        };

        /// <summary>
        /// Holds 66 industry boards. The list starts at 57294, then runs from 57292 down to 57229
        /// with 57293 absent, and ends with 55602 (国防军工). The descending run has one break, where
        /// 57283 is written before 57284. Code that assumes descending order, or finds a board by
        /// its position, would misplace those two; matching by code avoids this. Like the other
        /// lists, this is a static field that is not readonly, and its contents can change.
        /// </summary>
        public static List<Block> Industry_stocks_list = new List<Block>
        {
            new Block(57294,"种植业与林业"),
            new Block(57292,"养殖业"),
            new Block(57291,"农产品加工"),
            new Block(57290,"农业服务"),
            new Block(57289,"煤炭开采"),
            new Block(57288,"石油矿业开采"),
            new Block(57287,"采掘服务"),
            new Block(57286,"基础化学"),
            new Block(57285,"化学制品"),
            new Block(57283,"化工新材料"),
            new Block(57284,"化工合成材料"),
            new Block(57282,"钢铁"),
            new Block(57281,"有色冶炼加工"),
            new Block(57280,"新材料"),
            new Block(57279,"建筑材料"),
            new Block(57278,"建筑装饰"),
            new Block(57277,"通用设备"),
            new Block(57276,"专用设备"),
            new Block(57275,"仪器仪表"),
            new Block(57274,"电气设备"),
            new Block(57273,"半导体及元件"),
            new Block(57272,"光学光电子"),
            new Block(57271,"其他电子"),
            new Block(57270,"电子制造"),
            new Block(57269,"汽车整车"),
            new Block(57268,"汽车零部件"),
            new Block(57267,"非汽车交运"),
            new Block(57266,"交运设备服务"),
            new Block(57265,"通信设备"),
            new Block(57264,"计算机设备"),
            new Block(57263,"白色家电"),
            new Block(57262,"视听器材"),
            new Block(57261,"饮料制造"),
            new Block(57260,"食品加工制造"),
            new Block(57259,"纺织制造"),
            new Block(57258,"服装家纺"),
            new Block(57257,"造纸"),
            new Block(57256,"包装印刷"),
            new Block(57255,"家用轻工"),
            new Block(57254,"化学制药"),
            new Block(57253,"中药"),
            new Block(57252,"生物制品"),
            new Block(57251,"医药商业"),
            new Block(57250,"医疗器械服务"),
            new Block(57249,"电力"),
            new Block(57248,"燃气水务"),
            new Block(57247,"环保工程"),
            new Block(57246,"港口航运"),
            new Block(57245,"公路铁路运输"),
            new Block(57244,"公交"),
            new Block(57243,"机场航运"),
            new Block(57242,"物流"),
            new Block(57241,"房地产开发"),
            new Block(57240,"园区开发"),
            new Block(57239,"银行"),
            new Block(57238,"保险及其他"),
            new Block(57237,"证券"),
            new Block(57236,"零售"),
            new Block(57235,"贸易"),
            new Block(57234,"景点及旅游"),
            new Block(57233,"酒店及餐饮"),
            new Block(57232,"通信服务"),
            new Block(57231,"计算机应用"),
            new Block(57230,"传媒"),
            new Block(57229,"综合"),
            new Block(55602,"国防军工"),
        };

        /// <summary>
        /// Concept boards are listed in no numeric order, and small codes such as 179 and 64 appear
        /// next to five-digit ones. Two entries reuse codes held by single fields: 55429 (ST板块)
        /// matches st_block, and 52820 (融资融券) matches rzrq. They are separate Block instances, so
        /// comparing such an entry with st_block by reference gives false. Whether an equality
        /// check treats the two as one depends on how Block defines Equals.
        /// </summary>
        public static List<Block> Idea_stocks_list = new List<Block>
        {
            new Block(56423,"3D打印"),
            new Block(56366,"4G"),
            new Block(56008,"O2O概念"),
            new Block(54807,"OLED"),
            new Block(55824,"P2P概念"),
            new Block(56255,"PM2.5"),
            new Block(55322,"PPP概念"),
            new Block(55429,"ST板块"),
            new Block(55612,"广东自贸区"),
            new Block(54053,"万达私有化"),
            new Block(53969,"微信小程序"),
            new Block(54057,"网约车"),
            new Block(53934,"王者荣耀"),
            new Block(53928,"白马股"),
            new Block(54044,"股权转让"),
            new Block(53972,"共享单车"),
            new Block(54516,"军民融合"),
            new Block(56345,"家用电器"),
            new Block(55086,"可燃冰"),
            new Block(53935,"MSCI概念"),
            new Block(54051,"蚂蚁金服概念"),
            new Block(54232,"区块链"),
            new Block(53941,"特色小镇"),
            new Block(53959,"雄安新区"),
            new Block(54540,"消费金融"),
            new Block(56084,"芯片替代"),
            new Block(53246,"医疗改革"),
            new Block(54341,"摘帽"),
            new Block(54320,"租售同权"),
            new Block(54231,"债转股"),
            new Block(55029,"中字头股票"),
            new Block(56050,"京津冀一体化"),
            new Block(55634,"西安自贸区"),
            new Block(52804,"新疆振兴"),
            new Block(56047,"粤港澳自贸区"),
            new Block(55320,"振兴东北"),
            new Block(55887,"中韩自贸区"),
            new Block(56035,"白酒"),
            new Block(56336,"草甘膦"),
            new Block(56021,"电子信息"),
            new Block(55831,"分散染料"),
            new Block(55524,"航运"),
            new Block(56176,"乳业"),
            new Block(56352,"碳纤维"),
            new Block(55913,"钛白粉"),
            new Block(56243,"创投"),
            new Block(55323,"地下管网"),
            new Block(55889,"电力改革"),
            new Block(55527,"东盟自贸区"),
            new Block(55708,"福建自贸区"),
            new Block(56349,"高端装备"),
            new Block(56009,"高铁"),
            new Block(55325,"高校"),
            new Block(55506,"供应链金融"),
            new Block(56360,"固废处理"),
            new Block(56028,"光伏概念"),
            new Block(55915,"国产软件"),
            new Block(54567,"互联网+"),
            new Block(56127,"互联网彩票"),
            new Block(56040,"沪港通概念"),
            new Block(55483,"集成电路"),
            new Block(55265,"健康中国"),
            new Block(61263,"节能环保"),
            new Block(56460,"金改"),
            new Block(56206,"金融IC"),
            new Block(61264,"军工"),
            new Block(56380,"宽带中国"),
            new Block(55819,"两桶油改革"),
            new Block(56397,"美丽中国"),
            new Block(56124,"民营医院"),
            new Block(56132,"民营银行"),
            new Block(55476,"能源互联网"),
            new Block(55610,"农村电商"),
            new Block(55633,"农机"),
            new Block(55630,"农业现代化"),
            new Block(52820,"融资融券"),
            new Block(56121,"上海国资改革"),
            new Block(56170,"上海自贸区"),
            new Block(55315,"深港通"),
            new Block(55317,"深圳国资改革"),
            new Block(56216,"生态农业"),
            new Block(179,"生物医药"),
            new Block(52768,"水利"),
            new Block(56301,"特钢"),
            new Block(55759,"体育产业"),
            new Block(56130,"天津自贸区"),
            new Block(56091,"通用航空"),
            new Block(56207,"土地流转"),
            new Block(56359,"脱硫脱硝"),
            new Block(56200,"网络安全"),
            new Block(56374,"文化传媒"),
            new Block(56363,"污水处理"),
            new Block(52939,"物联网"),
            new Block(56026,"新材料概念"),
            new Block(61309,"新能源"),
            new Block(55885,"央企国资改革"),
            new Block(56036,"养老概念"),
            new Block(56122,"一带一路"),
            new Block(55545,"医药电商"),
            new Block(55534,"移动互联网"),
            new Block(56119,"油品改革"),
            new Block(55532,"油品升级"),
            new Block(52766,"云计算"),
            new Block(55891,"职业教育"),
            new Block(56417,"智慧城市"),
            new Block(53222,"智能电网"),
            new Block(56339,"智能医疗"),
            new Block(56203,"足球概念"),
            new Block(53228,"锂电池"),
            new Block(55810,"阿里巴巴概念"),
            new Block(56286,"安防"),
            new Block(56061,"超导"),
            new Block(55531,"车联网"),
            new Block(56180,"充电桩"),
            new Block(55916,"大飞机"),
            new Block(56303,"大数据"),
            new Block(56165,"电子发票"),
            new Block(54329,"电子竞技"),
            new Block(56283,"电子商务"),
            new Block(55611,"二维码识别"),
            new Block(55639,"工业4.0"),
            new Block(56202,"互联网金融"),
            new Block(55911,"基因测序"),
            new Block(56287,"机器人概念"),
            new Block(56237,"建筑节能"),
            new Block(56291,"节能照明"),
            new Block(55813,"跨境电商"),
            new Block(56085,"蓝宝石"),
            new Block(56088,"冷链物流"),
            new Block(55001,"量子通信"),
            new Block(56045,"马云概念"),
            new Block(56422,"苹果概念"),
            new Block(56015,"汽车电子"),
            new Block(54317,"人工智能"),
            new Block(56201,"手机游戏"),
            new Block(56348,"特高压"),
            new Block(56172,"特斯拉"),
            new Block(55830,"网络游戏"),
            new Block(56334,"卫星导航"),
            new Block(56007,"无人机"),
            new Block(54736,"无人驾驶"),
            new Block(56120,"物流电商平台"),
            new Block(56358,"新能源汽车"),
            new Block(55163,"虚拟现实"),
            new Block(56018,"医疗器械"),
            new Block(52825,"移动支付"),
            new Block(56164,"在线教育"),
            new Block(56128,"在线旅游"),
            new Block(56204,"智能穿戴"),
            new Block(56162,"智能家居"),
            new Block(53241,"高送转"),
            new Block(55890,"举牌"),
            new Block(56131,"期货概念"),
            new Block(55906,"首发新股"),
            new Block(64,"新股与次新股"),
            new Block(52789,"新三板"),
            new Block(56219,"转融券标的"),
            new Block(55635,"参股金融"),
            new Block(55638,"参股券商"),
            new Block(56218,"迪士尼"),
            new Block(56092,"二胎概念"),
            new Block(55303,"杭州亚运会"),
            new Block(56063,"禽流感"),
            new Block(56343,"食品安全"),
            new Block(56062,"尾气治理"),
            new Block(55430,"证金持股"),
            new Block(52769,"猪肉"),
            new Block(53231,"风电"),
            new Block(56010,"氟化工"),
            new Block(56335,"海工装备"),
            new Block(53230,"核电"),
            new Block(52892,"黄金"),
            new Block(56333,"煤化工"),
            new Block(53229,"生物质能"),
            new Block(52788,"石墨烯"),
            new Block(53232,"太阳能"),
            new Block(56384,"天然气"),
            new Block(61258,"稀缺资源"),
            new Block(52814,"稀土永磁"),
            new Block(56011,"小金属"),
            new Block(56426,"页岩气"),

        };

        /// <summary>
        /// Holds 20 index-constituent boards in written order, mixing the three-digit codes 199,
        /// 203, 204 and 205 with five-digit ones such as 52858 and 61322. Each entry is a new
        /// instance, so none is the same object as any field above. Like the other lists, the field
        /// can be reassigned and its contents changed at runtime.
        /// </summary>
        public static List<Block> index_stocks_list = new List<Block>
        {
            new Block(52858,"超大盘"),
            new Block(52817,"创业板指数"),
            new Block(52848,"地产指数"),
            new Block(52850,"工业指数"),
            new Block(52847,"公用指数"),
            new Block(61322,"沪深300样本股"),
            new Block(52852,"沪企债30"),
            new Block(199,"深成指成份股"),
            new Block(205,"深证100成份股"),
            new Block(52849,"商业指数"),
            new Block(204,"上证180成份股"),
            new Block(203,"上证50样本股"),
            new Block(52857,"上证中盘"),
            new Block(52854,"上证小盘"),
            new Block(52856,"上证中小"),
            new Block(52853,"上证全指"),
            new Block(52845,"上证红利指数"),
            new Block(52846,"中型综指"),
            new Block(55442,"中证500成份股"),
            new Block(52851,"综合指数"),
        };
        #region  情绪指标类别
        /// <summary>
        /// jalsavan 指数列表
        /// </summary>
        public static List<StockWithName> jalsavan_zs = new List<StockWithName>();
        #endregion

        #region
        /// <summary>
        /// 沪深债券
        /// </summary>
        public static readonly Block hushen_bonds = new Block(16, "沪深债券");
        /// <summary>
        /// 上证债券
        /// </summary>
        public static readonly Block shangzheng_bonds = new Block(52747, "上证债券");
        /// <summary>
        /// 深证债券
        /// </summary>
        public static readonly Block shenzhen_bonds = new Block(52746, "深证债券");
        /// <summary>
        /// 北证债券
        /// </summary>
        public static readonly Block beijing_bonds = new Block(49120, "北证债券");
        /// <summary>
        /// 沪深债券——回购
        /// </summary>
        public static readonly Block huigou_bonds = new Block(61302, "回购");
        /// <summary>
        /// 沪深债券——国债
        /// </summary>
        public static readonly Block guo_bonds = new Block(52759, "国债");
        /// <summary>
        /// 沪深债券——贴债
        /// </summary>
        public static readonly Block tie_bonds = new Block(52753, "贴债");
        /// <summary>
        /// 沪深债券——地方债
        /// </summary>
        public static readonly Block difang_bonds = new Block(52758, "地方债");
        /// <summary>
        /// 沪深债券——企业债
        /// </summary>
        public static readonly Block qiye_bonds = new Block(52757, "企业债");
        /// <summary>
        /// 沪深债券——可转债(沪深)
        /// </summary>
        public static readonly Block kezhuan_bonds = new Block(52756, "可转债（沪深）");
        /// <summary>
        /// 沪深债券——小公募
        /// </summary>
        public static readonly Block xiaogongmu_bonds = new Block(55508, "小公募");
        /// <summary>
        /// 沪深债券——可转债（北证）
        /// </summary>
        public static readonly Block beijing_kezhuan_bonds = new Block(50592, "可转债（北证）");

        /// <summary>
        /// 沪深债券——可转债（股转）
        /// </summary>
        public static readonly Block newthreeboard_kezhuan_bonds = new Block(50593, "可转债（股转）");

        /// <summary>
        /// 沪深债券——优先股（北证）
        /// </summary>
        public static readonly Block beijing_YouXianGu = new Block(50594, "北证优先股");

        /// <summary>
        /// 退市整理可转债
        /// </summary>
        public static readonly Block Delisting_Convertible_Bonds = new Block(49259, "退市整理可转债");

        /// <summary>
        /// 退市可转债
        /// </summary>
        public static readonly Block Delisting_Convertible_NewThreeBoard_Bonds = new Block(49222, "退市可转债");
        #endregion

        #region 新三板
        /// <summary>
        /// The innovation tier appears under three codes: 54323 here, 52185 for its
        /// bidding-transfer board and 52183 for its market-making board. The base tier's matching
        /// boards use 54322, 52186 and 52184. Each pair differs by one, but the innovation code is
        /// one higher here and one lower in both transfer pairs. A rule that finds one tier's code
        /// by adding or subtracting one from the other's would therefore be wrong for at least one
        /// pair.
        /// </summary>
        public static readonly Block ChuangRentetia_three = new Block(54323, "创新层");
        /// <summary>
        /// Paired with ChuangRentetia_three. Any code-based grouping of the two tiers must include both
        /// 54322 and 54323.
        /// </summary>
        public static readonly Block JiChu_three = new Block(54322, "基础层");
        /// <summary>
        /// Shares the 5605x range with BQuit_three (56054), AQuit_three (56055) and
        /// SuoYouGuFenZhuanRang_three (56057). Just below, BeiJingA and JXLayer both use 51851 with
        /// different labels, a pair the note on jalsavan_hszs_bk does not cover. The reverse
        /// happens with KCB (52197) and cn_KCB (52157), both labelled 科创板, and with
        /// ETFHoldSharesStock (-42) and HoldStock (-60), both labelled 持仓股. Editing one member of
        /// such a pair leaves the other unchanged.
        /// </summary>
        public static readonly Block ListedCompany = new Block(56053, "挂牌公司");
        /// <summary>
        /// 新三板——北交A股
        /// </summary>
        public static readonly Block BeiJingA = new Block(51851, "北京A股");
        /// <summary>
        /// 新三板——存量切换
        /// </summary>
        public static readonly Block BeiJingToggle = new Block(45586, "北交所存量切换");

        /// <summary>
        /// 新三板北交所精选层
        /// </summary>
        public static readonly Block JXLayer = new Block(51851, "精选层");
        /// <summary>
        /// 新三板北交所发行业务
        /// </summary>
        public static readonly Block IssuingTransaction = new Block(51881, "发行业务");
        /// <summary>
        /// 做市转让
        /// </summary>
        public static readonly Block ZhuoShiZhuanRang_three = new Block(55823, "做市转让");
        /// <summary>
        /// 协议转让
        /// </summary>
        public static readonly Block XieYiZhuangRang_three = new Block(55822, "协议转让");
        /// <summary>
        /// 优先股
        /// </summary>
        public static readonly Block YouXianGu_three = new Block(55707, "优先股");
        /// <summary>
        /// 首日挂牌
        /// </summary>
        public static readonly Block ShouRiGuaPai_three = new Block(55874, "首日挂牌");
        /// <summary>
        /// A股退市
        /// </summary>
        public static readonly Block AQuit_three = new Block(56055, "A股退市");
        /// <summary>
        /// B股退市
        /// </summary>
        public static readonly Block BQuit_three = new Block(56054, "B股退市");
        /// <summary>
        /// 新三板指数
        /// </summary>
        public static readonly Block new_three_board_index = new Block(55540, "新三板指数");
        /// <summary>
        /// 三板成指
        /// </summary>
        public static readonly Block new_three_board_cz = new Block(52312, "三板成指");
        /// <summary>
        /// 三板做市
        /// </summary>
        public static readonly Block new_three_board_zs = new Block(52313, "三板做市");
        /// <summary>
        /// 所有股份转让
        /// </summary>
        public static readonly Block SuoYouGuFenZhuanRang_three = new Block(56057, "所有股份转让");
        /// <summary>
        /// 基础层集合竞价转让
        /// </summary>
        public static readonly Block BiddingTransfer_three = new Block(52186, "集合竞价转让-基础层");
        /// <summary>
        /// 创新层集合竞价转让
        /// </summary>
        public static readonly Block BiddingTransfer_three_New = new Block(52185, "集合竞价转让-创新层");
        /// <summary>
        /// 基础层做市转让
        /// </summary>
        public static readonly Block ZhuoShiZhuanRang_three_Base = new Block(52184, "做市转让-基础层");
        /// <summary>
        /// 创新层做市转让
        /// </summary>
        public static readonly Block ZhuoShiZhuanRang_three_New = new Block(52183, "做市转让-创新层");
        #endregion

        #region 外盘
        /// <summary>
        /// 纽约NYMEX
        /// </summary>
        public static readonly Block NewYork_Nymex = new Block(49226, "纽约NYMEX");
        /// <summary>
        /// 纽约COMEX
        /// </summary>
        public static readonly Block NewYork_Comex = new Block(49225, "纽约COMEX");
        /// <summary>
        /// 芝加哥CBOT
        /// </summary>
        public static readonly Block Chicago_Cbot = new Block(49224, "芝加哥CBOT");
        /// <summary>
        /// 芝加哥CME
        /// </summary>
        public static readonly Block Chicago_CME = new Block(49223, "芝加哥CME");
        /// <summary>
        /// 伦敦ICE
        /// </summary>
        public static readonly Block London_Ice = new Block(52774, "伦敦ICE");
        /// <summary>
        /// 纽约ICE
        /// </summary>
        public static readonly Block NewYork_Ice = new Block(54242, "纽约ICE");
        /// <summary>
        /// 新加坡SGX
        /// </summary>
        public static readonly Block Singapore_Sgx = new Block(55547, "新加坡SGX");
        /// <summary>
        /// 香港期货
        /// </summary>
        public static readonly Block HongKongFutures = new Block(55549, "香港HKEX");
        /// <summary>
        /// 香港期货——指数期货
        /// </summary>
        public static readonly Block HongKongFuturesIndex = new Block(55578, "指数期货");
        /// <summary>
        /// 香港期货——股票期货
        /// </summary>
        public static readonly Block HongKongFuturesStock = new Block(55579, "股票期货");
        /// <summary>
        /// 香港期货——利率期货
        /// </summary>
        public static readonly Block HongKongFuturesInterestRate = new Block(55580, "利率期货");
        /// <summary>
        /// 香港期货——其他期货
        /// </summary>
        public static readonly Block HongKongFuturesOtherMarket = new Block(55581, "其他期货");
        /// <summary>
        /// 香港期货——商品期货
        /// </summary>
        public static readonly Block HongKongCommodity = new Block(51727, "商品期货");
        /// <summary>
        /// 香港期货——汇率期货
        /// </summary>
        public static readonly Block HongKongExchange = new Block(51728, "汇率期货");
        /// <summary>
        /// 马来西亚BMD
        /// </summary>
        public static readonly Block Malaysia_Bmd = new Block(55485, "马来西亚BMD");
        /// <summary>
        /// 伦敦LME
        /// </summary>
        public static readonly Block London_Lme = new Block(52761, "伦敦LME");
        #endregion

        #region 科创板
        /// <summary>
        /// 科创板
        /// </summary>
        public static readonly Block KCB = new Block(52197, "科创板");

        /// <summary>
        /// CN科创板
        /// </summary>
        public static readonly Block cn_KCB = new Block(52157, "科创板");

        /// <summary>
        /// 科创板CDR
        /// </summary>
        public static readonly Block KCB_CDR = new Block(52166, "科创板CDR");

        /// <summary>
        /// 科创板成份股
        /// </summary>
        public static readonly Block KCB_IndexStock = new Block(52134, "科创板成份股");

        /// <summary>
        /// 存量科创成长层股票
        /// </summary>
        public static readonly Block KCB_CZC_Old = new Block(45247, "存量科创成长层股票");

        /// <summary>
        /// 注册科创成长层股票
        /// </summary>
        public static readonly Block KCB_CZC_New = new Block(45246, "新注册科创成长层股票");
        #endregion

        /// <summary>
        /// 基金涨跌幅
        /// </summary>
        public static readonly Block Fund_Limit = new Block(51495, "基金涨跌幅");

        /// <summary>
        /// 罗素指数
        /// </summary>
        public static readonly Block LSZS = new Block(54001, "罗素指数");

        /// <summary>
        /// 恐慌指数
        /// </summary>
        public static readonly Block KHZS = new Block(54002, "恐慌指数");
        /// <summary>
        /// 标普500
        /// </summary>
        public static readonly Block BPWB = new Block(54003, "标普500");
        /// <summary>
        /// 纳斯达克
        /// </summary>
        public static readonly Block NSDK = new Block(54004, "纳斯达克");

        /// <summary>
        /// 道琼斯
        /// </summary>
        public static readonly Block DQS = new Block(54005, "道琼斯");

        /// <summary>
        /// 美ETF-海外房地产
        /// </summary>
        public static readonly Block GQFDCTZXT = new Block(54028, "股权房地产投资信托");

        /// <summary>
        /// 美ETF-生物、科技制药
        /// </summary>
        public static readonly Block SWKJZY = new Block(54029, "生物、科技制药");

        /// <summary>
        /// 美ETF-日常生活消费品
        /// </summary>
        public static readonly Block RCSHXFP = new Block(54030, "日常生活消费品");

        /// <summary>
        /// 美ETF-非日常生活消费品
        /// </summary>
        public static readonly Block FRCSHXFP = new Block(54031, "非日常生活消费品");

        /// <summary>
        /// 美ETF-电信业务
        /// </summary>
        public static readonly Block DXYW = new Block(54032, "电信业务");

        /// <summary>
        /// 美ETF-石油和天然气
        /// </summary>
        public static readonly Block SYTRQ = new Block(54033, "石油和天然气");
        /// <summary>
        /// 美ETF-工业
        /// </summary>
        public static readonly Block GY = new Block(54034, "工业");

        /// <summary>
        /// 美ETF-医疗保健
        /// </summary>
        public static readonly Block YLBJ = new Block(54035, "医疗保健");

        /// <summary>
        /// 美ETF-原材料
        /// </summary>
        public static readonly Block YCL = new Block(54036, "原材料");

        /// <summary>
        /// 美ETF-能源
        /// </summary>
        public static readonly Block NY = new Block(54037, "能源");
        /// <summary>
        /// 信息技术
        /// </summary>
        public static readonly Block XXJS = new Block(54038, "信息技术");
        /// <summary>
        /// 金融
        /// </summary>
        public static readonly Block JR = new Block(54039, "金融");
        /// <summary>
        /// 房地产
        /// </summary>
        public static readonly Block FDC = new Block(54040, "房地产");

        /// <summary>
        /// 全球
        /// </summary>
        public static readonly Block Global = new Block(54024, "全球");
        /// <summary>
        /// 新兴市场
        /// </summary>
        public static readonly Block XXSC = new Block(54025, "新兴市场");
        /// <summary>
        /// 发达国家
        /// </summary>
        public static readonly Block FDGJ = new Block(54026, "发达国家");

        /// <summary>
        /// 其它
        /// </summary>
        public static readonly Block Other = new Block(54018, "其他");
        /// <summary>
        /// 大洋洲
        /// </summary>
        public static readonly Block DYZ = new Block(54019, "大洋洲");
        /// <summary>
        /// 美洲
        /// </summary>
        public static readonly Block American = new Block(54020, "美洲");
        /// <summary>
        /// 欧洲
        /// </summary>
        public static readonly Block Europe = new Block(54021, "欧洲");
        /// <summary>
        /// 亚洲
        /// </summary>
        public static readonly Block Asina = new Block(54022, "亚洲");

        /// <summary>
        /// 英国
        /// </summary>
        public static readonly Block England = new Block(54012, "英国");
        /// <summary>
        /// 德国
        /// </summary>
        public static readonly Block Germany = new Block(54013, "德国");
        /// <summary>
        /// 日本
        /// </summary>
        public static readonly Block Japan = new Block(54014, "日本");
        /// <summary>
        /// 美国
        /// </summary>
        public static readonly Block America = new Block(54015, "美国");
        /// <summary>
        /// 中国
        /// </summary>
        public static readonly Block China = new Block(54016, "中国");
        /// <summary>
        /// 微盘股
        /// </summary>
        public static readonly Block WPG = new Block(54007, "微盘股");
        /// <summary>
        /// 小盘股
        /// </summary>
        public static readonly Block XPG = new Block(54008, "小盘股");
        /// <summary>
        /// 中盘股
        /// </summary>
        public static readonly Block ZPG = new Block(54009, "中盘股");
        /// <summary>
        /// 大盘股
        /// </summary>
        public static readonly Block DPG = new Block(54010, "大盘股");
        /// <summary>
        /// 英镑
        /// </summary>
        public static readonly Block YB = new Block(53995, "英镑");
        /// <summary>
        /// 人民币
        /// </summary>
        public static readonly Block RMB = new Block(53996, "人民币");
        /// <summary>
        /// 日元
        /// </summary>
        public static readonly Block RY = new Block(53997, "日元");
        /// <summary>
        /// 欧元
        /// </summary>
        public static readonly Block OY = new Block(53998, "欧元");
        /// <summary>
        /// 美元
        /// </summary>
        public static readonly Block MY = new Block(53999, "美元");
        /// <summary>
        /// 其他商品
        /// </summary>
        public static readonly Block QT = new Block(53989, "其他商品");
        /// <summary>
        /// 白银
        /// </summary>
        public static readonly Block BY = new Block(53990, "白银");
        /// <summary>
        /// 黄金
        /// </summary>
        public static readonly Block HJ = new Block(53991, "黄金");
        /// <summary>
        /// 天然气
        /// </summary>
        public static readonly Block TRQ = new Block(53992, "天然气");
        /// <summary>
        /// 石油
        /// </summary>
        public static readonly Block SY = new Block(53993, "石油");
        /// <summary>
        /// 债券（美ETF）
        /// </summary>
        public static readonly Block ZQM = new Block(53988, "债券(美ETF)");
        /// <summary>
        /// TAS合约: the TAS contracts' block (TasContractClass asks the server for it)
        /// </summary>
        public static readonly Block TasSecurities = new Block(61438, "TAS合约");
        /// <summary>
        /// 自定义板块列表
        /// </summary>
        public static readonly List<Block> SystemBlockList = new List<Block>
        {
            new Block(35,"板块1"),
            new Block(36,"板块2"),
            new Block(37,"板块3"),
            new Block(38,"板块4"),
            new Block(39,"板块5"),
            new Block(40,"板块6"),
            new Block(41,"板块7"),
            new Block(42,"板块8"),
            new Block(232,"板块9"),
            new Block(233,"板块10"),
            new Block(234,"板块11"),
            new Block(235,"板块12"),
            new Block(236,"板块13"),
            new Block(237,"板块14"),
            new Block(238,"板块15"),
            new Block(239,"板块16"),
            new Block(240,"板块17"),
            new Block(241,"板块18"),
            new Block(242,"板块19"),
            new Block(243,"板块20"),
            new Block(244,"板块21"),
            new Block(245,"板块22"),
            new Block(246,"板块23"),
            new Block(247,"板块24"),
            new Block(248,"板块25"),
            new Block(249,"板块26"),
            new Block(250,"板块27"),
            new Block(251,"板块28"),
            new Block(252,"板块29"),
            new Block(253,"板块30"),
            new Block(254,"板块31"),
            new Block(255,"板块32"),
            new Block(256,"板块33"),
            new Block(257,"板块34"),
            new Block(258,"板块35"),
            new Block(259,"板块36"),
            new Block(260,"板块37"),
            new Block(261,"板块38"),
            new Block(262,"板块39"),
            new Block(263,"板块40"),
            new Block(264,"板块41"),
        };

        /// <summary>
        /// Gives the first eight custom boards, codes 35 to 42, a string each: the string is the
        /// code plus sixteen, written out, so 35 maps to "51" and 42 to "58". Boards 9 to 41 (codes
        /// 232 to 264) have no entry, and indexing with one of them throws KeyNotFoundException, so
        /// use TryGetValue. The keys are fresh instances, so looking up SystemBlockList[0] finds
        /// "51" only if Block compares by value. Two keys that compared equal would make the
        /// initializer throw during type initialization. Being readonly fixes only the reference,
        /// not the contents.
        /// </summary>
        public static readonly Dictionary<Block, string> SystemBlockDic = new Dictionary<Block, string>
        {
            { new(35,"板块1") , "51"},
            { new(36,"板块2") , "52"},
            { new(37,"板块3") , "53"},
            { new(38,"板块4") , "54"},
            { new(39,"板块5") , "55"},
            { new(40,"板块6") , "56"},
            { new(41,"板块7") , "57"},
            { new(42,"板块8") , "58"},
        };
    }
}
