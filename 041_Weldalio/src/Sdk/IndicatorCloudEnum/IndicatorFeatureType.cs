namespace Weldalio.Sdk.IndicatorCloudEnum;

/// <summary>
/// Values follow declaration order, ALERT = 0 to AI_STRATEGY = 4, so add new features at the end.
/// </summary>
public enum IndicatorFeatureType
{
    ALERT, // 条件预警功能
    BACKTEST, // 回测功能
    TRADE, // 交易功能
    CHOSE, // 选股功能
    AI_STRATEGY //AI策略
}
