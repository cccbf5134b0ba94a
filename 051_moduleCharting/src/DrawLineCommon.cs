/*
 * Declares enums shared across the charting module for chart kinds, crosshair and title-bar button
 * kinds, axis-area and info-bar layouts, grid-line direction, overlap and graphic change actions,
 * label modes and the drawing-line input state; they hold no logic.
 */
using System.Windows;

namespace Module.Charting
{
    public enum cross_line_type
    {
        normal,
        hide,
        strength,
        invest,
        money_effect,
        offshore_funds

    }

    /// <summary>
    /// Explicit values 0 to 5 tie each name to its integer, so casts between int and btntype keep
    /// meaning the same button even if members are reordered.
    /// </summary>
    public enum btntype
    {
         Q=0,
         bang=1,
         zhang=2,
         cai=3,
         zhen=4,
        L = 5
    }

    public enum InfoMineBarLayoutType
    {
        trend,
        candle,
        strength,
        invest,
        normal,
    }

    public enum BasicChartType
    {
        none,
        main_trend_with_danmaku,
        main_trend_candle,
        index,//指数
        mulit,//cash
        mulit_period,//期货
        candle_volume,//df_期货量
        candle_amount,//cash_期货额
    }


    public enum AxisAreaLayoutType
    {
        normal,//y坐标和图像并排

        hide_axis_ya,//隐藏下方的这块Y坐标区域,主要用于小图表，将标签写在最右侧
        axis_ya_on_left,//仅主图备用，将下方的标签放在左侧

        axis_hide_y_and_ya,//不展示y坐标
        in_mini_app,//不展示y坐标
    }

    public enum gridline_orientation
    {
        vertical,
        horizontal,
    }

    public enum MulityType
    {
        SecurityCast,
        Add,
        Reduce,
        Refresh
    }
    public enum graphic_behavior
    {
        add, remove, size_changed, move,
 
    }
    public enum LabelMode
    {
        set_limit_up, 
        normal,
        // The axis labels' default mode (numeric_axis starts with it).
        DEFAULT
    }
    public enum drawline_state
    {
        none,
        add_drawline,
        add_drawling_third_point,
    }
}
