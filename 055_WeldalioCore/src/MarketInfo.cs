namespace Weldalio.Core
{
    /// <summary>
    /// 具体市场信息
    /// </summary>
    public class MarketInfo
    {         
        /// <summary>
        /// 市场旧版本市场 ID
        /// </summary>
        public short OldID { get; set; }
        /// <summary>
        /// 多语言市场名
        /// </summary>
        public MuiString Name { get; set; }
        /// <summary>
        /// 多语言短提示
        /// </summary>
        public MuiString ShortPrompt { get; set; }
        /// <summary>
        /// 每份期货合约对应数量，一手期货合约可交易多少份
        /// </summary>
        public uint ShareCountPerUnit { get; set; }
        /// <summary>
        /// 保留小数位数
        /// </summary>
        public uint DecimalDigits { get; set; }
        /// <summary>
        /// 市场默认坐标系统
        /// </summary>
        public AxisYType DefaultAxisYType { get; set; }
        /// <summary>
        /// 交易时间表
        /// </summary>
        public TradeTimeSpanCollection TradeTime { get; set; }
    }
}
