/*
 * Rule model types. WarnRuleId is the value identity: source plus rule number, compared by both
 * parts with ordinal string equality. A WarnRule holds its security, trigger mode bits, push
 * frequency, conditions and optional local metadata, and its Source is always the source inside
 * its Id. Clone gives a new rule with its own condition list, but the condition objects and the
 * LocalMeta instance are shared with the original. WarnRuleDraft and ConditionDraft are the
 * unsaved form produced by the new/edit dialog. LocalRuleMeta carries string fields with preset
 * defaults for local storage.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Model;

/// <summary>规则的稳定标识：来源 + 规则号。</summary>
public readonly struct WarnRuleId : System.IEquatable<WarnRuleId>
{
    public WarnRuleId(WarnSource source, string value)
    {
        Source = source;
        // A null value is stored as an empty string, so ids built from null and from "" are equal
        // and hash alike.
        Value = value ?? string.Empty;
    }

    public WarnSource Source { get; }
    public string Value { get; }

    public bool Equals(WarnRuleId other) => Source == other.Source && Value == other.Value;
    public override bool Equals(object? obj) => obj is WarnRuleId other && Equals(other);
    /// <summary>
    /// Hash mixes the source's integer value with the string hash. It is consistent with Equals
    /// because Value is never null after construction.
    /// </summary>
    public override int GetHashCode() => ((int)Source * 397) ^ (Value?.GetHashCode() ?? 0);
    public override string ToString() => $"{Source}:{Value}";
}

/// <summary>预警条件：条件键与条件值。</summary>
public sealed class WarnRuleCondition
{
    public WarnRuleCondition(string key, string value, string? indexText = null)
    {
        Key = key;
        Value = value;
        IndexText = indexText;
    }

    public string Key { get; }
    public string Value { get; }

    /// <summary>条件索引文案。</summary>
    public string? IndexText { get; set; }
}

/// <summary>规则的本地附加存储项。</summary>
public sealed class LocalRuleMeta
{
    /// <summary>
    /// Every field has a non-null default, so a new instance can be written out without null
    /// checks.
    /// </summary>
    public string AppName { get; set; } = "happ";
    public string BuildTime { get; set; } = string.Empty;
    public string LastTime { get; set; } = "0:0:0:0";
    public string MobileId { get; set; } = string.Empty;
    public string Oper { get; set; } = string.Empty;
    public string PcId { get; set; } = string.Empty;
    public string Platform { get; set; } = "pc";
    public string UserId { get; set; } = string.Empty;
    public string Type { get; set; } = "2";
    public string Mode { get; set; } = string.Empty;
    public string Comment { get; set; } = string.Empty;
}

/// <summary>一条预警规则。</summary>
public sealed class WarnRule
{
    public WarnRuleId Id { get; set; }

    /// <summary>来源现在是身份的一部分，能否编辑由它决定一次。</summary>
    public WarnSource Source => Id.Source;

    /// <summary>
    /// Bit flags. Bit 8 marks a continuous rule, so for example 9 is continuous (9 &amp; 8 = 8) and
    /// 1 is not.
    /// </summary>
    public int TriggerMode { get; set; }

    public Security Security { get; set; } = Security.BadSecurity;
    public string SecurityName { get; set; } = string.Empty;

    public bool Enabled { get; set; } = true;

    /// <summary>推送频率。</summary>
    public WarnPushFrequency Frequency { get; set; } = WarnPushFrequency.None;

    public IReadOnlyList<WarnRuleCondition> Conditions { get; set; } = new List<WarnRuleCondition>();

    public LocalRuleMeta? LocalMeta { get; set; }

    /// <summary>常续：触发模式带持续位。</summary>
    public bool IsContinuous => (TriggerMode & 8) == 8;

    /// <summary>
    /// The Conditions list is copied with ToList, so replacing items on the clone does not affect
    /// the original list.
    /// </summary>
    public WarnRule Clone() => new()
    {
        Id = Id,
        Security = Security,
        SecurityName = SecurityName,
        Enabled = Enabled,
        TriggerMode = TriggerMode,
        Frequency = Frequency,
        Conditions = Conditions.ToList(),
        LocalMeta = LocalMeta,
    };
}

/// <summary>新建/编辑预警弹窗产出的一个"草稿"——保存前的描述。</summary>
public sealed class WarnRuleDraft
{
    public Security Security { get; set; }
    public int TriggerMode { get; set; }
    public WarnPushFrequency Frequency { get; set; }
    public WarnSource Source { get; set; }
    public IReadOnlyList<ConditionDraft> Conditions { get; set; } = new List<ConditionDraft>();
}

/// <summary>
/// Key and value of one condition before it is saved.
/// </summary>
public sealed class ConditionDraft
{
    public ConditionDraft(string key, string value)
    {
        Key = key;
        Value = value;
    }

    public string Key { get; }
    public string Value { get; }
}
