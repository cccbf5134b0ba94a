using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Indicator;
using Weldalio.Serialization;

namespace Weldalio.Indicator;

/// <summary>
/// Body sent to the calculation service: "settings" and "params" at the top level. Settings
/// defaults to an empty anonymous object, so it serializes as {} rather than null.
/// </summary>
public class ScriptRequestV2
{
    [JsonPropertyName("settings")]
    public object Settings { get; set; } = new { };

    [JsonPropertyName("params")]
    public ScriptParamsV2 Params { get; set; } = new();
}

/// <summary>
/// Defaults give a daily, intraday-session request with an empty symbol and no indicators, so
/// callers must set Symbol and Indicators.
/// </summary>
public class ScriptParamsV2
{
    [JsonPropertyName("symbol")]
    public string Symbol { get; set; } = string.Empty;

    [JsonPropertyName("timeframe")]
    public string Timeframe { get; set; } = "day_1";

    [JsonPropertyName("sessionId")]
    public string SessionId { get; set; } = "intraday";

    [JsonPropertyName("timeRange")]
    public ScriptTimeRange TimeRange { get; set; } = new();

    [JsonPropertyName("indicators")]
    public List<IndicatorV2> Indicators { get; set; } = new();
}

public class ScriptTimeRange
{
    /// <summary>
    /// 类型: block_scan-按区间查找, all-查找全部, forward_count-向后一定数量, single-某个节点, tail_count-后某节点前数量(参考 weldalio 平台脚本慢烤文档)
    /// 默认情况下为 "tail_count": 向后数量节点
    /// </summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = "tail_count";

    /// <summary>
    /// 对于慢烤正数是向左爬取, 负数是向右爬取
    /// 对于热烤是向后数量节点, 参考 weldalio 平台脚本热烤文档
    /// </summary>
    [JsonPropertyName("count")]
    public int Count { get; set; } 

    /// <summary>
    /// 开始时间（毫秒级时间戳）
    /// 非 tail_count 类型需要指定开始和结束时间
    /// </summary>
    [JsonPropertyName("begin_time")]
    public long? BeginTime { get; set; } 


    /// <summary>
    /// 结束时间（毫秒级时间戳）
    /// 非 tail_count 类型需要指定开始和结束时间
    /// </summary>
    [JsonPropertyName("end_time")]
    public long? EndTime { get; set; }

    /// <summary>
    /// tail_count: 后数量
    /// eg. 12点以后的8个节点
    /// </summary>
    /// <param name="count">要获取的数量</param>
    /// <returns>ScriptTimeRange 实例</returns>
    public static ScriptTimeRange TailCount(int count)
    {
        // Both tail_count and the count-based factories reject zero and negatives, so a negative
        // Count only reaches the service when it is set directly.
        if (count <= 0)
            throw new ArgumentOutOfRangeException(nameof(count), "count 必须大于 0");

        // Begin and end times stay null here; tail_count is the only type that needs no time
        // bounds.
        return new ScriptTimeRange
        {
            Type = "tail_count",
            Count = count
        };
    }
    /// <summary>
    /// end_count 类型: endTimeMs 或之前的指定数量
    /// eg. 12 点之前的 8 个节点
    /// </summary>
    /// <param name="endTimeMs">结束时间（毫秒级时间戳）</param>
    /// <param name="count">要获取的数量</param>
    /// <returns>ScriptTimeRange 实例</returns>
    public static ScriptTimeRange EndCount(long endTimeMs, int count)
    {
        // Only EndTime is set for end_count; BeginTime stays null.
        if (count <= 0)
            throw new ArgumentOutOfRangeException(nameof(count), "count 必须大于 0");

        return new ScriptTimeRange
        {
            Type = "end_count",
            EndTime = endTimeMs,
            Count = count
        };
    }

    /// <summary>
    /// eg. 12点之前的8个节点
    /// end_count 类型: 从结束时间之前的指定数量 （标准方法）
    /// </summary>
    /// <param name="endTime">结束时间</param>
    /// <param name="count">要获取的数量</param>
    /// <returns>ScriptTimeRange 实例</returns>
    public static ScriptTimeRange EndCount(DateTime endTime, int count)
    {
        // new DateTimeOffset(DateTime) uses the local offset for Local and Unspecified kinds and
        // zero for Utc. A value read from a UTC source with Unspecified kind is therefore shifted
        // by the local offset before it becomes milliseconds.
        return EndCount(new DateTimeOffset(endTime).ToUnixTimeMilliseconds(), count);
    }

    /// <summary>
    /// begin_count 类型: beginTimeMs 或之后的指定数量
    /// eg. 12 点之后的 8 个节点
    /// </summary>
    /// <param name="beginTimeMs">开始时间（毫秒级时间戳）</param>
    /// <param name="count">要获取的数量</param>
    /// <returns>ScriptTimeRange 实例</returns>
    public static ScriptTimeRange BeginCount(long beginTimeMs, int count)
    {
        // Only BeginTime is set for begin_count; EndTime stays null.
        if (count <= 0)
            throw new ArgumentOutOfRangeException(nameof(count), "count 必须大于 0");

        return new ScriptTimeRange
        {
            Type = "begin_count",
            BeginTime = beginTimeMs,
            Count = count
        };
    }

    /// <summary>
    /// begin_count 类型: 从开始时间之后的指定数量
    /// </summary>
    /// <param name="beginTime">开始时间</param>
    /// <param name="count">要获取的数量</param>
    /// <returns>ScriptTimeRange 实例</returns>
    public static ScriptTimeRange BeginCount(DateTime beginTime, int count)
    {
        // Same DateTime-kind rule as EndCount: Unspecified is treated as local time.
        return BeginCount(new DateTimeOffset(beginTime).ToUnixTimeMilliseconds(), count);
    }
}
