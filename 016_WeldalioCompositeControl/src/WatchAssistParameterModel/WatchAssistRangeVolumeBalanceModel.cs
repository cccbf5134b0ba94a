namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 异动-手数量波动平衡
    /// </summary>
    public class WatchAssistRangeVolumeBalanceModel
    {
        /// <summary>
        /// 手数平均
        /// </summary>
        public double HandAverageVolumn { get; set; }


        /// <summary>
        /// 涨跌范围均衡-涨幅
        /// </summary>
        public double LeftChangeValue { get; set; }

        /// <summary>
        /// 涨跌范围均衡-跌幅
        /// </summary>
        public double RightChangeValue { get; set; }
    }
}
