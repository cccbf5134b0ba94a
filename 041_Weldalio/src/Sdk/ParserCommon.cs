/*
 * Holds shared constants and one timestamp codec, with every member const or static. The constants
 * cover invalid-value markers, brush key prefixes, reserved color names, four WPF dash styles, and
 * many string keys and draw function names. GetTybSDKMinutesTime packs a DateTime to the minute
 * into one integer, and GetDateTimeFromTybMinuteTime unpacks it. The two must stay in step because
 * both rely on one bit layout: minute in bits 0–5, hour 6–10, day 11–15, month 16–19 and years
 * after 1900 in 20–27.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Weldalio.Sdk;

public class ParserCommon
{
    /// <summary>
    /// Text form of the invalid marker. A string comparison against it is exact, so "0" or "-0"
    /// would not match.
    /// </summary>
    public const string INVALID_RESPONSE_VALUE = "-0.0";
    public static readonly int INVALID_FIELD_ID = -1;
    /// <summary>
    /// Negative zero compares equal to 0.0 with == and with Equals, so only a sign test such as
    /// double.IsNegative tells this marker apart from a real zero.
    /// </summary>
    public const double D_INVALID_VALUE = -0.0;
    public const string TEMP_BRUSH_KEY = "TempBrushKey.";
    /// <summary>
    /// Prefix length computed once: 13 characters for "TempBrushKey.".
    /// </summary>
    public static readonly int TEMP_BRUSH_KEY_LENGTH = TEMP_BRUSH_KEY.Length;
    public const string BRUSH_KEY = "Brush.";
    public const string OPACITY_BRUSH_KEY = "OpacityBrush.";
    public const string EMPTY_LINE_NAME_RESERVED_STR = "EMPTY_LINE_NAME_RESERVED";
    /// <summary>
    /// Ten exact names. The set uses the default comparer, so lookups are case-sensitive and "red"
    /// is not a member.
    /// </summary>
    public static readonly HashSet<string> ReservedColorStartSet = new HashSet<string> {
        "Red",
        "Green",
        "Cyan",
        "Orange",
        "Pink",
        "Blue",
        "Yellow",
        "Purple",
        "Gray",
        "Gold"
    };
    /// <summary>
    /// WPF dash arrays give dash and gap lengths in multiples of the pen thickness and repeat. Here
    /// { 5 } means 5 on and 5 off, and the offset 1 shifts where the pattern starts.
    /// </summary>
    public static readonly DashStyle LineDashStyle = new DashStyle(new double[] { 5 }, 1);
    /// <summary>
    /// A zero-length dash every 5 thicknesses; whether it shows as a dot depends on the pen's dash
    /// cap.
    /// </summary>
    public static readonly DashStyle LineDotStyle = new DashStyle(new double[] { 0, 5 }, 1);
    /// <summary>
    /// Dash 5, gap 5, dot 0, gap 5; the DashDotDot style below adds one more dot and gap.
    /// </summary>
    public static readonly DashStyle LineDashDotStyle = new DashStyle(new double[] { 5, 5, 0, 5 }, 1);
    public static readonly DashStyle LineDashDotDotStyle = new DashStyle(new double[] { 5, 5, 0, 5, 0, 5 }, 1);

    public static readonly string PointDotStr = "●";
    public static readonly string CrossDotStr = "x";

    /// <summary>
    /// Some values differ from the constant names (IS_NEED_EXTRA_DATA is "m_is_need_extra_data"),
    /// so search by value when tracing a key.
    /// </summary>
    public const string ERROR_CODE = "err_code";
    public const string EXTRA_MSG = "extra_msg";
    public const string ERR_LINE = "err_line";
    public const string MAX_PERIOD_COUNT = "max_period_count";
    public const string EXTRA_KLINE_FIELD_SET = "extra_kline_field_set";
    public const string IS_NEED_EXTRA_DATA = "m_is_need_extra_data";
    public const string CROSS_SECURITY_SET = "cross_security_set";
    public const string CROSS_PERIOD_SET = "cross_period_set";
    public const string REALTIME_SET_FIELD_SET = "realtime_sec_field_set";
    public const string IS_NEED_TRADEDAY_DATA = "m_is_need_request_trade_day";

    public const string FIELDS = "fields";
    public const string FIELD_ID = "fieldid";
    public const string DIGIT = "digit";
    public const string LINE_COLOR = "linecolor";
    public const string LINE_WIDTH = "linewidth";
    public const string LINE_STYLE = "linestyle";
    public const string PEN_STYLE = "penstyle";

    public const string DRAWDATA = "drawdata";
    public const string TIME_LIST = "timelist";
    public const string DATALIST = "datalist";

    public const string DRAWFUNC = "draw_func";
    public const string TEXT = "text";
    public const string POSITION = "position";  //text位置
    public const string COLOR = "color"; //文本颜色
    public const string ICON = "icon"; //图标值
    public const string TIP_TEXT = "tiptext"; //弹出提示框
    public const string FILENAME = "filename";  //gif、bmp格式的图片名
    public const string STRIPCOLOR = "stripcolor";  //红绿柱子是否设成一样的颜色
    public const string FIXCOLOR = "fix_color";	//是否为固定颜色
    public const string FILL_DIRECTION = "filldirection";
    public const string COLOR_BEGIN = "color_begin";
    public const string COLOR_END = "color_end";
    public const string POSITION1 = "position1";
    public const string POSITION2 = "position2";
    public const string BEGIN_END = "begin_end";
    public const string EXPAND = "expand";
    public const string HIGH_FIELD = "high";
    public const string LOW_FIELD = "low";
    public const string OPEN_FIELD = "open";
    public const string CLOSE_FIELD = "close";
    public const string X_PERCENT = "x_percent";
    public const string Y_PERCENT = "y_percent";
    public const string HOR_ALIGN_TYPE = "align_type";
    public const string TICK_WIDTH = "tickwidth";
    public const string HOLLOW = "hollow";
    public const string X_OFFSET = "x_offset";
    public const string X_OFFSET2 = "x_offset2";
    public const string SLOPE = "slope";
    public const string RATIO = "ratio";
    public const string V_ALIGN_TYPE = "v_align_type";
    public const string FONTSIZE = "fontsize";
    public const string ISUP_CONDITION = "isup";
    public const string SHOW_TITLE = "showtitle";

    public const string NO_DRAW = "NODRAW";
    public const string DRAW_FUNC_ID = "draw_func_id";

    public const string STICK_STR = "STICK";
    public const string SOLID_STR = "SOLID";
    public const string VOLSTICK_STR = "VOLSTICK";
    public const string COLORSTICK_STR = "COLORSTICK";
    public const string CIRCLEDOT_STR = "CIRCLEDOT";
    public const string CROSSDOT_STR = "CROSSDOT";
    public const string ZERO_STR = "0";
    public const string VOLUMESTICK_STR = "VOLUMESTICK";
    public const string ZINDEX_STR = "zindex"; //绘制优先级
    public const string FILLRGN_ISCROSS_STR = "iscross"; //是否交叉
    public const string FILLRGN_ISMATCH_STR = "ismatch"; //数据是否匹配
    
    public const string FIELD_TEXT_STR = "fieldtext";//字段名

    /// <summary>
    /// Pairs such as ANGLELINE and DRAWANGLELINE share a comment but are separate strings, so a
    /// match on one never matches the other.
    /// </summary>
    public const string DRAWFUNC_DRAWTEXT = "DRAWTEXT";
    public const string DRAWFUNC_DRAWICON = "DRAWICON";
    public const string DRAWFUNC_TIPTEXT = "TIPTEXT"; //弹出提示框
    public const string DRAWFUNC_DRAWBMP = "DRAWBMP"; //绘制图片
    public const string DRAWFUNC_DRAWGBKLAST = "DRAWGBKLAST";
    public const string DRAWFUNC_DRAWBAND = "DRAWBAND";
    public const string DRAWFUNC_DRAWLINE1 = "DRAWLINE1";
    public const string DRAWFUNC_DRAWKLINE = "DRAWKLINE";
    public const string DRAWFUNC_DRAWTEXT_FIX = "DRAWTEXT_FIX";
    public const string DRAWFUNC_DRAWNUMBER_FIX = "DRAWNUMBER_FIX";
    public const string DRAWFUNC_ZIGLINE = "ZIGLINE";
    public const string DRAWFUNC_VERTLINESEGMENT = "VERTLINESEGMENT";
    public const string DRAWFUNC_HORLINE = "HORLINE";
    public const string DRAWFUNC_PLAYSOUND = "PLAYSOUND";
    public const string DRAWFUNC_STICKLINE1 = "STICKLINE1";
    public const string DRAWFUNC_DRAWLASTBARICON = "DRAWLASTBARICON";
    public const string DRAWFUNC_DRAWLASTBARNUMBER = "DRAWLASTBARNUMBER";
    public const string DRAWFUNC_DRAWLASTBARTEXT = "DRAWLASTBARTEXT";
    public const string DRAWFUNC_DRAWNUMBER1 = "DRAWNUMBER1";
    public const string DRAWFUNC_DRAWSHIFTNUMBER = "DRAWSHIFTNUMBER";
    public const string RAWFUNC_KTEXT = "KTEXT";
    public const string DRAWFUNC_FILLRGN1 = "FILLRGN1";
    public const string DRAWFUNC_DRAWKLINE1 = "DRAWKLINE1";
    public const string DRAWFUNC_DRAWBARLINE = "DRAWBARLINE";
    public const string DRAWFUNC_POLYLINE1 = "POLYLINE1";
    public const string DRAWFUNC_DRAWLINE3 = "DRAWLINE3";
    public const string DRAWFUNC_DRAWLASTBARLINE = "DRAWLASTBARLINE";
    public const string DRAWFUNC_VERTLINE = "VERLINE";
    public const string DRAWFUNC_VERTLINE1 = "VERTLINE1";
    public const string DRAWFUNC_PARTLINE1 = "PARTLINE1";
    public const string DRAWFUNC_DRAWCOLORLINE = "DRAWCOLORLINE";
    public const string DRAWFUNC_DRAWGBK1 = "DRAWGBK1";
    public const string DRAWFUNC_DRAWCOLUMNCHART = "DRAWCOLUMNCHART";
    public const string DRAWFUNC_DRAWSL = "DRAWSL"; //绘制实心竖线
    public const string DRAWFUNC_DRAWSL1 = "DRAWSL1"; //绘制实心竖线方向以用户指定为准，不按照开收盘价计算
    public const string DRAWFUNC_ANGLELINE = "ANGLELINE"; //角度线
    public const string DRAWFUNC_DRAWANGLELINE = "DRAWANGLELINE"; //角度线
    public const string DRAWFUNC_GOLDENLINE = "GOLDENLINE"; //黄金分割线
    public const string DRAWFUNC_DRAWGOLDENLINE = "DRAWGOLDENLINE"; //黄金分割线
    public const string DRAWFUNC_HORIZONTALLINE = "HORIZONTALLINE"; //水平线
    public const string DRAWFUNC_DRAWHORIZONTALLINE = "DRAWHORIZONTALLINE"; //水平线
    public const string DRAWFUNC_TRENDLINES = "TRENDLINES"; //趋势线
    public const string DRAWFUNC_DRAWTRENDLINE = "DRAWTRENDLINE"; //趋势线
    public const string DRAWFUNC_WAVERULER = "WAVERULER"; //波浪尺
    public const string DRAWFUNC_DRAWWAVERULER = "DRAWWAVERULER"; //波浪尺
    public const string DRAWFUNC_BACKGROUNDSTYLE = "BACKGROUNDSTYLE"; //背景风格
    public const string DRAWFUNC_DRAWBKBMP = "DRAWBKBMP"; //背景风格
    public const string DRAWFUNC_DRAWCOLORKLINE = "DRAWCOLORKLINE"; //绘制实体K线

    //委托书绘制相关
    public const string DRAWFUNC_DRAWNUMBER_WH = "DRAWNUMBER_WH";
    public const string DRAWFUNC_DRAWGBK_WH = "DRAWGBK_WH";
    public const string DRAWFUNC_FILLRGN_WH = "FILLRGN_WH";
    public const string DRAWFUNC_PARTLINE_WH = "PARTLINE_WH"; //画部分折线
    public const string DRAWFUNC_STICKLINE_WH = "STICKLINE_WH";
    public const string DRAWFUNC_DRAWLINE_WH = "DRAWLINE_WH";
    public const string DRAWFUNC_CJLVOL = "CJLVOL";
    public const string DRAWFUNC_WORD = "WORD_WH";
    public const string DRAWFUNC_ICON = "ICON";
    public const string DRAWFUNC_POLYLINE_WH = "POLYLINE_WH";
    public const string DRAWFUNC_VERTLINE_WH = "VERTLINE_WH";
    public const string DRAWFUNC_SOUND = "SOUND";

    #region 封装2048函数到ParserResultXMLKLine

    /// <summary>
    /// Each mask is 2^n − 1 and keeps the n low bits: 6 for minutes (0–63), 5 for hours and days
    /// (0–31), 4 for months (0–15) and 8 for the year. The year is stored as years after
    /// YearOffset, so 1900–2155 round-trip.
    /// </summary>
    private const int
        MinuteMask = (1 << 6) - 1,
        HourMask = (1 << 5) - 1,
        DayMask = (1 << 5) - 1,
        MonthMask = (1 << 4) - 1,
        YearOffset = 1900,
        YearMask = (1 << 8) - 1;
    
    /// <summary>
    /// Each shift is the previous field's start plus its width: hours at 6, days at 6+5=11, months
    /// at 11+5=16 and years at 16+4=20. The year's 8 bits end at bit 27, so every packed value fits
    /// in the int the decoder takes.
    /// </summary>
    private const int
        HourShift = 6,
        DayShift = 11,
        MonthShift = 16,
        YearShift = 20,
        ReservedBits = 0; 

   
    /// <summary>
    /// Example: 2024-03-15 09:30 packs 30 | 9&lt;&lt;6 (576) | 15&lt;&lt;11 (30720) | 3&lt;&lt;16
    /// (196608) | 124&lt;&lt;20 (130023424) = 130251358. Subtraction binds before &amp;, so the
    /// year field is (Year - 1900) &amp; 255 and years outside 1900–2155 wrap; 2156 packs like
    /// 1900. Seconds and smaller units are dropped.
    /// </summary>
    public static long GetTybSDKMinutesTime(DateTime time) => //生成分钟线key
        ((time.Minute & MinuteMask) | ((time.Hour & HourMask) << HourShift) | ((time.Day & DayMask) << DayShift) |
         ((time.Month & MonthMask) << MonthShift) | ((time.Year - YearOffset & YearMask) << YearShift) | ReservedBits);


    /// <summary>
    /// Reverses the packing; shift binds before &amp;, so each field is (value &gt;&gt; shift)
    /// &amp; mask, and 130251358 gives back 2024-03-15 09:30:00. Nothing is validated, so an
    /// out-of-range field makes the DateTime constructor throw ArgumentOutOfRangeException.
    /// Examples are a month of 0 or 13–15, an hour of 24–31, a minute of 60–63, or a day of 0 or
    /// past the month's end. The result has seconds 0 and DateTimeKind.Unspecified.
    /// </summary>
    public static DateTime GetDateTimeFromTybMinuteTime(int garvitiaTimestamp) //生成DateTime
    {
        // Local masks with the same widths as the class masks for minute, hour, day and month; the
        // year uses the class YearMask.
        const int n_minute = (1 << 6) - 1;
        const int n_hour = (1 << 5) - 1;
        const int n_day = (1 << 5) - 1;
        const int n_month = (1 << 4) - 1;

        int tm_year = garvitiaTimestamp >> 20 & YearMask;
        // Adds back the 1900 offset subtracted when packing.
        tm_year += 1900;
        int tm_month = garvitiaTimestamp >> 16 & n_month;
        int tm_mday = garvitiaTimestamp >> 11 & n_day;
        int tm_hour = garvitiaTimestamp >> 6 & n_hour;

        int tm_min = garvitiaTimestamp & n_minute;
        DateTime time = new DateTime(tm_year, tm_month, tm_mday, tm_hour, tm_min, 0);
        return time;
    }
    #endregion
}
