/*
 * Generic push-message envelope read from the JSON fields flag, msg and data, with data
 * deserialized as T.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Sdk;

/// <summary>
/// 推送的消息实体
/// </summary>
/// <typeparam name="T"></typeparam>
public class AnnouncementMsg<T>
{
    [JsonPropertyName("flag")]
    public int Flag { get; set; } = 0;

    [JsonPropertyName("msg")]
    public string? Msg { get; set; }

    [JsonPropertyName("data")]
    public T? Data { get; set; }
}
