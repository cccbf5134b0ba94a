/*
 * Maps the JSON response header that SessionClient parses from the UTF-8 header bytes of each
 * response and server push. Each property is bound to its snake_case field by JsonPropertyName, so
 * renaming a property leaves the wire format unchanged.
 */
using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Resposne;

/// <summary>
/// ResponseHeadExt结构体
/// </summary>
public class ResponseHeadExt
{
    [JsonPropertyName("cache_time")]
    public int CacheTime { get; set; }

    [JsonPropertyName("trace_id")]
    public string TraceId { get; set; }

    [JsonPropertyName("status_code")]
    public int StatusCode { get; set; }

    [JsonPropertyName("server_cost")]
    public int ServerCost { get; set; }

    [JsonPropertyName("service_type")]
    public int ServiceType { get; set; }

    [JsonPropertyName("format_type")]
    public string FormatType { get; set; }

    [JsonPropertyName("pack_type")]
    public int PackType { get; set; }

    [JsonPropertyName("response_flag")]
    public int ResponseFlag { get; set; }

} 
