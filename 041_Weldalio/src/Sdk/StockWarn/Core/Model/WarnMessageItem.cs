/*
 * One warn message, from either a local trigger or a remote push. DedupeKey separates the two
 * sources. Remote items key on TouchId behind a "C:" prefix. Local items join touch time,
 * security, result type and touch text with "|" behind "L:", and a null part formats as empty.
 */
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Model;

/// <summary>一条预警消息，本地触发与云端推送统一落到这里。</summary>
public sealed class WarnMessageItem
{
    /// <summary>本地与远端结果的去重键。</summary>
    public string DedupeKey =>
        IsRemote ? "C:" + TouchId : string.Format("L:{0}|{1}|{2}|{3}", TouchTime, Security, ResultType, TouchText);

    /// <summary>
    /// Defaults to the bad security, so an unset item matches no real security in
    /// BellStateCalculator.
    /// </summary>
    public Security Security { get; set; } = Security.BadSecurity;
    public string? MarketCode { get; set; }
    public string? Code { get; set; }
    public string? Name { get; set; }

    public string? TouchTime { get; set; }
    public string? TouchText { get; set; }

    public string? ResultValue { get; set; }

    public string? TouchId { get; set; }

    public string? ResultType { get; set; }

    public bool IsRemote { get; set; }
    public bool IsRead { get; set; }
}
