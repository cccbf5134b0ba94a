namespace Weldalio.Sdk
{
    /// <summary>
    /// 画线工具
    /// </summary>
    public enum ToolType
    {
        /// <summary>
        /// 指针
        /// </summary>
        Pointer = 0,

        /// <summary>
        /// 线段
        /// </summary>
        Line = 16,

        /// <summary>
        /// 椭圆
        /// </summary>
        Ellipse = 18,

        /// <summary>
        /// 矩形
        /// </summary>
        Rectangle = 20,

        /// <summary>
        /// 上箭头
        /// </summary>
        ArrowMarkUp = 21,

        /// <summary>
        /// 黄金分割线
        /// </summary>
        GoldenSectionLine = 23,

        /// <summary>
        /// 周期线
        /// </summary>
        PeriodLine = 26,

        /// <summary>
        /// FIB周期线
        /// </summary>
        FibPeriodLine = 27,

        /// <summary>
        /// 平行线
        /// </summary>
        ParallelLine = 36,

        /// <summary>
        /// 百分比线
        /// </summary>
        PercentageLine = 39,

        /// <summary>
        /// 下箭头
        /// </summary>
        ArrowMarkDown = 40,

        /// <summary>
        /// 通道线
        /// </summary>
        ChannelLine = 47,

        /// <summary>
        /// 射线
        /// </summary>
        HalfLine = 48,

        /// <summary>
        /// 直线
        /// </summary>
        StraightLine = 49,

        /// <summary>
        /// 水平线
        /// </summary>
        HorizonLine = 54,

        /// <summary>
        /// 垂直线
        /// </summary>
        VerticalLine = 55,

        /// <summary>
        /// 兰氏线84.6
        /// </summary>
        Lang8Line = 56,

        /// <summary>
        /// 兰氏线55
        /// </summary>
        Lang5Line = 57,

        /// <summary>
        /// 兰氏线33
        /// </summary>
        Lang3Line = 58,

        /// <summary>
        /// 折线
        /// </summary>
        PathLine = 61,

        /// <summary>
        /// 箭头线
        /// </summary>
        ArrowLine = 62,

        /// <summary>
        /// 回归趋势线
        /// </summary>
        RegressionTrend = 66,

        /// <summary>
        /// 文字
        /// </summary>
        Text = 67,

        /// <summary>
        /// 对话框
        /// </summary>
        Callout = 68,

        /// <summary>
        /// 正圆
        /// </summary>
        TrueCircle = 70,

        /// <summary>
        /// 阻力拱线
        /// </summary>
        ResistanceArchLine = 72,

        /// <summary>
        /// 时间尺
        /// </summary>
        TimeRuler = 79,

        /// <summary>
        /// 速度阻力线
        /// </summary>
        SpeedResistance = 81,

        /// <summary>
        /// 江恩角度线
        /// </summary>
        JiangEnAngleLine = 82,

        /// <summary>
        /// 艾略特三角形
        /// </summary>
        Triangle = 83,

        /// <summary>
        /// 目标测算线
        /// </summary>
        TargetMeasureLine = 87,

        /// <summary>
        /// 振幅尺
        /// </summary>
        AmplitudeRuler = 88,

        /// <summary>
        /// 波幅尺
        /// </summary>
        WaveRuler = 89,

        /// <summary>
        /// 栅栏线
        /// </summary>
        FenceLine = 92,

        /// <summary>
        /// 安德鲁斯叉
        /// </summary>
        AndrewPichforkLine = 93,

        /// <summary>
        /// 新百分比线
        /// </summary>
        NewBoxLine = 97,

        /// <summary>
        /// 箭头标记
        /// </summary>
        ArrowMarker = 103,

        /// <summary>
        /// 鸡爪子
        /// </summary>
        Graffiti = 105,

        /// <summary>
        /// 多头止盈止损线
        /// </summary>
        BullProfitLine = 106,

        /// <summary>
        /// 空头止盈止损线
        /// </summary>
        BearProfitLine = 107,

        /// <summary>
        /// 旗型通道线
        /// </summary>
        FlagChannelLine = 108,

        /// <summary>
        /// 删除所有线
        /// </summary>
        Delete = 100,

        /// <summary>
        /// 工具数上限
        /// </summary>
        Max = 150
    }
}
