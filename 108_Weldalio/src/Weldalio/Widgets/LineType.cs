namespace Weldalio.Widgets {
    /// <summary>
    /// (设计器画指标函数曲线的类型
    /// </summary>
    public enum LineType {
        /// <summary>
        /// 不显示
        /// </summary>
        NotDraw = 0,
        /// <summary>
        /// 曲线
        /// </summary>
        Curve = 1,
        /// <summary>
        /// Values are grouped by range: 0-2 for lines, 1000s for K-line kinds, 2000s for other
        /// drawing kinds; new members should keep to these ranges.
        /// </summary>
        Curve_Right = 2,
        /// <summary>
        /// K线
        /// </summary>
        KLine = 1000,
        /// <summary>
        /// 量体
        /// </summary>
        VOLSTICK = 1001,
        AmericanKline = 1002,
        Column = 2000,
        Little_Column = 2001,
        Straight_Dot_Line = 2002,
        Straight_Line = 2003,
        DrawText = 2004,
        MACD_Dbl = 2005,
        Dot_Rectangle = 2006,
        BackGround = 2007,
        Logger = 2008,
        Polygon = 2009,
        EmptyTitle = 2010,
        StickLine = 2011,
        Zhuan9 = 2012,
        // The formula pack's older names for the same kinds (by what it draws for each).
        MIX = KLine,
        Before_adjustment = AmericanKline,
        defult = Curve,
        GSZF = Column,
        XJZF = Little_Column,
        BDZBX = Straight_Dot_Line,
        SPZBX = Straight_Line,
        WZZDY = DrawText,
        DFL = Dot_Rectangle,
    }
}
