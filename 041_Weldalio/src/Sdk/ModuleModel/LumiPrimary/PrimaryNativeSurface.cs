/*
 * Defines the JSON message shapes for native page navigation: a target page path with optional
 * security and period context, a snapshot of the current target, a bare navigation state, and an
 * apply request. Every property carries an explicit JsonPropertyName, so System.Text.Json writes
 * and reads these fixed names whatever naming policy the serializer uses. Snapshots and apply
 * requests carry a Version that defaults to 1, tied to a string Generation and an integer
 * revision. An apply names the BaseRevision it was built against.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// <summary>
/// Navigation target serialized with fixed camelCase JSON names; Owner defaults to "weldalio".
/// </summary>
public sealed class NativeTarget
{
    [JsonPropertyName("owner")]
    public string Owner { get; set; } = "weldalio";
    [JsonPropertyName("primaryPageId")]
    public string PrimaryPageId { get; set; } = "";
    [JsonPropertyName("secondaryPageId")]
    public string? SecondaryPageId { get; set; }
    [JsonPropertyName("tertiaryPageId")]
    public string? TertiaryPageId { get; set; }
    [JsonPropertyName("context")]
    public NativeContext? Context { get; set; }
}

/// <summary>
/// Optional context attached to a target; either member may be left null.
/// </summary>
public sealed class NativeContext
{
    [JsonPropertyName("security")]
    public NativeSecurity? Security { get; set; }
    [JsonPropertyName("periodId")]
    public string? PeriodId { get; set; }
}

/// <summary>
/// Market and code both default to empty strings rather than null.
/// </summary>
public sealed class NativeSecurity
{
    [JsonPropertyName("market")]
    public string Market { get; set; } = "";
    [JsonPropertyName("code")]
    public string Code { get; set; } = "";
}

/// <summary>
/// A fresh instance already describes a version-1 snapshot with cause "snapshot", an empty
/// generation, revision 0 and an empty target.
/// </summary>
public sealed class NativeSnapshot
{
    [JsonPropertyName("version")]
    public int Version { get; set; } = 1;
    [JsonPropertyName("generation")]
    public string Generation { get; set; } = "";
    [JsonPropertyName("revision")]
    public int Revision { get; set; }
    [JsonPropertyName("cause")]
    public string Cause { get; set; } = "snapshot";
    [JsonPropertyName("requestId")]
    public string? RequestId { get; set; }
    [JsonPropertyName("target")]
    public NativeTarget Target { get; set; } = new();
}

/// <summary>
/// Carries only the generation and revision pair, without a target.
/// </summary>
public sealed class NavigationState
{
    [JsonPropertyName("generation")]
    public string Generation { get; set; } = "";
    [JsonPropertyName("revision")]
    public int Revision { get; set; }
}

/// <summary>
/// RequestId defaults to an empty string here, whereas in NativeSnapshot it is nullable.
/// </summary>
public sealed class NativeApply
{
    [JsonPropertyName("version")]
    public int Version { get; set; } = 1;
    [JsonPropertyName("generation")]
    public string Generation { get; set; } = "";
    [JsonPropertyName("baseRevision")]
    public int BaseRevision { get; set; }
    [JsonPropertyName("requestId")]
    public string RequestId { get; set; } = "";
    [JsonPropertyName("target")]
    public NativeTarget Target { get; set; } = new();
}
