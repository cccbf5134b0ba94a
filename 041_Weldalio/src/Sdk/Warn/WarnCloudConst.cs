namespace Weldalio.Sdk.Warn;

/// <summary>
/// BASIC is fixed at 1 and INDICATOR at 0.
/// </summary>
public enum CloudTriggerType
{
    // 指标信号
    INDICATOR = 0,
    // 基础信号
    BASIC = 1,
}

/// <summary>
/// 15xx codes are futures and 16xx codes are options with the same last digits, so each option code
/// is its futures code plus 100 (1505 → 1605).
/// </summary>
public enum CondIdType
{
    // 最新价已涨到
    PRICE_RISE_FUTURES = 1501,
    // 最新价已跌到
    PRICE_FALL_FUTURES = 1502,
    // 日涨幅已超
    DAY_RISE_FUTURES = 1503,
    // 日跌幅已超
    DAY_FALL_FUTURES = 1504,
    // 5分钟涨幅达到
    FIVE_MUNITES_RISE_FUTURES = 1505,
    // 5分钟跌幅达到
    FIVE_MUNITES_FALL_FUTURES = 1506,
    // 最新价已涨到
    PRICE_RISE_OPTION = 1601,
    // 最新价已跌到
    PRICE_FALL_OPTION = 1602,
    // 日涨幅已超
    DAY_RISE_OPTION = 1603,
    // 日跌幅已超
    DAY_FALL_OPTION = 1604,
    // 5分钟涨幅达到
    FIVE_MUNITES_RISE_OPTION = 1605,
    // 5分钟跌幅达到
    FIVE_MUNITES_FALL_OPTION = 1606
}
