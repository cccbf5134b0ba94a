namespace Flight.Base
{
    /// <summary>
    /// 品种信息: one futures or option variety as the variety list of the market server gives it
    /// (VarietyManager reads the list by these member names).
    /// </summary>
    public class VarietyInfo
    {
        /// <summary>品种代码 ("rb", "m")</summary>
        public string VarietyCode { get; set; }
        /// <summary>最小变动价位</summary>
        public double PriceStep { get; set; }
        /// <summary>交易单位（每手数量）</summary>
        public double TradeUnit { get; set; }
        /// <summary>是否有夜盘</summary>
        public bool IsNightTrading { get; set; }
        /// <summary>品种名称 ("螺纹钢")</summary>
        public string Name { get; set; }
        /// <summary>品种类别: the key of its lot setting</summary>
        public string Type { get; set; }
        /// <summary>交易所</summary>
        public Exchange_F Market { get; set; }
        public ProductClass ProductClass { get; set; }
        /// <summary>交易单位的单位 ("吨")</summary>
        public string UnitName { get; set; }
        /// <summary>报价单位 ("元/吨")</summary>
        public string PriceUnit { get; set; }
    }
}
