namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 异动-封单涨幅波动-跌停萎缩
    /// </summary>
    public class WatchAssistTopFallVolumeSlumpModel
    {
        /// <summary>
        /// 封单减少量
        /// </summary>
        public double RestingOrderHandDecrease { get; set; }

        /// <summary>
        /// 降幅减少量
        /// </summary>
        public double RestingOrderPercentDecrease { get; set; }

        /// <summary>
        /// 手数变化量单选
        /// </summary>
        public bool HandRadio { get; set; }

        /// <summary>
        /// 降幅减少量单选
        /// </summary>
        public bool PercentRadio { get; set; }
    }
}
