namespace Weldalio.Sdk
{
    /// <summary>
    /// How a value axis of the old chart engine shows its values (price, percent, log, ...). The
    /// chart groups save the chosen name as text ("function_set/axis_type/change_axis_type"), so the
    /// names are what matters; the values follow the order its callers (041, 045, 051, 108) name them.
    /// </summary>
    public enum axis_type
    {
        default_type,
        index_unit,
        precent,
        log,
        price,
        percent,
        normal,
        norate,
        absolute,
        axis_type_fixpercent,
        limit_up,
        limit_up_and_down,
        same_with_price,
        left_lable,
        log_axis,
        percent_change,
        percentage,
        log10,
        zero,
        百分比轴,
        价格占比轴,
        对数轴,
        指数轴,
        涨跌幅轴,
        平权法,
    }
}
