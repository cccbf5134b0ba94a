namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 异动-高开|低开
    /// </summary>
    public class WatchAssistRiseThanModel
    {
        /// <summary>
        /// 实时价格与开盘价比值（大于等于该比值会弹提醒）
        /// </summary>
        public double ChangePercent { get; set; }
    }
}
