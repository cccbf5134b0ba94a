namespace Weldalio.Core
{
  /// <summary>
  /// Y-axis scaling modes for charts; Default is zero, so it applies when the value is unset.
  /// </summary>
  public enum AxisYType
  {
    Default,
    IndexUnit,
    Percent,
    Logarithm,
    LimitUp,
    MoneyEffect,
    CustomIndex,
    PercentOnly,
    // The chart engine of 108's Weldalio.Widgets names these scales.
    DeltaRateWithBase,
    IndexPoint,
    LogScalePercent,
    PercentageWithBase,
    PercentageWithLargeLabel,
    PercentageWithoutLabel,
    RateOfRise,
    Ratio,
    Same,
    absolute,
    diff_percent,
    log_single_axis,
    single_axis,
    stock,
    // The chart group's names: the same scales (percent, arithmetic, logarithmic, limit-up), and the
    // offshore-funds chart's own scale at.
    Percentage = Percent,
    ArithMetic = Default,
    LOG = Logarithm,
    LIMIT_UP = LimitUp,
    ForOffShoreFunds = 22,
    // The trend packs' names for the same scales (rise percent, ordinary, limit-up), and the trend
    // axis' kept "singular point" scale at.
    RisePercent = Percent,
    普通 = Default,
    涨跌停 = LimitUp,
    奇点 = 23,
    // The older trend partials' names: the log, ordinary and limit-up scales; the USA trend's
    // whole-number value scale and the land-connect money pane's volume scale at.
    Log = Logarithm,
    Standard = Default,
    Percentage4 = LimitUp,
    Value = 24,
    Axis_Y_Type_Dfcf_Volume = 25,
  }
}
