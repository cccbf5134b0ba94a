using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Indicator;
using Weldalio.Serialization;

namespace Weldalio.Indicator;

/// <summary>
/// Deserialized service reply. Indicators is keyed by indicator id, and each entry may carry plot
/// data, objects and an optional strategy result.
/// </summary>
public class ApiResponse
{
    /// <summary>
    /// 响应状态码
    /// </summary>
    [JsonPropertyName("statusCode")]
    public int StatusCode { get; set; }

    /// <summary>
    /// Filled by the caller after parsing, not from JSON, so it is null until then.
    /// </summary>
    [JsonIgnore]
    public List<AiIndexSeries>? ParsedPlotData { get; set; } = null;


    /// <summary>
    /// 获取指标中第一个可用的 strategy（DrawInfo 可能为 null）
    /// </summary>
    public StrategyResponse? GetFirstStrategy()
    {
        // Dictionary order decides which strategy is first when several indicators return one.
        foreach (var indicator in Indicators)
        {
            // Value may be null when the service sends a null entry, and Strategy is null for
            // plain indicators.
            if (indicator.Value?.Strategy != null)
                return indicator.Value.Strategy;
        }
        // Null means no indicator in the reply produced strategy output.
        return null;
    }

    /// <summary>
    /// 响应消息
    /// </summary>
    [JsonPropertyName("msg")]
    public string Msg { get; set; } = string.Empty;

    /// <summary>
    /// 错误列表
    /// </summary>
    [JsonPropertyName("errors")]
    public List<object> Errors { get; set; } = new();

    /// <summary>
    /// 指标结果字典
    /// </summary>
    [JsonPropertyName("indicators")]
    public Dictionary<string, IndicatorResult> Indicators { get; set; } = new();

    /// <summary>
    /// Kept out of serialization so the raw text is not echoed back when the object is written out.
    /// </summary>
    [JsonIgnore]
    public string RawJsonResponse { get; set; } = string.Empty;
}

/// <summary>
/// 指标结果
/// </summary>
public class IndicatorResult
{
    /// <summary>
    /// 策略信息
    /// </summary>
    [JsonPropertyName("strategy")]
    public StrategyResponse? Strategy { get; set; }

    /// <summary>
    /// 绘图信息
    /// </summary>
    [JsonPropertyName("draw")]
    public DrawInfo Draw { get; set; } = new();

    /// <summary>
    /// 数据系列
    /// </summary>
    [JsonPropertyName("series")]
    public List<object> Series { get; set; } = new();

    /// <summary>
    /// 对象列表
    /// </summary>
    [JsonPropertyName("objects")]
    public List<object> Objects { get; set; } = new();
}

/// <summary>
/// 绘图信息
/// </summary>
public class DrawInfo
{
    /// <summary>
    /// 图形元素
    /// </summary>
    [JsonPropertyName("plots")]
    public List<object> Plots { get; set; } = new();

    /// <summary>
    /// 样式定义
    /// </summary>
    [JsonPropertyName("styles")]
    public Dictionary<string, object> Styles { get; set; } = new();
}

/// <summary>
/// 策略响应
/// </summary>
public class StrategyResponse
{
    /// <summary>
    /// 初始资金
    /// </summary>
    [JsonPropertyName("initialCapital")]
    public double InitialCapital { get; set; }

    /// <summary>
    /// 货币类型
    /// </summary>
    [JsonPropertyName("currency")]
    public string Currency { get; set; } = string.Empty;

    /// <summary>
    /// 策略设置
    /// </summary>
    [JsonPropertyName("settings")]
    public StrategySettings Settings { get; set; } = new();

    /// <summary>
    /// 买入持有
    /// </summary>
    [JsonPropertyName("buyHold")]
    public List<double> BuyHold { get; set; } = new();

    /// <summary>
    /// 买入持有百分比
    /// </summary>
    [JsonPropertyName("buyHoldPercent")]
    public List<double> BuyHoldPercent { get; set; } = new();

    /// <summary>
    /// 已成交订单
    /// </summary>
    [JsonPropertyName("filledOrders")]
    public List<FilledOrder> FilledOrders { get; set; } = new();

    /// <summary>
    /// 策略表现
    /// </summary>
    [JsonPropertyName("performance")]
    public StrategyPerformance Performance { get; set; } = new();

    /// <summary>
    /// 交易列表
    /// </summary>
    [JsonPropertyName("trades")]
    public List<Trade> Trades { get; set; } = new();

    /// <summary>
    /// 首个交易索引
    /// </summary>
    [JsonPropertyName("firstTradeIndex")]
    public int FirstTradeIndex { get; set; } = -1;
}

/// <summary>
/// 策略设置
/// </summary>
public class StrategySettings
{
    /// <summary>
    /// 日期范围
    /// </summary>
    [JsonPropertyName("dateRange")]
    public DateRangeSettings DateRange { get; set; } = new();
}

/// <summary>
/// 日期范围设置
/// </summary>
public class DateRangeSettings
{
    /// <summary>
    /// 回测范围
    /// </summary>
    [JsonPropertyName("backtest")]
    public StrategyTimeRange Backtest { get; set; } = new();

    /// <summary>
    /// 交易范围
    /// </summary>
    [JsonPropertyName("trade")]
    public StrategyTimeRange Trade { get; set; } = new();
}

/// <summary>
/// 策略时间范围
/// </summary>
public class StrategyTimeRange
{
    /// <summary>
    /// 开始时间（Unix 时间戳）
    /// </summary>
    [JsonPropertyName("from")]
    public long From { get; set; }

    /// <summary>
    /// 结束时间（Unix 时间戳）
    /// </summary>
    [JsonPropertyName("to")]
    public long To { get; set; }

    /// <summary>
    /// 获取开始日期时间
    /// </summary>
    public DateTime FromDateTime => DateTimeOffset.FromUnixTimeMilliseconds(From).DateTime;

    /// <summary>
    /// 获取结束日期时间
    /// </summary>
    public DateTime ToDateTime => DateTimeOffset.FromUnixTimeMilliseconds(To).DateTime;
}

/// <summary>
/// 策略表现
/// </summary>
public class StrategyPerformance
{
    /// <summary>
    /// 最大策略回撤
    /// </summary>
    [JsonPropertyName("maxStrategyDrawDown")]
    public double MaxStrategyDrawDown { get; set; }

    /// <summary>
    /// 最大策略回撤百分比
    /// </summary>
    [JsonPropertyName("maxStrategyDrawDownPercent")]
    public double MaxStrategyDrawDownPercent { get; set; }

    /// <summary>
    /// 最大策略上涨
    /// </summary>
    [JsonPropertyName("maxStrategyRunUp")]
    public double MaxStrategyRunUp { get; set; }

    /// <summary>
    /// 最大策略上涨百分比
    /// </summary>
    [JsonPropertyName("maxStrategyRunUpPercent")]
    public double MaxStrategyRunUpPercent { get; set; }

    /// <summary>
    /// 未平仓盈亏
    /// </summary>
    [JsonPropertyName("openPL")]
    public double OpenPL { get; set; }

    /// <summary>
    /// 未平仓盈亏百分比
    /// </summary>
    [JsonPropertyName("openPLPercent")]
    public double OpenPLPercent { get; set; }

    /// <summary>
    /// 买入持有收益
    /// </summary>
    [JsonPropertyName("buyHoldReturn")]
    public double BuyHoldReturn { get; set; }

    /// <summary>
    /// 买入持有收益百分比
    /// </summary>
    [JsonPropertyName("buyHoldReturnPercent")]
    public double BuyHoldReturnPercent { get; set; }

    /// <summary>
    /// 买入持有盈利百分比
    /// </summary>
    [JsonPropertyName("buyHoldGainPercent")]
    public double BuyHoldGainPercent { get; set; }

    /// <summary>
    /// 全部交易统计
    /// </summary>
    [JsonPropertyName("all")]
    public TradeStats All { get; set; } = new();

    /// <summary>
    /// 多头交易统计
    /// </summary>
    [JsonPropertyName("long")]
    public TradeStats LongStats { get; set; } = new();

    /// <summary>
    /// 空头交易统计
    /// </summary>
    [JsonPropertyName("short")]
    public TradeStats ShortStats { get; set; } = new();
}

/// <summary>
/// 交易统计
/// </summary>
public class TradeStats
{
    /// <summary>
    /// 平均每笔交易持有的 K 线数量
    /// </summary>
    [JsonPropertyName("avgBarsInTrade")]
    public double? AvgBarsInTrade { get; set; }

    /// <summary>
    /// 平均盈利交易的持续 K 线数
    /// </summary>
    [JsonPropertyName("avgBarsInWinTrade")]
    public double? AvgBarsInWinTrade { get; set; }

    /// <summary>
    /// 平均亏损交易的持续 K 线数
    /// </summary>
    [JsonPropertyName("avgBarsInLossTrade")]
    public double? AvgBarsInLossTrade { get; set; }

    /// <summary>
    /// 平均亏损交易的绝对值
    /// </summary>
    [JsonPropertyName("avgLosTrade")]
    public double? AvgLosTrade { get; set; }

    /// <summary>
    /// 平均亏损比例
    /// </summary>
    [JsonPropertyName("avgLosTradePercent")]
    public double? AvgLosTradePercent { get; set; }

    /// <summary>
    /// 平均每笔交易的盈亏额
    /// </summary>
    [JsonPropertyName("avgTrade")]
    public double? AvgTrade { get; set; }

    /// <summary>
    /// 平均每笔交易的盈亏比例
    /// </summary>
    [JsonPropertyName("avgTradePercent")]
    public double? AvgTradePercent { get; set; }

    /// <summary>
    /// 平均盈利交易的金额
    /// </summary>
    [JsonPropertyName("avgWinTrade")]
    public double? AvgWinTrade { get; set; }

    /// <summary>
    /// 平均盈利交易的比例
    /// </summary>
    [JsonPropertyName("avgWinTradePercent")]
    public double? AvgWinTradePercent { get; set; }

    /// <summary>
    /// 总亏损金额（绝对值）
    /// </summary>
    [JsonPropertyName("grossLoss")]
    public double? GrossLoss { get; set; }

    /// <summary>
    /// 总亏损比例
    /// </summary>
    [JsonPropertyName("grossLossPercent")]
    public double? GrossLossPercent { get; set; }

    /// <summary>
    /// 总盈利金额
    /// </summary>
    [JsonPropertyName("grossProfit")]
    public double? GrossProfit { get; set; }

    /// <summary>
    /// 总盈利比例
    /// </summary>
    [JsonPropertyName("grossProfitPercent")]
    public double? GrossProfitPercent { get; set; }

    /// <summary>
    /// 最大亏损交易（单笔最大亏损的绝对值）
    /// </summary>
    [JsonPropertyName("largestLosTrade")]
    public double? LargestLosTrade { get; set; }

    /// <summary>
    /// 最大亏损交易比例
    /// </summary>
    [JsonPropertyName("largestLosTradePercent")]
    public double? LargestLosTradePercent { get; set; }

    /// <summary>
    /// 单笔最大盈利交易金额
    /// </summary>
    [JsonPropertyName("largestWinTrade")]
    public double? LargestWinTrade { get; set; }

    /// <summary>
    /// 最大盈利交易比例
    /// </summary>
    [JsonPropertyName("largestWinTradePercent")]
    public double? LargestWinTradePercent { get; set; }

    /// <summary>
    /// 最大持仓规模（最多同时持多少张合约）
    /// </summary>
    [JsonPropertyName("maxContractsHeld")]
    public int MaxContractsHeld { get; set; }

    /// <summary>
    /// 净盈利（已平仓交易的总盈亏，不含未平仓浮动盈亏）
    /// </summary>
    [JsonPropertyName("netProfit")]
    public double? NetProfit { get; set; }

    /// <summary>
    /// 净盈利比例
    /// </summary>
    [JsonPropertyName("netProfitPercent")]
    public double? NetProfitPercent { get; set; }

    /// <summary>
    /// 亏损交易笔数
    /// </summary>
    [JsonPropertyName("numberOfLosingTrades")]
    public int NumberOfLosingTrades { get; set; }

    /// <summary>
    /// 盈利交易笔数
    /// </summary>
    [JsonPropertyName("numberOfWiningTrades")]
    public int NumberOfWiningTrades { get; set; }

    /// <summary>
    /// 盈利交易百分比
    /// </summary>
    [JsonPropertyName("percentProfitable")]
    public double? PercentProfitable { get; set; }

    /// <summary>
    /// 盈利因子
    /// </summary>
    [JsonPropertyName("profitFactor")]
    public double? ProfitFactor { get; set; }

    /// <summary>
    /// 平均盈利交易与平均亏损交易的比率
    /// </summary>
    [JsonPropertyName("ratioAvgWinAvgLoss")]
    public double? RatioAvgWinAvgLoss { get; set; }

    /// <summary>
    /// 未平仓交易数量
    /// </summary>
    [JsonPropertyName("totalOpenTrades")]
    public int TotalOpenTrades { get; set; }

    /// <summary>
    /// 总交易次数
    /// </summary>
    [JsonPropertyName("totalTrades")]
    public int TotalTrades { get; set; }
}

/// <summary>
/// 交易信息
/// </summary>
public class Trade
{
    /// <summary>
    /// 交易数量
    /// </summary>
    [JsonPropertyName("quantity")]
    public double Quantity { get; set; }

    /// <summary>
    /// 入场点
    /// </summary>
    [JsonPropertyName("entry")]
    public TradePoint Entry { get; set; } = new();

    /// <summary>
    /// 出场点
    /// </summary>
    [JsonPropertyName("exit")]
    public TradePoint Exit { get; set; } = new();

    /// <summary>
    /// 交易盈亏
    /// </summary>
    [JsonPropertyName("tradeProfit")]
    public ProfitValue TradeProfit { get; set; } = new();

    /// <summary>
    /// 累计盈亏
    /// </summary>
    [JsonPropertyName("cumulativeProfit")]
    public ProfitValue CumulativeProfit { get; set; } = new();

    /// <summary>
    /// 涨幅
    /// </summary>
    [JsonPropertyName("runUp")]
    public ProfitValue RunUp { get; set; } = new();

    /// <summary>
    /// 回撤
    /// </summary>
    [JsonPropertyName("drawdown")]
    public ProfitValue Drawdown { get; set; } = new();
}
/// <summary>
/// 指标对象（线条、箱体等）
/// </summary>
public class IndicatorObject
{
    /// <summary>
    /// Id and Type default to empty strings rather than null so they can be compared without a null
    /// check.
    /// </summary>
    public string Id { get; set; } = "";
    public string Type { get; set; } = "";
    public string? Name { get; set; }
    public string? Color { get; set; }
    public string? Linestyle { get; set; }  // "solid", "dotted", "dashed", etc
    public int? LineWidth { get; set; }
    public string? Text { get; set; }
    public string? Style { get; set; }  // "arrowup", "circle", etc

    // Line/Rectangle specific
    public string? ObjAId { get; set; }
    /// <summary>
    /// Line and rectangle endpoints may point at other objects by id instead of carrying
    /// coordinates.
    /// </summary>
    public string? ObjBId { get; set; }
    /// <summary>
    /// Left and Right are horizontal positions and Top and Bottom are prices; every one is null
    /// when the object type does not use it.
    /// </summary>
    public long? Left { get; set; }
    public long? Right { get; set; }
    public double? Top { get; set; }
    public double? Bottom { get; set; }

    // Level specific
    public double? Value { get; set; }

    // Polyline specific
    public List<List<object>>? Points { get; set; }
}

/// <summary>
/// 指标解析结果（DLL 向外部应用传递的数据结构）
/// </summary>
public class IndicatorParseResult
{
    /// <summary>
    /// 响应状态码
    /// </summary>
    public int StatusCode { get; set; }

    /// <summary>
    /// 响应消息
    /// </summary>
    public string Message { get; set; } = "";

    /// <summary>
    /// 解析后的序列数据
    /// </summary>
    public List<AiIndexSeries>? Series { get; set; }

    /// <summary>
    /// 解析后的对象数据
    /// </summary>
    public List<IndicatorObject>? Objects { get; set; }
}
