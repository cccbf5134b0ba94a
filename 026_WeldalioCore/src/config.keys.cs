/*
 * Holds the string keys for user settings, both as short segment names and as slash-separated
 * paths such as basic_set/boss/atl_z_hide, together with defaults for some of them.
 * GetDefaultValue maps a key to its default text, mostly "true" or "false", and returns an empty
 * string for any key it does not list. GetDefaultLayOutValue returns indicator defaults only for a
 * few quotation pages named in QuotationLayoutKeys. The switch cases use these constants, so
 * editing a constant's text also changes which key receives a default.
 */
using System;
namespace Weldalio.Core {
	/// <summary>
	/// 这个类应该是主应用程序专有的,放进Core层是一个错误. 每个键的具体定义是由上层提供的(用户提供的),所以应该在主应用程序中修改这个类.
	/// </summary>
	public sealed class configuration_keys {
		#region old
		/// <summary>
		/// Keys are matched as exact text, so the spelling of this value must stay as it is.
		/// </summary>
		public const string m_version = "verison";

		public const string personal = "personal";

		/// <summary>
		/// These segments begin the path keys further down; for example, basic_set starts
		/// basic_set/scroll/three_row.
		/// </summary>
		public const string basic = "basic_set";
		public const string function = "function_set";

		public const string layout = "layout_set";
		//layout_btn_state
		public const string layout_state = "layout_btn_state";

		public const string log_out = "log_out";
		public const string power_start = "power_start";
		public const string min_hide = "min_hide";

		/// <summary>
		/// The member name differs from its text "scroll". The path verital_scroll_three is
		/// basic_set, then scroll, then three_row.
		/// </summary>
		public const string vertail_scroll = "scroll";
		public const string three_row = "three_row";
		public const string one_screem = "one_screem";

		/// <summary>
		/// These are the segment names for the boss-key paths; BossHideKey, BossEnableKey and
		/// BossKeyValue end in atl_z_hide, atl_z_enable and boss_key_value under basic_set/boss.
		/// </summary>
		public const string boss = "boss";
		public const string atl_z_hide = "atl_z_hide";
		public const string diy_bosskey = "atl_z_enable";
		public const string bosskey_value = "boss_key_value";
		public const string askShinkPanel_value = "AskShinkPanel_HideKey";
		public const string bidShinkPanel_value = "BidShinkPanel_HideKey";
                                                  
		public const string diy_ALT = "ALT";
		public const string diy_SHIFT = "SHIFT";
		public const string diy_CTRL = "CTRL";
		/// <summary>
		/// default_Alt is also the default that GetDefaultValue returns for BossKeyValue.
		/// </summary>
		public const string default_Alt = "ALT + Z";
		public const string NoneBossKey = "无";

		/// <summary>
		/// These are the segments of the basic_set/Keyboard/ shortcut keys. Detil holds the text
		/// "Detail".
		/// </summary>
		public const string Keyboard = "Keyboard";
		public const string JiuCuo = "JiuCuo";
		public const string Detil = "Detail";
		public const string Money = "Money";        

		public const string myfavourte = "myfavourte";
		public const string up = "up";
		public const string down = "down";

		/// <summary>
		/// These period names are bare segments, while the period path keys below start with
		/// periods/ instead.
		/// </summary>
		public const string period = "period";
		public const string sixty_minutes = "sixty_minutes";
		public const string thirty_minutes = "thirty_minutes";
		public const string fifteen_minutes = "fifteen_minutes";
		public const string five_minutes = "five_minutes";
		public const string one_minute = "one_minute";

		public const string week = "week";
		public const string month = "month";
		public const string season = "season";
		public const string year = "year";

		//情报
		public const string information = "information";
		public const string show_action = "show_action";
		public const string show_kcb_action = "show_kcb_action";
		public const string handicap_collapse = "handicap_collapse";
		public const string show_informine_trend = "show_informine_trend";
		public const string show_informine_candle = "show_informine_candle";
		public const string limit_analysis = "limit_analysis";
		public const string limitlow_analysis = "limitlow_analysis";
		public const string important_event = "important_event";
		public const string show_gap = "show_gap";

		//界判
		public const string jiepan = "jiepan";
		public const string show_seven_day = "show_seven_day";

		public const string float_window = "float_window";
		public const string allow_drop = "allow_drop";
		public const string axis_type = "axis_type";
		public const string limit_up_type = "limit_up_type";
		public const string change_axis_type = "change_axis_type";

		/// <summary>
		/// These three names are both GetDefaultValue cases and the keys that GetDefaultLayOutValue
		/// matches. Only the bare names match, not the layout_set paths.
		/// </summary>
		public const string trend_index = "trend_index";
		public const string candle_index = "candle_index";
		public const string collapsed_button = "collapsed_button";

		public static string GetDefaultValue(string key) {
			// A string switch compares exact, case-sensitive text. A null key matches no case and
			// falls through to string.Empty.
			switch(key) {
				case configuration_keys.BossHideKey: {
						return "true";
					}
				case configuration_keys.BossKeyValue: {
						return configuration_keys.default_Alt;
					}
				case configuration_keys.DisplayAnimation:
				case configuration_keys.DisplayAntiAlias: {
						return "true";
					}
				case configuration_keys.information_limitlow_analysis: {
						return "true";
					}
				case configuration_keys.AskShinkPanelHideKey: {
						return "true";
					}
				case configuration_keys.BidShinkPanelHideKey: {
						return "true";
					}
				case configuration_keys.BossEnableKey: {
						return "true";
					}
				case configuration_keys.JiuCuoKey: {
						return "true";
					}
				case configuration_keys.ShowQueueDetailsKey: {
						return "true";
					}
				// verital_scroll_three and verital_scroll_wheel default to "false", but
				// verital_scroll_screem has no case and gets an empty string.
				case configuration_keys.verital_scroll_three: {
						return "false";
					}
				case configuration_keys.ShowMoneyKey: {
						return "false";
					}
				case configuration_keys.limit_up_axis_type: {
						return "false";
					}
				case configuration_keys.axis_change_axis_type: {
						return "default_type";
					}
				// These return an empty string, the same as an unlisted key, so a caller cannot
				// tell an explicit empty default from a missing one.
				case configuration_keys.trend_index: {
						return "";
					}
				case configuration_keys.candle_index: {
						return "";
					}
				case configuration_keys.information_show_position_line_trend:
				case configuration_keys.information_show_position_line_candle:
				case configuration_keys.information_show_recommend_strategy: {
						return "true";
					}
				case configuration_keys.verital_scroll_wheel: {
						return "false";
					}
				case configuration_keys.layout_state_bigtrade_collapsed_button: {
						return "true";
					}
				case danmaku_is_open: {
						return "true";
					}
				// The default is the text "0", which the caller must parse itself.
				case danmaku_text_color: {
						return "0";
					}
				//快速买入卖出
				case security_add_enable_to_query_key: {
						return "true";
					}
			}
			// Unlisted keys, including all layout_set path keys except the bigtrade one, end up
			// here.
			return string.Empty;
		}

		/// <summary>
		/// 不要在这个键值中使用"layout_set"
		/// </summary>
		public static string GetDefaultLayOutValue(string page, string key) {
			// page.Equals throws on a null page and compares ordinally. Example: page "Bonds" with
			// key candle_index gives ",volume,MA", while page "SHSZ" gives an empty string for
			// every key.
			if(page.Equals(QuotationLayoutKeys.Bonds) || page.Equals(QuotationLayoutKeys.NewThreeBoard)
				|| page.Equals(QuotationLayoutKeys.NewThreeBoardIndex) || page.Equals(QuotationLayoutKeys.NewThreeBoardT)
				|| page.Equals(QuotationLayoutKeys.YesterdayUpperBlock)) {
				switch(key) {
					case trend_index: {
							// Split on commas, ",volume" gives an empty first entry followed by
							// "volume".
							return ",volume";
						}
					case candle_index: {
							return ",volume,MA";
						}
					case collapsed_button: {
							return "";
						}
				}
			}
			return string.Empty;
		}
		#endregion

		#region 一般只应该设置base节点下层的值,不推荐随便直接设置一级title, 那样容易摸不清所谓的counterClass.

		/// <summary>
		/// 底层,不要在此文件里修改.在某个客户那里修改了之后,其他客户会都跟着变化.
		/// </summary>
		public const string log_out_power_start = "basic_set/log_out/power_start";
		/// <summary>
		/// 进入股票中心默认界面
		/// </summary>
		public const string log_out_min_hide = "basic_set/log_out/min_hide";

		/// <summary>
		/// 快捷查询界面翻页方式
		/// </summary>
		public const string verital_scroll_three = "basic_set/scroll/three_row";
		/// <summary>
		/// 快捷查询界面是否手动翻页(是否翻满一屏)
		/// </summary>
		public const string verital_scroll_screem = "basic_set/scroll/one_screem";
		/// <summary>
		/// 鼠标滚轮翻页
		/// </summary>
		public const string verital_scroll_wheel = "basic_set/scroll/scroll_wheel";

		/// <summary>
		/// Defaults to "true", as does BossEnableKey.
		/// </summary>
		public const string BossHideKey = "basic_set/boss/atl_z_hide";
		public const string DisplayAnimation = "basic_set/Display/animation";
		public const string DisplayAntiAlias = "basic_set/Display/anti_aliasing";

		public const string BossEnableKey = "basic_set/boss/atl_z_enable";

		public const string BossKeyValue = "basic_set/boss/boss_key_value";

		/// <summary>
		/// 快捷键:"交易-撤单"
		/// </summary>
		public const string JiuCuoKey = "basic_set/Keyboard/JiuCuo";

		/// <summary>
		/// 快捷键:"交易-查看队列详情"
		/// </summary>
		public const string ShowQueueDetailsKey = "basic_set/Keyboard/Detail";

		/// <summary>
		/// 快捷键:"交易-查看我的资金"
		/// </summary>
		public const string ShowMoneyKey = "basic_set/Keyboard/Money";

		/// <summary>
		/// Both LimitAnalysis keys default to "true".
		/// </summary>
		public const string AskShinkPanelHideKey = "function_set/LimitAnalysis/AskShinkPanel_HideKey";

		public const string BidShinkPanelHideKey = "function_set/LimitAnalysis/BidShinkPanel_HideKey";

		/// <summary>
		/// 微观图, 上证涨幅榜,深证涨幅榜
		/// </summary>
		public const string myfavourte_up = "function_set/myfavourte/up";

		/// <summary>
		/// 下跌幅榜
		/// </summary>
		public const string myfavourte_down = "function_set/myfavourte/down";

		/// <summary>
		/// 显示行情tab上的各个快捷按钮
		/// </summary>
		public const string information_show_action = "function_set/information/show_action";

		/// <summary>
		/// 显示科创板块相关的快捷按钮
		/// </summary>
		public const string information_show_kcb_auction = "function_set/information/show_kcb_action";

		/// <summary>
		/// 显示五档行情
		/// </summary>
		public const string information_handicap_collapse = "function_set/information/handicap_collapse";

		/// <summary>
		/// 显示分时图买卖点信号
		/// </summary>
		public const string information_show_informine_trend = "function_set/information/show_informine_trend";

		/// <summary>
		/// 显示k线买卖点信号
		/// </summary>
		public const string information_show_informine_candle = "function_set/information/show_informine_candle";

		/// <summary>
		/// 显示涨停分析情报
		/// </summary>
		public const string information_limit_analysis = "function_set/information/limit_analysis";

		/// <summary>
		/// 显示跌停分析情报
		/// </summary>
		public const string information_limitlow_analysis = "function_set/information/limitlow_analysis";

		/// <summary>
		/// 显示重要事件预警
		/// </summary>
		public const string information_important_event = "function_set/information/important_event";

		/// <summary>
		/// 显示大幅高开低收股
		/// </summary>
		public const string information_show_gap = "function_set/information/show_gap";

		/// <summary>
		/// 分时看涨/看跌 仓位线
		/// </summary>
		public const string information_show_position_line_trend = "function_set/information/show_position_line_trend";

		/// <summary>
		/// k线看涨/看跌 仓位线
		/// </summary>
		public const string information_show_position_line_candle = "function_set/information/show_position_line_candle";

		/// <summary>
		/// 是否显示推荐当日策略
		/// </summary>
		public const string information_show_recommend_strategy = "function_set/information/show_recomment_strategy";

		/// <summary>
		/// 展示7天时间结交
		/// </summary>
		public const string jiepan_show_seven_day = "function_set/jiepan/show_seven_day";


		/// <summary>
		/// Defaults to "false". axis_change_axis_type instead defaults to the non-boolean text
		/// "default_type".
		/// </summary>
		public const string limit_up_axis_type = "function_set/axis_type/limit_up_type";
		/// <summary>
		/// 是否允许主动切换上下坐标轴
		/// </summary>
		public const string axis_change_axis_type = "function_set/axis_type/change_axis_type";

		/// <summary>
		/// These periods and blocks paths sit outside basic_set and function_set, and
		/// GetDefaultValue has no case for them.
		/// </summary>
		public const string periods_shows = "periods/show_period";

		public const string all_periods = "periods/all_period";

		public const string block_watches = "blocks/watches";
		public const string float_window_arrow_drop = "function_set/float_window/allow_drop";

		/// <summary>
		/// These are the full-path forms of trend_index, candle_index and collapsed_button.
		/// GetDefaultValue does not match them and returns an empty string.
		/// </summary>
		public const string layout_state_trend_index = "layout_set/layout_btn_state/trend_index";
		public const string layout_state_candle_index = "layout_set/layout_btn_state/candle_index";
		public const string layout_state_collapsed_button = "layout_set/layout_btn_state/collapsed_button";

		/// <summary>
		/// This is the shared prefix of the layout keys; appending "trend_index" rebuilds
		/// layout_state_trend_index exactly.
		/// </summary>
		public const string layout_state_path = "layout_set/layout_btn_state/";

		/// <summary>
		/// Unlike the three keys above, this layout key has a GetDefaultValue case, which returns
		/// "true".
		/// </summary>
		public const string layout_state_bigtrade_collapsed_button = "layout_set/layout_btn_state/bigtrade_collapsed_button";

		/// <summary>
		/// The trailing slash means a name is appended to form a full key.
		/// </summary>
		public const string button_new_fun_tip_set_path = "new_func_tip/";


		//k线试探锁定缩放量
		/// <summary>
		/// 缩放值-实际数据点宽度
		/// </summary>
		public const string lock_candle_zoom_point_width = "lock_candle_zoom/point_width";

		/// <summary>
		/// 缩放值-间隔宽度
		/// </summary>
		public const string lock_candle_zoom_inter_width = "lock_candle_zoom/inter_width";

		/// <summary>
		/// 当前配置值的报价器索引
		/// </summary>
		public const string lock_candle_zoom_config_index = "lock_candle_zoom/config_index";

		/// <summary>
		/// This is the top segment of the two danmaku paths below.
		/// </summary>
		public const string danmaku = "danmaku";

		public const string danmaku_text_color = "danmaku/text_color";

		/// <summary>
		/// Defaults to "true" in GetDefaultValue.
		/// </summary>
		public const string danmaku_is_open = "danmaku/is_open";

		/// <summary>
		/// 运营需求-快捷买入卖出中添加自选股开关
		/// </summary>
		public const string operations = "operations";
		public const string security_add_enable_to_query_key = "function_set/operations/security_add_enable_to_query";
        public const string security_add_enable_to_query_value = "security_add_enable_to_query";

		#endregion
	}
}
