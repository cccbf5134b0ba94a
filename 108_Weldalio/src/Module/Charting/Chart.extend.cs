/*
 * Declares the charting module's shared enums and interfaces: cursor, axis, drawing state, layout,
 * color scheme, line type and tool identifiers. It also declares the contracts for axes, series
 * and summary sources. i_axis converts scale values to ratios and text and back, and draws into a
 * DrawingContext. i_series receives its canvas, holds ISeriesData, and plots or replots it.
 * i_summaryable turns a mouse x position into labeled summary_value pairs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Documents;
using System.Windows.Controls;
using Weldalio.Sdk.Math;
using System.Xml.Serialization;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;
using test.Article;
using Weldalio.Sdk.MarketData;
using Weldalio.Sdk.Controls;
using handler = Client.Core.LoadRequestHandler;
namespace Module.Charting
{
    #region sub method
    #region 十字光标类型
    /// <summary>
    /// normal is first, so it is the value of an unset cross_line_type field.
    /// </summary>
    public enum cross_line_type
    {
        normal,
        hide,
        strength,
        invest,
        money_effect,
        offshore_funds,
    }
    #endregion

    #region 坐标（X、Y）逻辑类型
    public enum axis_position
    {
        left,
        top,
        right,
        bottom
    }
    #endregion

    #region 画线状态
    public enum drawline_state
    {
        none,
        add_drawline,
        add_drawling_third_point,
    }
    #endregion

    #region 图形行为
    public enum graphic_behavior
    {
        add,
        remove,
        size_changed,
        move,
    }
    #endregion

    #region 网格线方向
    public enum gridline_orientation
    {
        vertical,
        horizontal,
    }
    #endregion

    #region 坐标区布局类型
    public enum AxisAreaLayoutType
    {
        normal,
        hide_axis_ya,
        axis_ya_on_left,
        axis_hide_y_and_ya,
        in_mini_app,
    }
    #endregion

    #region 配色方案
    /// <summary>
    /// Values are set explicitly, with KLine at 0 and the rest from 1001 to 1006. An integer cast
    /// or a stored number keeps its meaning only while these numbers stay unchanged.
    /// </summary>
    public enum Color_Schemes
    {
        KLine = 0,
        VOLSTICK = 1001,
        COLORSTICK = 1002,
        Custom = 1003,
        Palette = 1004,
        Custom_Without_Brush = 1005,
        Palette_Without_Brush = 1006,
    }
    #endregion

    #region 信息地雷栏布局类型
    public enum InfoMineBarLayoutType
    {
        trend,
        candle,
        strength,
        invest,
        normal,
    }
    #endregion

    #region 标签模式
    public enum LabelMode
    {
        set_limit_up,
        normal,
    }
    #endregion

    #region 线型
    /// <summary>
    /// Values are explicit and grouped in ranges: NotDraw and the curves at 0 to 2, KLine, VOLSTICK
    /// and AmericanKline at 1000 to 1002, and the remaining shapes from 2000 to 2011.
    /// </summary>
    public enum LineType
    {
        NotDraw = 0,
        Curve = 1,
        Curve_Right = 2,
        KLine = 1000,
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
    }
    #endregion

    #region 多股操作类型
    public enum MulityType
    {
        SecurityCast,
        Add,
        Reduce,
        Refresh,
    }
    #endregion

    /// <summary>
    /// Internal, with a single member. It is a separate type from the identically named enums in
    /// Module.SecurityBrief and Module.SecurityGrid, so values do not convert between them without
    /// a cast.
    /// </summary>
    internal enum NotifyMessageCode
    {
        ThemeLanguageChanged,
    }

    #region 画线工具类型
    /// <summary>
    /// Values are implicit, starting at None = 0. Max is last at 29, which equals the number of
    /// members before it. Inserting a member anywhere shifts every later value, including Max.
    /// </summary>
    public enum ToolType
    {
        None,
        Pointer,
        ChengYa_Analysis,
        PositionLine,
        GoldenLine_Analysis,
        interval_statistics,
        Rectangle,
        Ellipse,
        Line,
        SegLine,
        Text,
        HorizonLine,
        VerticalLine,
        HalfLine,
        PeriodLine,
        FibPeriodLine,
        Lang3Line,
        Lang5Line,
        Lang8Line,
        ArrowLine,
        ParallelLine,
        FibonacciLine,
        GannLine,
        AmplitudeRuler,
        TimeRuler,
        WaveRuler,
        ChannelLine,
        SpeedResistance,
        eraser,
        Max,
    }
    #endregion

    #region 视图工具编号
    /// <summary>
    /// All values are implicit. MIN_TOOLS_ID, MAX_TOOLS_ID and START_EX_RALA sit between other
    /// members, so inserting or reordering any member renumbers everything after it, including
    /// these three.
    /// </summary>
    internal enum ViewToolsID
    {
        nothing,
        vcut_frm,
        hcut_frm,
        share_time,
        delobj,
        share_code,
        index_code,
        rela_code,
        industry_code,
        link_index_code,
        warrant_code,
        affiliated_code,
        rela_industry_concept,
        rela_ustock_astock,
        rela_so_share_code,
        MIN_TOOLS_ID,
        Single_Line,
        Arc_Line,
        Round_Line,
        Volution_Line,
        Rect_Line,
        Arrow_up,
        Text,
        Gold_LineH,
        Gold_LineV,
        Same_LineH,
        Same_LineV,
        FIB_Line,
        Lucas_Line,
        Speed_Line,
        Gan_Line,
        FIBTime_Line,
        FIBRound_Line,
        SameRound_Line,
        Regress_Band,
        Regress_ExBand,
        Regress_Line,
        JiangEn_Box,
        Fork_Line,
        Adjust_Line,
        Arrow_Down,
        Area_Static,
        Del_ALL,
        Del_One,
        Hide_All,
        Show_ALL,
        Magnet,
        Para_LineEx,
        Radial_Line,
        Beel_Line,
        MultiCircle,
        Spire_Line,
        Scale_Line,
        Select_Wave,
        Hor_Line,
        Ver_Line,
        Eight_Wave_Line,
        Five_Wave_Line,
        Three_Wave_Line,
        HeadShoulders_Wave_Line,
        MW_Wave_Line,
        Sentine_Line,
        Arrow_Single_Line,
        FreePeriod_Line,
        Up_Access_Line,
        Down_Access_Line,
        Linear_Regression_Line,
        Text_Expression_line,
        Text_BiaoZhu_Line,
        Text_Price_Line,
        True_Circle,
        Parabola_Line,
        MultiArc_Line,
        FischerRound_Line,
        Sinusoidal_Line,
        ThreePoint_Line,
        Standard_Var_Line,
        Symmetrical_Line,
        SytAngle_Line,
        TimeScale_Line,
        FIBTime2_Line,
        SpeedRes_Line,
        GannFan_Line,
        Triangle_Line,
        Rhomboid_Line,
        HorGoldenSplit_A_Line,
        HorGoldenSplit_B_Line,
        Target_Measure_Line,
        Magnitude_Foot_Line,
        Wave_Foot_Line,
        Cancel_Point_Line,
        Mul_Passage_Line,
        Mul_Fence_Line,
        Andrew_Pichfork_Line,
        Free_Fischer_Line,
        Time_Space_Rectangle,
        Linear_Regression_LineEx,
        NewBox_Line,
        IWC_Press_line,
        IWC_Gold_line,
        MAX_TOOLS_ID,
        START_EX_RALA,
        rela_code_ah,
    }
    #endregion

    #region 轴类型接口
    public interface i_axis<scale_type>
    {
        /// <summary>
        /// A caller that omits base_value_for_percent_y passes -1. The default is compiled into
        /// each call site.
        /// </summary>
        double value_to_ratio(scale_type value, double base_value_for_percent_y = -1);

        string value_to_text(scale_type value, bool is_only_show_price = false);

        /// <summary>
        /// Takes a ratio and returns a scale value, the opposite direction to value_to_ratio.
        /// </summary>
        scale_type ratio_to_value(double ratio);

        /// <summary>
        /// Draws into dc inside relative_rect for an axis placed at position, using each ratio in
        /// ratios.
        /// </summary>
        void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, List<double> ratios);

        string on_label_convert(scale_type scale);
    }
    #endregion

    #region 行情数据接口
    public interface ISeriesData
    {
        bool is_empty { get; }

        /// <summary>
        /// Stick width and the gap between sticks are read-write on the data object itself, not on
        /// the series.
        /// </summary>
        double stick_width { get; set; }

        double stick_interval { get; set; }
    }
    public interface ISetAlgorithmData<T>
    {
        /// <summary>
        /// Generic over the data type, so one class can accept several data types by implementing
        /// the interface once per T.
        /// </summary>
        void SetalgorithmData(T data);
    }
    public interface i_series
    {
        /// <summary>
        /// Write-only: implementers receive the ChartCanvas, but the interface gives no way to read
        /// it back.
        /// </summary>
        ChartCanvas parent_canvas { set; }

        ISeriesData series_data
        {
            get;
            set;
        }

        /// <summary>
        /// plot takes the data as an argument while replot takes none, so replot can only redraw
        /// from state the implementer already holds.
        /// </summary>
        void plot(ISeriesData data);

        void replot();
    }
    /// <summary>
    /// Typed as object, so readers must cast user_data to whatever type was stored.
    /// </summary>
    public interface i_series_point
    {
        object user_data { get; set; }
    }
    public interface i_summaryable
    {
        /// <summary>
        /// Returns a list of pairs rather than a dictionary, so keys may repeat and their order is
        /// kept.
        /// </summary>
        List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x);
    }
    #endregion
    #endregion
}
