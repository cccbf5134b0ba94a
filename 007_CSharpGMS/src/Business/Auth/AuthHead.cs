/*
 * Holds the trace_id JSON field sent as the header of a connect, request or push call.
 */
using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Auth;

/// <summary>
/// 授权头
/// </summary>
public class AuthHead
{
    [JsonPropertyName("trace_id")]
    public string TraceID { get; set; }
}
