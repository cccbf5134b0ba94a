namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 异动-手数涨幅波动-涨
    /// </summary>
    public class WatchAssistRangeVolumeRiseModel
    {
        /// <summary>
        /// 手数平均
        /// </summary>
        public double HandAverageVolumn { get; set; }
        /// <summary>
        /// 手数变化量
        /// </summary>
        public double ChangePercent { get; set; }
    }
}
