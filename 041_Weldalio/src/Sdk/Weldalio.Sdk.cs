using System.Runtime.CompilerServices;
namespace Weldalio.Sdk
{
	/// <summary>
	/// Identifies which quote list or board a screen shows. Every member has an explicit value, and
	/// the values run from 0 to 194 with no gaps or repeats. Give a new member the next unused
	/// number so no two names share a value. When two names share a value, ToString and
	/// Enum.GetName return only one of them. A new member also needs a GridBoardTypes member of the same
	/// name: a board_type becomes a GridIdentity by its name.
	/// </summary>
	public enum board_type
	{
		/// <summary>
		/// Value 0 is what default(board_type), an unassigned field and a failed Enum.TryParse
		/// produce, so such a value reads as this member rather than as an error.
		/// </summary>
		default_type = 0,
		
		index_type = 1,
		
		sh_through_type = 2,
		
		hot_block_industry_type = 3,
		
		hot_block_stock_type = 4,
		
		compare_sh_stock_type = 5,
		
		hk_stock_type = 6,
		
		hk_stock_through_type = 7,
		
		important_stock_type = 8,
		
		china_hongkong_compare_type = 9,
		
		future_block_sameCol_type = 10,
		
		block_sameCol_type = 11,
		
		block_sameCol_ChinaMarkettype = 12,
		
		selected_securities_type = 13,
		
		small_helper_selfstock_type = 14,
		
		foreign_exchange_type = 15,
		
		new_three_board_type = 16,
		
		IssuingTransaction = 17,
		
		/// <summary>
		/// This add-position marker sits at 18, far from the 70–116 run of the other hq_can_add
		/// members, and hq_can_add_etf sits at 171. A numeric range test cannot pick out the whole
		/// family.
		/// </summary>
		hq_can_add_issuing = 18,
		
		negative_stock_pool_type = 19,
		
		multitray_stock_pool_type = 20,		//多层池
		
		strategy_stock_pool_type = 21,//!<策略池
		
		AchievementExpectedIncreasel_stock_pool_type = 22,//!<预增业绩池
		
		ai_similarty_type = 23,//!<AI相似个股
		
		ai_similarty_belong_block_type = 24,//!<AI相似个股中的板块 
		
		shanghai_gold_type = 25,//!<上金所
		
		link_futures_stock_type = 26,	//连续合约
		
		main_contract = 27,	//主力连续
		
		futures_stock_type = 28,//!<期货个股
		
		foreign_block = 29,//境外板块
		
		foreign_futures_type = 30,//境外期货
		
		bonds_type = 31,//!<债券
		
		convertible_bonds_type = 32,/**<可转债*/
		
		golbal_type = 33,/***全球概念***/
		
		CDR_type = 34,/**CDR * 新增*/
		
		multiple_futures_goods_type = 35,/**商品*/
		
		multiple_futures_foreign_goods_type = 36,/**境外商品*/
		
		multiple_futures_finance_type = 37,/**中金所*/
		
		multiple_futures_exchange_type = 38,/**上期所、大连商品所、郑州商品所*/
		
		selected_focus_block = 39, /*精选个股-主题标签列表-点击比较指数，2021.05.06 replace*/
		
		selfstock_type = 40, /***自选股***/
		
		selfstock_type2 = 41,
		
		selfstock_type3 = 42,
		
		selfstock_type4 = 43,
		
		selfstock_type5 = 44,
		
		recent_type = 45, /**近期浏览***/
		
		american_type = 46, /**美股*/
		
		usa_home_type = 47,/**优选美股*/
		
		usa_home_etf_type = 48,/**精选美股ETF*/
		
		index_futures = 49,/**指数期货*/
		
		uk_type = 50, /**英股*/
		
		sh_sz_close_fund = 51,/*场内基金*/
		
		hk_sz_etf = 52,/*沪深ETF 指数列表*/
		
		sh_sz_otc_fund = 53,/*场外基金*/
		
		sh_sz_reits = 54,/*沪深REITS 指数列表*/
		
		show_index = 55,/*强制显示指数类型 2019 2.25 add */
		
		related_block_type = 56,/*关联板块简表*/
		
		MarketView_SelfStock = 57, /*市场总览自选股 */
		
		MarketView_AsiaPacific = 58, /*市场总览亚太市场   */
		
		MarketView_ExChange = 59,  /*市场总览中国台湾   */
		
		MarketView_Index = 60,  /*市场总览全球指数    */
		
		Industry_block_type = 61,//行业板块
		
		limitUp_block_type = 62,	//涨停板块
		
		q_Industry_block_type = 63,	//行业板块sort by 价格
		
		related_stock_type = 64, //关联个股简表
		
		index_short_list_type = 65, //指数简表
		
		block_short_list_type = 66,/*板块简表*/
		
		compare_list_type = 67, /*比较指数 */
		
		hk_index_short_list_type = 68, /*港股指数简表 */
		
		jgc_type = 69,//聚焦车型，	2021.06.02 add
		
		/// <summary>
		/// From here on, the markers come in per-market groups of hq, cw and special members, but
		/// not every market has all three. Reits and foreign trans have only hq, and foreign_block
		/// and shanghai_gold_type have no special member. Check for the exact member rather than
		/// assuming a sibling exists.
		/// </summary>
		hq_can_add = 70,//!<行情 可参与任何类型增加的模组使用的位置标记
		
		cw_can_add = 71,//!<财务
		
		special_can_add = 72,//!<智能特色
		
		hide_index = 73,//!<隐藏指数（为了切换指数使用的）2021.7.26 add
		
		hq_can_add_index = 74,//!<行情 支持指数类型增加 的位置
		
		cw_can_add_index = 75,//!<财务
		
		special_can_add_index = 76,//!<智能特色
		
		hq_can_add_block = 77,//!<行情 支持板块类型增加 的位置
		
		cw_can_add_block = 78,//!<财务
		
		special_can_add_block = 79,//!<智能特色
		
		hq_can_add_futures = 80,//!<行情 支持期货类型增加 的位置
		
		cw_can_add_futures = 81,//!<财务
		
		special_can_add_futures = 82,//!<智能特色
		
		hq_can_add_usa = 83,//!<行情 支持美股类型增加 的位置
		
		cw_can_add_usa = 84,//!<财务
		
		special_can_add_usa = 85,//!<智能特色
		
		hq_can_add_uk = 86,//!<行情 支持英股类型增加 的位置
		
		cw_can_add_uk = 87,//!<财务
		
		special_can_add_uk = 88,//!<智能特色
		
		hq_can_add_hk = 89,//!<行情 支持港股类型增加 的位置
		
		cw_can_add_hk = 90,//!<财务
		
		special_can_add_hk = 91,//!<智能特色
		
		hq_can_add_fund = 92,//!<行情 支持基金类型增加 的位置
		
		hq_can_add_reits = 93,//!<行情 支持REITS类型增加 的位置
		
		cw_can_add_fund = 94,//!<财务
		
		special_can_add_fund = 95,//!<智能特色
		
		convertible_hq_can_add_bonds = 96,//!<行情 支持可转债类型增加 的位置
		
		hq_can_add_bonds = 97,//!<行情 支持债券类型增加 的位置 2021.7.26 add
		
		cw_can_add_bonds = 98,//!<财务
		
		special_can_add_bonds = 99,//!<智能特色
		
		hq_can_add_foreign_exchange = 100,//!<行情 支持境外外汇类型增加 的位置
		
		cw_can_add_foreign_exchange = 101,//!<财务
		
		hq_can_add_foreign_block = 102,//!<行情 支持境外板块类型增加 的位置
		
		cw_can_add_foreign_block = 103,//!<财务
		
		special_can_add_foreign_exchange = 104, //!<智能特色
		
		hq_can_add_futures_stock_type = 105, //!<行情 支持期货个股类型增加 的位置
		
		cw_can_add_futures_stock_type = 106,//!<财务
		
		special_can_add_futures_stock_type = 107, //!<智能特色
		
		hq_can_add_link_futures_stock_type = 108,//!<行情 支持连续合约类型增加 的位置
		
		cw_can_add_link_futures_stock_type = 109,//!<财务
		
		special_can_add_link_futures_stock_type = 110,//!<智能特色
		
		hq_can_add_cdr = 111,//!<行情 支持CDR类型增加 的位置
		
		cw_can_add_cdr = 112,//!<财务
		
		special_can_add_cdr = 113,//!<智能特色
		
		hq_can_add_shanghai_gold_type = 114,//!<行情 支持上金所类型增加 的位置
		
		cw_can_add_shanghai_gold_type = 115,//!<财务
		
		hq_can_add_foreign_trans_type = 116,	//行情，境外交易所型增加
		
		secondary_stock_type = 117,    /*次新股*/
		
		unlisted_stock_type = 118,    /*在审企业*/
		
		szxl_index_type = 119, /*深圳新兴指数 */
		
		/// <summary>
		/// The full-screen boards are split between 120–122 and 153–163, so they do not form one
		/// numeric range either.
		/// </summary>
		full_screen_type = 120, /*全屏个股*/
		full_screen_type1 = 121,/*全屏个股 rise 排序*/
		full_screen_type2 = 122,/*全屏个股注册制*/
		
		bonds_huigou_type = 123, //回购
		
		bonds_xiaogongmu_type = 124,//小公募
		
		common_short_list_type=125,/*常用简表*/
		
		calloption_hq_type = 126,  // 沪市认购期权表
		
		putoption_hq_type = 127,//沪市认沽期权表
		
		exercise_price_type = 128,//行权价行情表
		
		future_for_option_type = 129,//标的期货
		
		capital_flow_type = 130, /*个股资金流向表 */
		
		hsag_type = 131, /*沪深A股非重复表*/
		
		kcb_type = 132, /*科创板*/
		
		hsbg_type = 133, /*沪深B股*/
		
		MarketView_ZTGG = 134, /*市场总览 涨停公告 */
		
		MarketView_ZBGG = 135, /*市场总览 炸板公告*/
		
		all_type = 136, /*全部*/
		
		limitdown_stock_pool = 137, /*跌停池*/
		
		rocker_stock_pool = 138,/*炸板池*/
		
		limitup_stock_pool = 139,/*涨停池*/
		
		boom_stock_pool = 140, /*开板池*/
		
		MultipleContract = 141, /*多图联动*/
		
		ke_zhuan_zhai_type = 142, /*可转债量能*/
		
		hsgt_type = 143,/*沪深港通 */
		
		main_increase = 144, /*主力增持 */
		
		hk_index_type = 145, /*港股指数 */
		
		HkHomePage_24H = 146, /*港股产品中心24H剧透专区 */
		
		HkHomePage_ZMGS = 147, /*港股产品中心科技专区 */
		
		HkHomePage_AH = 148, /*港股产品中心AH优选专区 */
		
		HkHomePage_ZB = 149, /*港股产品中心今日涨停 */
		
		HkHomePage_CYB = 150, /*港股产品中心创新药 */
		
		HkHomePage_SSXG = 151, /*港股产品中心IPO周报 */
		
		HkHomePage_GGDX = 152, /*港股产品中心公告打新 */
		
		full_screen_type_hot_block = 153,/*全屏个股热门板块 */
		
		full_screen_type_rise_order = 154,/*全屏个股涨速排序 */
		
		full_screen_type_limit_up = 155,/*全屏个股涨停个数 */
		
		full_screen_type_history_highest = 156,/*全屏个股历史高低 */
		
		full_screen_type_lgt = 157,/*全屏个股沪港通 */
		
		full_screen_type_rzrq = 158,/*全屏个股融资融券 */
		
		full_screen_type_sbzc = 159,/*全屏个股社保增仓 */
		
		full_screen_type_qfiizc = 160,/*全屏个股qfii增仓 */
		
		full_screen_type_boom = 161,
		
		full_screen_type_future = 162, /*全屏个股期货上市*/
		
		full_screen_type_exchange = 163, /*全屏个股境外交易所*/
		
		futures_index_contract_type = 164, /*期指合约*/
		
		london_gold_type = 165, /*伦敦金表 */
		
		futures_small_window_type = 166, /*国际期货 - 期货主连表*/
		
		b2b_hsbg_type = 167, /*沪深B股的B2B折价表 */
		
		b2b_hsgt_type = 168, /**B2B折价，新增于5.12 replace老的b2b折价 2021.10.27*/
		
		ETF_heavystock = 169, /*场内基金重仓股*/
		
		ETFHoldSharesStock = 170, /*场内基金持股股份 */
		
		hq_can_add_etf = 171,/*ETF行情列表增加列*/
		
		cw_can_add_etf = 172,/*ETF财务列表增加列*/
		
		special_can_add_etf = 173,/*ETF特色列表增加列*/
		
		local_strategy_type = 174, /*策略表，增加于 2021.9.24*/
		
		hk_block = 175, /*港股，新行业板块的一个表*/
		
		hq_hk_block = 176, /*港股，新行业板块中查行情的表*/
		
		hk_block_stock = 177, /*港股，新行业板块中内部个股表*/
		
		hq_hk_block_stock = 178, /*港股，新行业板块中内部个股表查行情表*/
		
		hk_wolun = 179,/*港股窝轮表 2021.11.9  add(行情)*/
		
		hq_hk_wolun = 180,/*港股窝轮   2021.11.9  add(行情)*/
		
		usa_etf = 181,/*美股ETF  (行情)*/
		
		hq_usa_etf = 182,/*美股ETF    (行情)*/
		
		hk_etf = 183,/*港股ETF  (行情)*/
		
		/// <summary>
		/// The highest value is 194. Casting any other int to this enum still compiles and runs
		/// without error, so test numbers that come from outside with Enum.IsDefined.
		/// </summary>
		hq_hk_etf = 184,

		/// <summary>
		/// The option watch board's list of unusual option events.
		/// </summary>
		OptionWatch = 185,

		/// <summary>The option watch board's board under the name the column-sort function reads.</summary>
		board_type_option_assist = OptionWatch,

		/// <summary>
		/// The achievement-expected-increase pool's board (049).
		/// </summary>
		THIRD_PARTY = 186,

		/// <summary>
		/// The negative stock pool's board (049).
		/// </summary>
		market_b = 187,

		/// <summary>
		/// The multi-tray stock pool's board (049).
		/// </summary>
		market_c = 188,

		/// <summary>
		/// The boards that 041's GridHeaderSchemeManager keys its header schemes by and no file gave: the
		/// watch list, the Singapore iron-ore futures, the commodity indexes, the index-futures contracts,
		/// the option ranking and the custom arbitrage list.
		/// </summary>
		watchlist_type = 189,
		futures_stock_type_tl = 190,
		commodityindex_futures = 191,
		contract_index_futures = 192,
		option_rank_type = 193,
		diy_arbitrage_type = 194,

		/// <summary>
		/// The option boards' grids (016 OptionControl): the call list, the whole-chain call and put
		/// sides, the titled put side of the chain, the option quote board's columns.
		/// </summary>
		call_option = 195,
		TOTAL_OPTION_CALL = 196,
		TOTAL_OPTION_PUT = 197,
		option_chain_titled = 198,
		OptionQuote = 199,

		/// <summary>
		/// The grid header setting's boards (016 GridHeaderSetting: stock, futures, foreign exchange, arbitrage and the
		/// futures watch list's field sets; GridHeaderSettingWindow's menu: the watch list, domestic futures, the
		/// spread list, stocks, indexes, foreign exchange).
		/// </summary>
		_STOCK_ = 200,
		_FUTURES_ = 201,
		_FOREIGN_EXCHANGE = 202,
		Arbitrage = 203,
		MyFutures = 204,
		DYNAMIC_MY_SELF_SELECT_STOCK = 205,
		MKTINDEX_DOMESTIC_FUTURE = 206,
		SPREAD_VARIETY_LIST = 207,
		STANDARD_STOCK = 208,
		STANDARD_INDEX = 209,
		STANDARD_FOREXLAST = 210,

		/// <summary>
		/// 108's paint grid's boards (NewSecurityGrid: the boards whose rise columns follow the rise mode, the custom
		/// arbitrage list, the Zhengzhou sugar options' contracts).
		/// </summary>
		board_type_percentageoften = 211,
		board_type_plate_rise_descent_rate = 212,
		board_type_industry = 213,
		board_type_grade = 214,
		board_type_choose_stock_input_high = 215,
		board_type_black_lev = 216,
		board_type_ceiling_down = 217,
		board_type_ceiling_up = 218,
		board_type_ceiling_down2 = 219,
		board_type_rise_down2 = 220,
		board_type_compactness = 221,
		board_type_diy_arbitrage = 222,
		board_type_SR_IO_contract = 223,

		/// <summary>
		/// The simulated-trading (QQ) board, whose sorted list may hold other securities than the grid's (the
		/// paint grid's jump to the quotation page).
		/// </summary>
		PointareaQQ = 224,
		
		/// <summary>The DIY block grid's futures board (108 DiyBlockSecurityGridListWidget).</summary>
		futures = 225,

		// The B2B held-stock panel's grid (034 HoldStockWidget).
		pelselectivestock = 226,

		/// <summary>The custom arbitrage list under the name the header-setting function reads (the same board).</summary>
		board_type_arbitrage = board_type_diy_arbitrage,

		/// <summary>The option call grid's board under the name the bid/ask click reads (the same board).</summary>
		boardtype_option = call_option,

		}
}

namespace Weldalio.Sdk.ModuleModel
{
	/// <summary>
	/// Chooses how a displayed field is colored. It is either a fixed color or a rule comparing the
	/// value with the previous close, the previous settlement, zero or the rise percentage. The
	/// values run from 0 to 72 without gaps.
	/// </summary>
	public enum FieldValueColor
	{
		/// <summary>
		/// Value 0 is what default(FieldValueColor), an unassigned field and a failed parse
		/// produce.
		/// </summary>
		custom = 0,//自定义
		
		code_name = 1,//异名同股
		
		self_name = 2,//自选股
		
		check_number = 3,//勾选数量
		
		check_color = 4,//勾选异动指标
		
		focus_list = 5,//关注列表
		
		index_check = 6,//指数勾选
		
		plain = 7,//通用
		
		macro = 8,//宏观反义
		
		rise_fall_by_preclose = 9,//通用红绿 ==  名字即涨跌字
		
		rise_fall_by_preclose_for_ah = 10,   /*AH产品专用颜色，涨跌变色，闭市灰色 1, 2, 3 */
		
		negate_rise_fall_by_zero = 11,/*涨跌取反 self_data < 0 && self_data > 50 */
		
		rise_fall_by_zero = 12, /*涨跌随数字反变色(0-50)*/
		
		internal_external_ratio = 13, /*做多绿 任何数字<=0 或 [50-100]  ; 做空红 */
		
		long_short_ratio = 14,  /*做多绿 [0-50(不含) ]  ; 做空红 */
		
		rise_fall_by_zero_and_limitup = 15, /*涨跌随数字反变色(0-50)  + 50% 以上红（+-50%） 涨停版 */
		
		rise_fall_by_rise_percentage = 16,//通用红绿，按照涨跌幅（"涨跌幅"属性）
		
		rise_fall_by_pre_settlement = 17,//通用红绿，按照昨结算价（"昨结算价"属性）
		
		/// <summary>
		/// Unlike the rise_fall_* rules, these two give one fixed color whatever the value is.
		/// </summary>
		rise = 18,//红：涨（前端使用）
		
		fall = 19,//绿：跌（前端使用）
		
		rise_fall_by_zhangdiefu = 20, /*通用红绿3种 == 按涨跌幅来 */
		
		white = 21, //白
		
		yellow = 22,//黄
		
		purple = 23,//紫
		
		green = 24,//绿
		
		blue = 25,//蓝
		
		black = 26,//黑
		
		notify = 27,//公告类颜色  等于#585586
		
		rise_fall_by_text = 28,/*按涨跌幅的 B2B 折价的颜色 */

		white_text = 29,  //白文本

		/// <summary>
		/// The names the newer colour converter (FieldColorKeyCoverter, ColorConvert), the label configs and
		/// the head schemes it parses by name use.
		/// </summary>
		Default = 30,
		None = 31,
		// The tables' name for no colour rule (the same as None).
		Nothing = None,
		Normal = 32,
		Header = 33,
		StockCode = 34,
		SelfStock = 35,
		RiseFall = 36,
		Raise = 37,
		Fall = 38,
		Notify = 39,
		Macro = 40,
		RISE = 41,
		DECREASE = 42,
		EmptyColor = 43,
		C1 = 44,
		C2 = 45,
		C3 = 46,
		C8 = 47,
		L2 = 48,
		DataFieldValue = 49,
		ChangeState = 50,
		CompareBaseValue = 51,
		DCompareBaseValue = 52,
		ContractPriceChangeType = 53,
		HKContractPriceChangeType = 54,
		GearingRatioChange = 55,
		OpenCloseFlag = 56,
		PanelLHB = 57,
		PriceAgainstPreSettlement = 58,
		PriceFormat = 59,
		Color = 60,
		/// <summary>A rise-limit cell (FieldTextConverter shows "limitup" there in its own colour).</summary>
		RISE_UP_LIMIT = 61,
		// The colour rules of the SDK's field tables (FieldConvertors.ColorMap), in name order.
		AutoStockColor = 62,
		ColorBlack = 63,
		ColorGreen = 64,
		ColorRed = 65,
		ColorWhite = 66,
		PosColor2 = 67,
		PrevClose = 68,
		RedRed = 69,
		SelfRiseValue = 70,
		SelfRiseValueK1Blue = 71,
		ZGJGColor = 72,
		// Named by the stock warn views.
		Black = 73,
		Blue = 74,
		NormalNoRaise = 75,
		Quote = 76,
		RaiseRed = 77,
		Rise = 78,
		// Named by HistorySuperTraderPage's status board.
		NeutralAxisLabel = 79,
		Positive_Negative_neutral = 80,
		Volume = 81,
		// Named by the older stock warn views (WarnCreateWidget, the message list).
		Change = 82,
		Grey = 83,
		Percentage = 84,
		Price = 85,
		// Named by BottomPanel's index labels.
		QuoteDynamic = 86,
		// The limit-up gene's next-day statistics (089 GeneFields) alternate these two.
		HighUp = 87,
		HighDown = 88,
		// The security grid's names: no colour, by the sign against zero, and its coloured-text column.
		No_Color = None,
		Number_By_Zero = rise_fall_by_zero,
		CaiZiDuan = 89,
		// The fund-info board's (108 OtcFundInfoWidget): its plain rows, which carry no field, in the main text colour,
		// and its rise and rise-rate rows by their sign against zero (the held rules of those names).
		PriceColor = C1,
		RiseAmountColor = CompareBaseValue,
		// The level-2 big-trade title's latest price (against the previous close) and its rise rate (by the sign
		// against zero): the held rules of that kind.
		bg2 = Default,
		bg4 = CompareBaseValue,
		// The futures best bid/ask panel's average-price colour: the rule the field tables give that field.
		K线颜色_自定义 = PosColor2,
		// The market-movement panel's stock tags colour their rise rate by its sign (the held rule).
		RedOrGreen = CompareBaseValue,
		// The flash-news items' stock tags: their rise rate's text coloured by its sign (the held rule).
		ColoredText = CompareBaseValue,
		// The older names 076's level-2 Hong Kong page gives its brief boards: a fixed plain colour and green are the held
		// ones; bold and orange have none.
		Stable = Normal,
		Green = green,
		Bold = 90,
		Orange = 91,
		// 103's limit-up gene: its next-day rates and averages, as 089's newer copy colours the same fields; its fixed
		// red and white; its limit-up close column by the sign against zero (the held rules of those kinds).
		NEGATIVE_PRIMARY = HighDown,
		NEGATIVE_SECONDARY = HighUp,
		RED = RISE,
		WHITE = white,
		RankColor = CompareBaseValue,
		// FieldGrid's index-futures average left uncoloured while no settlement price came.
		OffsetF = 92,
		// 032's quote bar's brief labels (the held rules of those kinds): the latest price against the previous
		// close, the rise and rise rate by their sign, the amount in the plain colour.
		Is_Latest = rise_fall_by_preclose,
		Is_Rise = CompareBaseValue,
		Is_Amount = plain,
		// 108's new security header (as 032's brief labels and 097's header): the latest price against the
		// previous close, the rise and rise rate by their sign.
		Latest = rise_fall_by_preclose,
		Amount = CompareBaseValue,
		// 097's quote header (the held rules of those kinds): its rise and rise rate by their sign, its latest
		// price against the previous close (or settlement), as the newer header colours them; its code in the main text colour.
		storage_deifferent_color = CompareBaseValue,
		apply_last_tick_change_label_color = Default,
		color_of_instument_category = Default,
		color_of_basic_text_content = C1,
		// The futures list rows (108 FutureSecurityList/ItemViewModel): the name by whether it is a self stock, the
		// code's own colour, the latest price against the previous close or settlement, the rise rate by its sign and,
		// for an extra field with no rule of its own, the plain data colour (the held rules of those kinds).
		SecurityName = ChangeState,
		// 089's sector introduction's leading stocks: the name in the self-stock colour, redrawn on a self-stock change.
		TextColor = ChangeState,
		// 108's limit-up ladder's name cells: in the self-stock colour, redrawn after a favourites change.
		Value = ChangeState,
		SecurityFullCode = StockCode,
		RealtimeLatest = Default,
		LatestChg = CompareBaseValue,
		Basic = None,
		// The grid header setting's: its order-number column in the plain fixed colour (Normal), and its
		// margin-trading text column's colour.
		Middle = Normal,
		Start = 93,
		// 108's paint grid: a security name coloured by its kind (an option's call or put side).
		G_Color_DirectionSecurityTypeSensitive = 94,
		// 079's bid/ask board (the held rules of those kinds): its prices against the previous close, its
		// commission ratio and difference by their sign, its field names in the header colour, its counts in the main and
		// the secondary text colour, its fifth-level money tip in the main text colour, its plain tip colour.
		RiseOrFall = Default,
		change = CompareBaseValue,
		LabelTipColor = Header,
		LabelValueColor = C1,
		LabelSmallValueColor = C2,
		Highlight = C1,
		neutral = Normal,
		// 075's brief board: a field with no colour of its own, against the previous close (Default).
		CompareAgainstPreClose = Default,
		// 108's futures bid/ask board (as 079's board colours the same columns): its prices against the
		// previous close, its field names in the header colour, its counts in the main text colour, its differences by sign.
		F4 = Default,
		// 108's status-board loader: a field known to neither of its lists gets the generic (通用) colour.
		Generic = plain,
		F2 = Header,
		F3 = C1,
		F7 = CompareBaseValue,
		// Battlefield's bid/ask board (as 079's built board colours the same columns): its prices against the
		// previous close, its counts in the main text colour, its differences by sign; its commission brief in the third
		// text colour; its side briefs' average price against the previous close and total count in the main text colour;
		// its blank fifth-level tip in the plain colour.
		FlashBackground = Default,
		Foreground = C1,
		Bid = CompareBaseValue,
		TertiaryFontColor = C3,
		BidAskUp = Default,
		BidAskDown = C1,
		Indeterminacy = Normal,
		// 002's mini chart bars (the held rules of those kinds): the high and latest prices against the
		// previous close, the security name in the main text colour.
		high = Default,
		ComparePreClose = Default,
		Title = C1,
		// 108's header tags' brief pop-up (as the label colours): the values in the main text colour, the
		// field names in the header colour.
		V5 = C1,
		V4 = Header,
		// 048's security list: a field's own colour and the code (against the previous close), the name in the
		// main text colour, the rise rate by its sign, the volume in the main text colour, the field names' greys.
		FieldColor = Default,
		FieldColor3 = C1,
		Digit = CompareBaseValue,
		Digit1 = C1,
		Gray7 = C3,
		Gray2 = C2,
		// 108's new header tags: the sector's rise rate by its sign; the brief pop-up's values in the main text
		// colour and its field names in the header colour (as the older header's V5/V4).
		WithData = CompareBaseValue,
		WithoutSpecialColor = C1,
		HighlightText = Header,
		// 108's bottom index bar: its rise rate by its sign.
		Text = CompareBaseValue,
		// 108's quotation page's left list rows: the rise rate by its sign, the code's own colour, the latest
		// price against the previous close, an added field with no rule of its own in the plain data colour (as the
		// futures list rows' Basic).
		Average = CompareBaseValue,
		Detail2 = StockCode,
		Detail3 = Default,
		Detail = None,
		// 108's soft data grid cells: a fixed grey (C2), the colour by the value's sign.
		Fixed_General = C2,
		GeneralMark = CompareBaseValue,
		// 108's topic-tracking stock tags: red or green by the previous close.
		rise_compare_preclose = rise_fall_by_preclose,
		// 089's new bid/ask board: a level's name tag the header colour, its texts C1/C2, the rise levels'
		// five-step red/green against the base value.
		Tag_text = Header,
		Text1 = C1,
		Text2 = C2,
		DynamicFiveStepRedGreenByCompareWhite = CompareBaseValue,
		// 108's new bid/ask board widget: a level's price against the previous close, its change and the tip's
		// rates by their sign, its name tags the header colour, its brief's titles C2/C3 and values grey.
		CompareWithPreClose = rise_fall_by_preclose,
		RiseFallByValue = CompareBaseValue,
		PositiveNegativeWithoutLimit = CompareBaseValue,
		DefaultTextBrush = Header,
		Normal2 = C2,
		Normal3 = C3,
		Description = Grey,
		// 108's title bar item: its latest price against the previous close, its rise and rise rate by the rise rate
		// (the held rules of those kinds).
		amount = rise_fall_by_preclose,
		rise_percentage = rise_fall_by_rise_percentage,
	}
	
	/// <summary>
	/// Chooses how a displayed field's value is turned into text. The values run from 0 to 138
	/// without gaps. Several members name the same precision but stay separate values, so each can
	/// be handled on its own. For example, market_precise, etfPrecise, ggdx_precise,
	/// market_precise_with_arrow and brand_precise all state three decimals.
	/// </summary>
	public enum FieldValueFormat 
	{
		/// <summary>
		/// Value 0 is what default(FieldValueFormat), an unassigned field and a failed parse
		/// produce, so they all fall back to text.
		/// </summary>
		text = 0,//文本
		
		number = 1,//数值
		
		check = 2,//勾选
		
		percentage = 3,//百分比
		
		precise = 4,//保留2位小数
		
		precise_3 = 5,//保留3位小数
		
		precise_4 = 6,//保留4位小数
		
		market_precise = 7,//保留3位小数
		
		etfPrecise = 8, /*ETF保留三位小数*/
		
		ggdx_precise = 9, /*公告打新保留三位小数*/
		
		market_precise_with_arrow= 10,//保留3位小数
		
		selfstock_precise = 11,//自选股模块特殊样式
		
		option_precise = 12,//期权保留4位小数
		
		volume = 13,//成交量的剩余位数缩短显示。没有单位，只是字符替换
		
		detail_volume = 14,//成交量的剩余位数缩短显示,添加单位 1234=1.23万+20% // detail_volume
		
		market_volume = 15,//同firadtradedmsum3，忽略后面的万+20缩短 // market_volume
		
		plus_volume = 16,//有正负号,后面缩短 // plus_volume
		
		plus_precise = 17, /*有正负号三位小数，市场专用 // plus_precise*/
		
		plus_int = 18,//有正负号,后面缩短// plus_int
		
		plus_unit_int = 19,//有正负号,后面缩短// plus_unit_int
		
		plus_market_precise = 20,//有正负号,3位小数// plus_market_precise
		
		plus_market_volume = 21,//有正负号,后面缩短// plus_market_volume
		
		market_volume_no_plus = 22,//有单位 // market_volume_no_plus
		
		number_no_plus = 23,//不含加号的数字，保留3位小数 // number_no_plus
		
		no_demo_money = 24,//1244,800.34 ===> 124万(金钱单位缩写，没有千分符）
		
		time = 25,//时间类型
		
		earning_ratio = 26,//市盈率，亏损显示--
		
		earning_ratio3 = 27,//市盈率三位小数，亏损显示--
		
		earning_ratio_money = 28,//市盈率金额，亏损显示--
		
		number_with_minus = 29,
		
		market_volume_no_unit = 30,//成交量的剩余数字 
		
		percentage_no_plus = 31,//强制去除百分号前的加号

		percentage_no_plus_nodecimal = 32,//强制去除百分号前的加号，不要小数
		
		ratio_to_percentage = 33,/*比例转换成百分数*/
		
		r_text = 34,/*r文本专用类型  */
		
		ggdx_text = 35,//公告打新中金额和成交额进行单位化的关系
		
		annual_seasons_report= 36, //年报季报类型// annual_seasons_report
		
		percentage_with_limitup = 37,  /*比较指数+涨跌幅，含涨跌停变色 */
		
		brand_precise = 38,  /*比较三位小数 */
		
		brand_percentage = 39,  /*比较指数涨跌幅 */
		
		new_share = 40,
		
		cdr_earning_text = 41,
		
		cdr_tpq_text = 42,
		
		money = 43,//funds_ratio // money
		
		money_precise = 44,//faccountreceivableyoy // money_precise
		
		RiseUpLimitState= 45,//romeResearch // 异动类型状态
		
		RiseUpLimitType = 46,//romeResearch // 异动类型
		
		number_of_uint32 = 47, /*tempName => 体检的一种解法，对uint32 类型的 00 00 20 00 小标数标记位转换成数量，如果根据目前的切小数来，差距达到 111111.000000 */
		
		percentage_show_historylimitUp = 48, //百分比类型带一个括号（单括号数字）
		
		classification_tag = 49,  //分类标签
		
		precise2EndWithX = 50, 
		
		number_negate = 51, /*like claco ，negateField(modelColumn.needValue) */
		
		timestamp_to_normaltime = 52, //timestamp _to_normaltime
		
		DefineText = 53,  //自定义文本
		
		// The formats that FieldTextConverter and LabelConfig name in name order.
		Automation = 54,
		DefinedText = 55,
		HH_MM = 56,
		Hundred_million_Format = 57,
		Int32 = 58,
		MoneyText = 59,
		Normal = 60,
		PercentPrecise = 61,
		Precise = 62,
		PreciseWithPlusSign = 63,
		Price = 64,
		Price1_DefaultSechemeByField = 65,
		QFWAddH = 66,
		QFWCNYA = 67,
		QFWCONTRACT = 68,
		QFWCustomLimitPercent = 69,
		QFWCustomLimitup = 70,
		QFWDaparts = 71,
		QFWdate = 72,
		QFWDAY = 73,
		QFWGTColumn = 74,
		QFWHand = 75,
		QFWHBB = 76,
		QFWHBL = 77,
		QFWHkHgtIsNanhuiStock = 78,
		QFWHMBZ = 79,
		QFWIncrFund = 80,
		QFWmg_status = 81,
		QFWMultiples = 82,
		QFWPct = 83,
		QFWPctPoint = 84,
		QFWPE = 85,
		QFWPer = 86,
		QFWPriceType = 87,
		QFWQFWPct = 88,
		QFWQSH = 89,
		QFWRange = 90,
		QFWRiseLimitState = 91,
		QFWRiseLimitType = 92,
		QFWRises = 93,
		QFWRiseUpLimit = 94,
		QFWSF = 95,
		QFWSimpleRaisePercent = 96,
		QFWSimpleRaisePercentwithpercent = 97,
		QFWSInt = 98,
		QFWStock = 99,
		QFWTradeTime = 100,
		QFWUpDown = 101,
		QFWVol = 102,
		QFWXSG = 103,
		QFWYe = 104,
		QFWYoy = 105,
		QFWZAF = 106,
		QFWzdcj_yc = 107,
		QFWZJL = 108,
		SimplePercent = 109,
		String = 110,
		text_status = 111,
		Time = 112,
		VolumeText = 113,
		WAN = 114,
		ZC003_DefineText = 115,
		ZYIndex = 116,
		ZYSub5 = 117,
		/// <summary>The plain value (the stock-warn tag labels' default format).</summary>
		Value = 118,
		// FuturesChain's price cells.
		DoNotShowLargerNumber = 119,
		// The formats of the SDK's field tables (FieldConvertors.TextMap), in name order.
		ChangeStockRatio = 120,
		ColorStockUnit = 121,
		ColorVolume = 122,
		CommissionAmount = 123,
		Date = 124,
		First10 = 125,
		FuturesCommissionAmount = 126,
		MoneyFlow = 127,
		NetAmount = 128,
		PERatio = 129,
		PerShareValue = 130,
		PercentRatio = 131,
		PercentValue = 132,
		Position = 133,
		Ratio = 134,
		RatioValue = 135,
		StockUnit = 136,
		UpLimitType = 137,
		Volume = 138,
		// The Telsatix field types' formats (FieldTypeConvert): the value as sent, and a number.
		Original = 139,
		Number = 140,
		// Named by the stock warn views.
		BlackNormal = 141,
		CtrlGDotP = 142,
		Decimal2 = 143,
		HighAll = 144,
		None = 145,
		Percentage = 146,
		StringContext = 147,
		// The older label configs' names (HistorySuperTraderPage's status board): two and three decimals are
		// precise and precise_3; no decimals and the count in hundred-million lots are.
		d2 = precise,
		d3 = precise_3,
		d0 = 148,
		yi_shou = 149,
		// Named by the older stock warn views (WarnCreateWidget, the message list).
		Default = 150,
		OptionalStock = 151,
		Standard = 152,
		// Named by BottomPanel's index labels.
		Float1 = 153,
		Float_Percent = 154,
		// The level-2 big-trade title's latest price (three decimals) and rise rate (two decimals, signed): the held
		// forms that print so.
		Float3 = QFWStock,
		Percent2 = QFWPct,
		// The futures best bid/ask panel's default for a field the tables do not list: text.
		Text = text,
		// The market-movement panel's stock tags show a rise rate: the held signed two-decimal form.
		General = QFWPct,
		// Named by the option board's futures quote: a price with its rise sign, and a plain price at the
		// security's decimals.
		Symbol = QFWZAF,
		Base = QFWPriceType,
		// The security grid's names: a whole number, a percentage; the rise rate, the trading-halt and the full-code
		// columns' own formats.
		Integer = d0,
		Percent = percentage,
		RiseRate = 155,
		Stop = 156,
		FullCode = 157,
		// The older names 076's level-2 Hong Kong page gives its brief boards: plain, two decimals, a number, a percentage
		// and hundred millions are the held forms; the extended percentage and the board name have none.
		FMT_NORMAL = Normal,
		FMT_DATA_2 = precise,
		FMT_DEC = number,
		FMT_PERCENT = percentage,
		FMT_BILLION = Hundred_million_Format,
		FMT_PERCENT_EX = 158,
		FMT_BOARD = 159,
		// 103's limit-up gene grid: the held signed two-decimal form.
		Decimal2Percentage = QFWPct,
		// 101's limit-up grid's rise column.
		Percentage3 = 160,
		// 032's quote bar's brief labels (the held forms of those kinds): the price, one decimal, the signed
		// two-decimal percentage, the amount in money units.
		Is_Latest = Price,
		Is_Float_1 = Float1,
		Is_Add_Percent_2 = QFWPct,
		Is_Amount_5 = no_demo_money,
		// The option chain's names: the option price format (期权保留4位小数) and the five-decimal form it
		// shows option prices in.
		OptionPreciseFormat = option_precise,
		FiveDecimal = 161,
		// 097's quote header: the rise as a signed price, the rise rate as a signed two-decimal percentage,
		// the value's own text (the held forms that print so); a latest time with its date has none.
		Price_Always_Flush_With_Sign = QFWZAF,
		Format_As_Condition = QFWPct,
		Value_As_Specified = String,
		Date_Yymmdd_With_Hhmm = 162,
		// The futures list rows: the latest price at the contract's decimals (the previous close or settlement while no
		// trade came) and the signed rise rate (the held forms; no held percentage form draws an arrow).
		Realtime_BothLatest_V2 = QFWPriceType,
		ContractChgperAndArrow_V2 = QFWPct,
		// 079's bid/ask board (the held forms): its prices, its counts, its commission ratio in the plain form
		// and its commission difference as a volume.
		FiveHundredPrice = Price,
		SecurityVolume = Volume,
		general = Normal,
		bid_ask_board = Volume,
		// 108's futures bid/ask board (as 079's board): its prices, its counts and differences.
		Native = Price,
		S11111 = Volume,
		// 108's paint grid's text columns, not sorted as numbers: a date and a time are the held forms; a time with
		// milliseconds and a branch name have none; its trading-halt form is Stop.
		YYYYMMDD = Date,
		HHMMSS = time,
		HHMMSSEF = 163,
		Branch = 164,
		StopBrand = Stop,
		// 075's brief board: its financial report's period (a year and month).
		SecurityTimeMonth = 165,
		// Battlefield's bid/ask board (as 079's built board formats the same columns): its prices, its counts
		// and differences; its side briefs' average price and total count; its commission brief's second column (the
		// commission difference, a lot count, as 079's bid_ask_board).
		Final = Price,
		FinalBold = Volume,
		MillionVolume = Price,
		MillionPcsStd = Volume,
		春节彩蛋 = Volume,
		// 108's header tags: the dates of a board's brief in their pop-up (the held date form).
		Datetime = Date,
		// 108's candle report's cells: the candle rows' code decimals, as CandleDataConverter shows them.
		Easy = QFWSimpleRaisePercent,
		// 048's security list: the latest price, the margin-trading amounts and the total volume (counts),
		// the signed rise rate.
		Latest = Price,
		BigNumber = Volume,
		TotalVolume = Volume,
		RisePercentage = QFWPct,
		// 016's DIY container's title: the latest price (the held price form).
		FlowPrice = Price,
		// 108's new header tags: the sector's signed rise rate (as RisePercentage); the brief pop-up's values
		// (a decimal with thousands separators).
		PercentageIntCaseA = QFWPct,
		DecimalWithQianfenWei = 166,
		// 108's new security header (the held forms that print so): the name's own text, the signed rise, the
		// signed two-decimal rise rate, the latest price shown as a placeholder.
		Raw = String,
		RiseAmount = QFWZAF,
		Percent_2Decimal_Plus = QFWPct,
		ContentTooTight = Price,
		// 108's bottom index bar (as 032's quote bar's brief labels): the latest price, the signed rise, the
		// signed rise rate, the amount in money units.
		CellText = Price,
		CellTextWithSymbol = QFWZAF,
		CellTextWithPercent = QFWPct,
		CellTextWithUnit = no_demo_money,
		// 108's quotation page's left list rows: the margin amount in money units, the signed rise rate.
		Amount = no_demo_money,
		RisePercent = QFWPct,
		// 089's sector introduction: its leading stocks' rise rates and the sector's year-to-date change (the
		// held signed two-decimal form).
		Text_AddPlus = QFWPct,
		// 108's option underlying strip: the security's name as the reply gives it (the held plain-text form).
		enm_Ext = String,
		// 108's soft data grid cells: a value already in percent ("12.35%"); a
		// signed rate ("+1.23%", the held signed two-decimal form).
		Value_100 = 167,
		Per_100 = QFWPct,
		// 108's topic-tracking stock tags: the rise in percent.
		rise_precentage = percentage,
		// 089's new bid/ask board: prices in two decimals; the full-speed rows' plain text, coloured only.
		F2 = precise,
		ColorOnly = text,
		// 108's new bid/ask board widget: prices in two decimals, its counts (lots or money) and shares as
		// volumes, its brief's coloured value as text.
		FormatTwoDividePanWithNull = precise,
		FormatSwitchByFlagWithNull = Volume,
		Share = Volume,
		StrongColor = text,
		// 108's title bar item: the security name as the reply gives it (the held plain-text form).
		original = String,
	}
}
