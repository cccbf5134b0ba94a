namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// k线类型改变事件参数.
    /// </summary>
    public class KLineTypeChangedArgs : ChartEventArgs
    {
        /// <summary>
        /// K线类型.
        /// </summary>
        public KLineType KLineType { get; set; }

        /// <summary>
        /// 构造.
        /// </summary>
        /// <param name="kLineType"></param>
        public KLineTypeChangedArgs(KLineType kLineType)
        {
            // The chart type is stored as given and may be replaced later through the setter.
            KLineType = kLineType;
        }
    }
}
