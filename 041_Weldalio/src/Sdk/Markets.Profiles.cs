/*
 * Keeps a static table that maps each Market to a MarketProfile and lets callers override a
 * market's price decimals at run time. The table is built once with the class. Its entries fall
 * into groups. Shanghai, Shenzhen, Jalsavan, index futures, new-three-board and Special use the
 * boundaries 09:30, 11:30, 13:00, 15:00; Hong Kong uses 09:30, 12:00, 13:00, 16:00; US uses 09:30,
 * 16:00; foreign exchange uses 00:00, 00:00; and mainland futures and gold use 20:00, 02:30,
 * 09:00, 15:30. Index markets get axis_type.index_unit and the rest get default_type. A second
 * static class declares lists and dictionaries for dynamically shown markets and for decimals kept
 * per market or per code, and nothing in this file fills the dictionaries.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk {
	/// <summary>
	/// 市场静态类,包括市场配置信息
	/// </summary>
	public static class MarketProfiles {
		/// <summary>
		/// Sets a market's price decimals by looking the market up in profile_dictionary. When
		/// found, the stored profile object is edited in place, so every holder of that object sees
		/// the new value. Profiles made earlier with copy() keep their own value. When the market
		/// is absent, a profile is added that carries the _bad_value entry's settings (old id 17,
		/// volume unit 100, sessions 09:30/11:30/13:00/15:00, default display, the default names)
		/// with the given decimals.
		/// </summary>
		public static void replace_price_decimal(Market market, uint value)
		{
			MarketProfile profile;
			// TryGetValue guards the Add below, so Add never meets a duplicate key. For example,
			// replace_price_decimal(Markets.ShanghaiBond, 2) finds the bond entry (volume unit 10,
			// decimals 3) and leaves it at decimals 2 with every other field unchanged.
			if (profile_dictionary.TryGetValue(market, out profile)) {
				// This changes only price_decimal. Names, old id, sessions and display info stay
				// as the table built them.
				profile.price_decimal = value;
			} else {
				// The added entry stays in the table, so a second call for the same market takes
				// the in-place branch above. Because the default names are reused, such markets
				// cannot be told apart by name from _bad_value or from each other.
				profile_dictionary.Add(market, new MarketProfile(17, 100, value, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
				new show_info_collection(axis_type.default_type), "默认品种", "默认"));
			}
		}

		/// <summary>
		/// 市场 -> profile
		/// </summary>
		internal readonly static Dictionary<Market, MarketProfile> profile_dictionary = new Dictionary<Market, MarketProfile>
        {
            {
                Market._bad_value, new MarketProfile(17, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "默认品种", "默认")
            },
            //沪市
            {
                Markets.ShanghaiStockA, new MarketProfile(17, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "沪市A股", "沪A")
            },
            {
                Markets.ShanghaiStockB, new MarketProfile(18, 100, 3, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "沪市B股", "沪B")
            },
            {
                Markets.ShanghaiBond, new MarketProfile(19, 10, 3, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "沪市债券", "沪债")
            },
            {
                Markets.ShanghaiIndex, new MarketProfile(16, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.index_unit), "沪市指数", "沪指")
            },
            {
                Markets.ShanghaiFund, new MarketProfile(20, 100, 3, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "沪市基金", "沪基")
            },
            {
                Markets.ShanghaiRisk, new MarketProfile(22, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "上证风险", "沪A")
            },
            //深市
            {
                Markets.ShenzhenStockA, new MarketProfile(33, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "深市A股", "深A")
            },
            {
                Markets.ShenzhenStockB, new MarketProfile(34, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "深市B股", "深B")
            },
            {
                Markets.ShenzhenBond, new MarketProfile(35, 10, 3, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.default_type), "深市债券", "深债")
            },
            {
                Markets.ShenzhenIndex, new MarketProfile(32, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }),
					new show_info_collection(axis_type.index_unit), "深市指数", "深指")
            },
            {
                Markets.ShenzhenFund, new MarketProfile(36, 100, 3, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }), new show_info_collection(axis_type.default_type),
						"深市基金", "深基")
            },
            //板块, 同花顺
            {
                Markets.JalsavanIndex, new MarketProfile(48, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }), new show_info_collection(axis_type.index_unit), "同花顺指数",
						"同指")
            },
            //期货合约
            {
                Markets.IndexFuture, new MarketProfile(41, 1, 1, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }), new show_info_collection(axis_type.default_type), "股指期货",
						"指期")
            },
            //香港市场
            {
                Markets.HongkongStock, new MarketProfile(177, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "12:00", "13:00", "16:00" }), new show_info_collection(axis_type.default_type), "香港股市",
						"港股")
            },
            {
                Markets.HongkongIndex, new MarketProfile(176, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "12:00", "13:00", "16:00" }), new show_info_collection(axis_type.index_unit), "香港指数",
						"港指")
            },
            {
                Markets.HongkongStockG, new MarketProfile(178, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "12:00", "13:00", "16:00" }), new show_info_collection(axis_type.default_type), "香港股市",
						"港股")
            },
            {
                Markets.HongkongFund, new MarketProfile(180, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "12:00", "13:00", "16:00" }), new show_info_collection(axis_type.default_type), "香港基金",
						"港基")
            },
            {
                Markets.HongkongW, new MarketProfile(179, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "12:00", "13:00", "16:00" }), new show_info_collection(axis_type.default_type), "香港认股证",
						"港股")
            },
            {
                Markets.HongkongD, new MarketProfile(181, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "12:00", "13:00", "16:00" }), new show_info_collection(axis_type.default_type), "香港债券",
						"港债")
            },
            {
                Markets.HongkongB, new MarketProfile(182, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "12:00", "13:00", "16:00" }), new show_info_collection(axis_type.default_type), "香港牛熊证",
						"港股")
            },
            //美国市场
            {
                Markets.UsaNyse, new MarketProfile(169, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "16:00" }), new show_info_collection(axis_type.default_type), "纽约交易所", "美股")
            },
            {
                Markets.UsaAmes, new MarketProfile(170, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "16:00" }), new show_info_collection(axis_type.default_type), "美国交易所", "美股")
            },
            {
                Markets.UsaNasdaqQ, new MarketProfile(185, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "16:00" }), new show_info_collection(axis_type.default_type), "纳斯达克精选", "美股")
            },
            {
                Markets.UsaNasdaqS, new MarketProfile(186, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "16:00" }), new show_info_collection(axis_type.default_type), "纳斯达克证券", "美股")
            },
            {
                Markets.UsaIndex, new MarketProfile(88, 1, 3, new TradeTimeSpanCollection(new[] { "09:30", "16:00" }), new show_info_collection(axis_type.index_unit), "美国指数", "美指")
            },
            //外汇市场
            {
                Markets.BasicForeignExchange, new MarketProfile(187, 1, 4, new TradeTimeSpanCollection(new[] { "00:00", "00:00" }), new show_info_collection(axis_type.default_type), "基本汇率", "外汇")
            },
            {
                Markets.CrossForeignExchange, new MarketProfile(188, 1, 4, new TradeTimeSpanCollection(new[] { "00:00", "00:00" }), new show_info_collection(axis_type.default_type), "交叉汇率", "外汇")
            },
            {
                Markets.ReverseForeignExchange, new MarketProfile(189, 1, 4, new TradeTimeSpanCollection(new[] { "00:00", "00:00" }), new show_info_collection(axis_type.default_type), "反向汇率", "外汇")
            },
            //期货市场
            {
                Markets.ShangHaiGold, new MarketProfile(81, 1, 2, new TradeTimeSpanCollection(new[] { "20:00", "02:30", "09:00", "15:30" }), new show_info_collection(axis_type.default_type), "上海黄金", "金交所")
            },
            {
                Markets.ShangHaiFutures, new MarketProfile(65, 1, 0, new TradeTimeSpanCollection(new[] { "20:00", "02:30", "09:00", "15:30" }), new show_info_collection(axis_type.default_type), "上期所", "期货")
            },
            {
                Markets.DaLianFutures, new MarketProfile(66, 1, 0, new TradeTimeSpanCollection(new[] { "20:00", "02:30", "09:00", "15:30" }), new show_info_collection(axis_type.default_type), "大商所", "期货")
            },
            {
                Markets.ZhengZhouFutures, new MarketProfile(67, 1, 0, new TradeTimeSpanCollection(new[] { "20:00", "02:30", "09:00", "15:30" }), new show_info_collection(axis_type.default_type), "郑商所", "期货")
            },
			{
                Markets.ForeignFutures, new MarketProfile(217, 1, 3, new TradeTimeSpanCollection(new[] { "20:00", "02:30", "09:00", "15:30" }), new show_info_collection(axis_type.default_type), "外盘期货连续", "期货")
            },
            {
				Markets.PreciousMetal, new MarketProfile(218, 1, 3, new TradeTimeSpanCollection(new[] { "08:00", "07:59" }), new show_info_collection(axis_type.default_type), "贵金属现货", "期货")
            },
            {
				Markets.Special, new MarketProfile(17, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }), new show_info_collection(axis_type.default_type), "功能", "功能")
            },
            //新三板
            {
				Markets.NewThreeBoardA, new MarketProfile(145, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }), new show_info_collection(axis_type.default_type), "新三板", "股转")
            },//与上证A股相同
            {
				Markets.NewThreeBoardB, new MarketProfile(146, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }), new show_info_collection(axis_type.default_type), "新三板", "股转")
            },//与上证A股相同
            {
				Markets.NewThreeBoardT, new MarketProfile(150, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }), new show_info_collection(axis_type.default_type), "新三板", "股转")
            },//参考的股权和基金
            {
				Markets.NewThreeBoardIndex, new MarketProfile(144, 100, 2, new TradeTimeSpanCollection(new[] { "09:30", "11:30", "13:00", "15:00" }), new show_info_collection(axis_type.default_type), "新三板指数", "指数")
            },
			{
				Markets.YYLXFuture, new MarketProfile(219, 1, 3, new TradeTimeSpanCollection(new[] { "08:00", "07:59" }), new show_info_collection(axis_type.default_type), "ICE期货", "期货")
            },
		};
	}

	/// <summary>
	/// 特殊证券, 按代码保存精度值
	/// </summary>
	public static class defaults_special_decimal {
		/// <summary>
		/// Holds seven markets: DaLianFutures, ForeignFutures, IndexFuture, ShangHaiFutures,
		/// ZhengZhouFutures, ShangHaiGold and YYLXFuture. Their decimals in profile_dictionary
		/// vary, from 0 for the three mainland futures exchanges to 3 for ForeignFutures and
		/// YYLXFuture. The list is a public mutable field, so other code can add or remove markets
		/// at run time.
		/// </summary>
		public static List<Market> to_dynamic_market = new List<Market> {
			Markets.DaLianFutures, Markets.ForeignFutures, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.ZhengZhouFutures,
			Markets.ShangHaiGold, Markets.YYLXFuture
		}; //对无法判断如何显示的market使用dynamic显示方式

		/// <summary>
		/// Nested map: market, then security code, then decimals. It starts empty and only records
		/// markets and codes that some caller adds. A code missing here has no entry, so readers
		/// must fall back to another source of decimals.
		/// </summary>
		public static Dictionary<Market, Dictionary<string, uint>> code_decimal = new Dictionary<Market, Dictionary<string, uint>>();
		/// <summary>
		/// Per-market decimals kept apart from profile_dictionary. replace_price_decimal writes
		/// only to profile_dictionary and never here, so the two stores are updated independently.
		/// </summary>
		public static Dictionary<Market, uint> price_decimal = new Dictionary<Market, uint>();
	}
}
