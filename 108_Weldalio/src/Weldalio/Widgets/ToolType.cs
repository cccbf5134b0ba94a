/*
 * Lists the drawing-tool kinds, numbered implicitly from None = 0 in declaration order, so Pointer
 * is 1 and eraser is the last tool before Max.
 */
namespace Weldalio.Widgets
{
    /// <summary>
    /// 绘图工具类型
    /// </summary>
    public enum ToolType
    {
        /// <summary>
        /// None comes first and takes the value 0, which is also the default of an unassigned
        /// ToolType.
        /// </summary>
        None,

        #region 新加工具类型
        // 指针
        Pointer,

        // 承压分析
        ChengYa_Analysis,

        // 定位线
        PositionLine,

                // 黄金线分析
                GoldenLine_Analysis,

                // 区间统计
                interval_statistics,

                // 矩形
                Rectangle,

                // 椭圆
                Ellipse,

                // 射线
                Line,

                // 线段
                SegLine,

                // 文本
                Text,

                // 水平线
                HorizonLine,

                // 垂直线
                VerticalLine,

                // 半周线
                HalfLine,

                // 周期线
                PeriodLine,

                // 斐波那契周期线
                FibPeriodLine,

                // 兰氏三角
                Lang3Line,

                // 兰氏五线谱
                Lang5Line,

                // 兰氏八分线+
                Lang8Line,

                // 箭头线
                ArrowLine,

                // 平行线
                ParallelLine,

                // 斐波那契回调线
                FibonacciLine,

                        // 江恩线
                        GannLine,

                        // 振幅尺
                        AmplitudeRuler,

                        // 时间尺
                        TimeRuler,

                        // 波浪尺
                        WaveRuler,

                        // 通道线
                        ChannelLine,

                        // 速阻线
                        SpeedResistance,

                        // 择时线
                        WarningLine,

                        //  橡皮擦
                        eraser,
        /// <summary>
        /// Max follows every tool, so its value is one more than that of eraser; inserting a member
        /// anywhere shifts the values of all members after it.
        /// </summary>
        Max
        #endregion
    }
}
