namespace Weldalio.Sdk.IndicatorCloudEnum;

/// <summary>
/// The kind of a cloud indicator, compared by its description with the indicator type the strategy
/// pages hand over (016 StrategyBacktestingWindow.OpenStrategyDetailPage) and with a cloud or saved
/// indicator's IndicatorType (016 MyLanguageEditor groups its tree by it). A member
/// carries no Description and GetDescription gives its name.
/// </summary>
public enum IndicatorTypeEnum
{
    Strategy, // 策略
    System,
    Custom,
    Square,
    MyIndicator,
    MYLANGUAGE,
    UserDefine,
    Paid,
    CustomIndicatorType,
    自编指标,
}
