/*
 * Mutable record of one fired warning. Its security defaults to the bad security and its name to
 * an empty string.
 */
using System;

namespace Weldalio.Sdk.StockWarn.Core.Model;

/// <summary>一次触发的结果——监控引擎的产出。</summary>
public sealed class WarnEvent
{
    public WarnRuleId RuleId { get; set; }
    public string? ConditionKey { get; set; }
    public Weldalio.Core.Security Security { get; set; } = Weldalio.Core.Security.BadSecurity;
    public string SecurityName { get; set; } = string.Empty;

    /// <summary>触发时价格。</summary>
    public double TriggeredPrice { get; set; }

    public int TriggerMode { get; set; }

    /// <summary>由规则条件拼出的展示文案。</summary>
    public string? Text { get; set; }

    public DateTime Time { get; set; }
}
