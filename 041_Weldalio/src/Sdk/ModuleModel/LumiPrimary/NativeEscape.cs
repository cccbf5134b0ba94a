using System.Text.Json.Serialization;
namespace Weldalio.Sdk.ModuleModel.LumiPrimary
{
/// <summary>日志专用的 Go 进程脱敏证据。</summary>
public sealed class NativeEscape
{
    /// <summary>Go 端提供的证据版本；缺失时为 0。</summary>
    [JsonPropertyName("revision")]
    public int Revision { get; set; }
    /// <summary>脱敏方案版本。</summary>
    [JsonPropertyName("version")]
    public int Version { get; set; } = 1;
    /// <summary>事件所属的 Go 事实代际。</summary>
    [JsonPropertyName("generation")]
    public string Generation { get; set; } = "";
    /// <summary>日志事件的稳定标识。</summary>
    [JsonPropertyName("eventId")]
    public string EventId { get; set; } = "";
}
}
