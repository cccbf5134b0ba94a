using Weldalio.CompositeControl.WatchAssist;
using System.Collections.Generic;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 期权行情
    /// </summary>
    public class OptionDataFilterModel
    {
        /// <summary>
        /// 升序
        /// </summary>
        public bool OrderAscending { get; set; } = true;
    }

    /// <summary>
    /// 期权行情面板配置文件
    /// </summary>
    public class OptionDataBoardConfigModel : OptionDataFilterModel
    {
        /// <summary>
        /// 已选期权名称
        /// </summary>
        public string SelectedOptionName { get; set; } = string.Empty;

        /// <summary>
        /// 已选择市场名称
        /// </summary>
        public string SelectedMarketName { get; set; } = string.Empty;

        /// <summary>
        /// 已选年月
        /// </summary>
        public string SelectedOptionMonth { get; set; } = "所有月份";

        /// <summary>
        /// 看涨看跌
        /// </summary>
        public string SelectedCallOrPut { get; set; } = "全部";

        /// <summary>
        /// 实值虚值
        /// </summary>
        public string SelectedInOrOutMoney { get; set; } = "全部";

        /// <summary>
        /// 已选合约类型
        /// </summary>
        public string SelectedNumberType { get; set; } = "全部合约";

        /// <summary>
        /// 默认-1，自定义选择1,2,3
        /// </summary>
        public int SelectedNumber { get; set; } = -1;

        /// <summary>
        /// 合约类型单独排序
        /// </summary>
        public List<string> MarketSortList { get; set; } = [];

        /// <summary>
        /// 常规期权
        /// </summary>
		public bool NormalOption { get; set; } = true;

        /// <summary>
        /// 连续期权
        /// </summary>
        public bool SerialOption { get; set; } = true;

        /// <summary>
        /// 期权分析面板保存选中价格
        /// </summary>
        public Dictionary<string, string> AnalysisSelectedPriceDic { get; set; } = [];

		/// <summary>
		/// 选中面板名称
		/// </summary>
		public string SelectedTabPage { get; set; } = "期权行情";
	}

    /// <summary>
	/// 期权行情临时配置
	/// </summary>
	public class TemporaryOptionConfigModel : OptionDataFilterModel
    {
        /// <summary>
        /// 已选期权类型 认购/认沽/全部
        /// </summary>
        public string SelectedOptionKind { get; set;} = "全部";
    }

	/// <summary>
	/// 期权页面配置文件
	/// </summary>
	public class OptionPageConfigModel
    {
        /// <summary>
        /// 选中面板名称
        /// </summary>
        public string SelectedTabPage { get; set; } = "期权行情";
    }

    /// <summary>
    /// 期权持仓量Json对象
    /// </summary>
    public class OptionPositionJsonModel
    {
        /// <summary>
        /// 期权持仓实体list
        /// </summary>
        public List<OptionPositionData> OptionPositionDatas { get; set; } = [];
    }

    /// <summary>
    /// 期权持仓实体类
    /// </summary>
    public class OptionPositionData
    {
        /// <summary>
        /// Month that this entry's call and put dictionaries describe. The two dictionaries are
        /// separate, so a key in one may be absent from the other, and readers must handle a
        /// missing key on either side.
        /// </summary>
        public string SelectedMonth { get; set; } = string.Empty;

        public Dictionary<string, double> CallOptionPositionData { get; set; } = [];

        public Dictionary<string, double> PutOptionPositionData { get; set; } = [];

        /// <summary>
        /// Flag kept as text, defaulting to "0". Compare it as a string, not as a bool or number.
        /// </summary>
        public string IsMainContract { get; set; } = "0";
    }

    /// <summary>
	/// 期权隐含波动比率Json对象
	/// </summary>
	public class OptionVolatilityJsonModel
    {
        /// <summary>
        /// 期权隐含波动实体list
        /// </summary>
        public List<OptionVolatilityData> OptionVolatilityDatas = [];
    }

    /// <summary>
    /// 期权隐含波动实体类
    /// </summary>
    public class OptionVolatilityData
    {
        /// <summary>
        /// Same shape as OptionPositionData: one month, separate call and put dictionaries, and a
        /// text flag.
        /// </summary>
        public string SelectedMonth { get; set; } = string.Empty;

        public Dictionary<string, double> CallOptionVolatilityData { get; set; } = [];

        public Dictionary<string, double> PutOptionVolatilityData { get; set; } = [];

        /// <summary>
        /// Text flag defaulting to "0", as in the position data.
        /// </summary>
        public string IsMainContract { get; set; } = "0";
    }

    /// <summary>
    /// 期权成交量Json对象
    /// </summary>
    public class OptionVolumeJsonModel
    {
        /// <summary>
        /// 期权成交量实体list
        /// </summary>
        public List<OptionVolumeData> OptionVolumeDatas { get; set; } = [];
    }

    /// <summary>
    /// 期权成交量实体类
    /// </summary>
    public class OptionVolumeData
    {
        /// <summary>
        /// Same shape as the position and volatility entries: one month and separate call and put
        /// dictionaries.
        /// </summary>
        public string SelectedMonth { get; set; } = string.Empty;

        public Dictionary<string, double> CallOptionVolumeData { get; set; } = [];

        public Dictionary<string, double> PutOptionVolumeData { get; set; } = [];

        /// <summary>
        /// Text flag defaulting to "0", as in the other per-month entries.
        /// </summary>
        public string IsMainContract { get; set; } = "0";
    }
}
