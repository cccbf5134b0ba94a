using System.ComponentModel;

namespace Weldalio.Context
{
		/// <summary>
		/// Values are explicit and not contiguous, ranging from 324 to 382, so each new member
		/// needs its own explicit value.
		/// </summary>
		public enum SecurityAppId
		{
				//画线相关
				[Description("文本类画线")]
				TextBasedLineDraw = 324,

				[Description("自选板块重命名")]
				SelfBlockRename = 325,

				[Description("策略板块-编辑策略名称")]
				StrategyNameEdit = 328,

				[Description("策略板块-搜索")]
				StrategySearch = 332,
				
				[Description("股市便签&文字标记")]
				StickyNoteTextMarker= 334,
				
				[Description("自定义tab名称")]
				CustomTabName=335,
				
				[Description("指标编写&指标名称")]
				IndicatorEditName=336,

				[Description("发现-应用名称")]
				DiscoverApplicationName = 338,

				[Description("顶部右上角搜索框")]
				SearchBox = 382,

				// The checker's names for the same two apps (it sends them as TextBasedLineDraw and SearchBox).
				TextCellLineDraw = TextBasedLineDraw,
				SearchAds = SearchBox,
			// The smart stock pick's names: its strategy name and its iwencai search (the strategy name and search apps).
			iWenCai = StrategyNameEdit,
			iWenCaiSearch = StrategySearch,
			// The stock pick's name for its strategy rename (the strategy name app).
			WencaiHelper = StrategyNameEdit,
			// The smart stock pick's input box checks its search text before saving it as a strategy (the strategy search app).
			SmartStockPick = StrategySearch
		}
}
