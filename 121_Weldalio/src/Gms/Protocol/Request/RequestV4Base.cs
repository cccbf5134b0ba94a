/*
 * Base of V4 requests, serializing the api name as "api".
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Gms.Protocol.Request;

public class RequestV4Base
{
    [JsonPropertyName("api")]
    public string API { get; set; }
}
