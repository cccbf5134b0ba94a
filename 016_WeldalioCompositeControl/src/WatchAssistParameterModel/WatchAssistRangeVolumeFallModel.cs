/*
 * Holds the average-lots and lots-change values of the lots-fall rule, plus a shared
 * common-settings object.
 */
namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 异动-手数涨幅波动-跌
    /// </summary>
    public class WatchAssistRangeVolumeFallModel
    {
        /// <summary>
        /// 手数平均
        /// </summary>
        public double HandAverageVolumn { get; set; }
        /// <summary>
        /// 手数变化量
        /// </summary>
        public double ChangePercent { get; set; }

        /// <summary>
        /// Created along with the model, so it is not null after construction.
        /// </summary>
        public WatchAssistModelCommonClass futuresWatchAssistModelCommonClass = new WatchAssistModelCommonClass();
    }
}
