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
  }
}
