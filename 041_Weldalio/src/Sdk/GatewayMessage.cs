using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One message of the web gateway (WebSocketManager): the business it asks for (Cmd, the key of
    /// the businesses' table), the caller's id of the request (echoed in the reply) and the request's
    /// own body. The JSON names are snake case, as every model the businesses read; the manager reads
    /// the message with Newtonsoft.Json, the businesses their models with System.Text.Json.
    /// </summary>
    public class GatewayMessage
    {
        /// <summary>
        /// The businesses' options: enums are read by name (StockOptType's add/del/query are the names
        /// clients send) or by number.
        /// </summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() }
        };

        [JsonPropertyName("cmd"), Newtonsoft.Json.JsonProperty("cmd")]
        public string Cmd { get; set; }

        [JsonPropertyName("context_id"), Newtonsoft.Json.JsonProperty("context_id")]
        public int ContextId { get; set; }

        [JsonPropertyName("content"), Newtonsoft.Json.JsonProperty("content")]
        public object Content { get; set; }

        /// <summary>The body read as the model that the business expects; null when there is none.</summary>
        public T DeserializeTo<T>(JsonSerializerOptions options)
        {
            return GatewayData.Read<T>(Content, options);
        }
    }

    /// <summary>
    /// A reply: the request's Cmd and ContextId, a status (0 success, 1 failure) and its text.
    /// </summary>
    public class ResponseGatewayMessage : GatewayMessage
    {
        [JsonPropertyName("status_code")]
        public int StatudesCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        public static string BadResponse(string cmd, int contextId, string message, int statusCode = 1)
        {
            return JsonSerializer.Serialize(new ResponseGatewayMessage { Cmd = cmd, ContextId = contextId, StatudesCode = statusCode, StatusMsg = message }, Options);
        }

        public static string SuccessResponse(string cmd, int contextId, string message = "success")
        {
            return JsonSerializer.Serialize(new ResponseGatewayMessage { Cmd = cmd, ContextId = contextId, StatusMsg = message }, Options);
        }
    }

    /// <summary>The error codes the gateway sends when no business could answer.</summary>
    public enum GatewayMessageErrorCode
    {
        SDKIsBusy = 1,
    }

    /// <summary>A request model whose payload (its "data") each handler reads again as its own type.</summary>
    public interface IGatewayData
    {
        object Data { get; }
    }

    public static class GatewayData
    {
        public static T DeserializeTo<T>(this IGatewayData model, JsonSerializerOptions options)
        {
            return Read<T>(model.Data, options);
        }

        /// <summary>
        /// A body parsed as object stands as a JsonElement (System.Text.Json) or a JToken (Newtonsoft.Json);
        /// one set in code is serialized and read back.
        /// </summary>
        internal static T Read<T>(object data, JsonSerializerOptions options)
        {
            if (data == null)
                return default;
            if (data is T typed)
                return typed;
            if (data is JsonElement element)
                return element.ValueKind == JsonValueKind.Null ? default : element.Deserialize<T>(options);
            if (data is Newtonsoft.Json.Linq.JToken token)
                return token.Type == Newtonsoft.Json.Linq.JTokenType.Null ? default : JsonSerializer.Deserialize<T>(token.ToString(Newtonsoft.Json.Formatting.None), options);
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(data, options), options);
        }
    }

    /// <summary>A business of the web gateway: answers one message with the reply's JSON.</summary>
    public interface IGatewayBusiness
    {
        System.Threading.Tasks.Task<string> DealQueryMessage(int nClientId, GatewayMessage msg);
    }

    /// <summary>The base of the gateway's businesses: the options their models are read and written with.</summary>
    public abstract class GatewayBusindessBase : IGatewayBusiness
    {
        protected JsonSerializerOptions JsonOptions => GatewayMessage.Options;

        public abstract System.Threading.Tasks.Task<string> DealQueryMessage(int nClientId, GatewayMessage msg);
    }

    /// <summary>A security as the gateway's clients send it: market id and code.</summary>
    public class StockModel
    {
        public StockModel(string market, string code)
        {
            Market = market;
            Code = code;
        }

        [JsonPropertyName("market")]
        public string Market { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }
    }

    /// <summary>The self-stock operations (GatewaySelfStock).</summary>
    public enum StockOptType
    {
        add,
        del,
        query,
    }

    /// <summary>The page operations (GatewayPage).</summary>
    public enum OperationPageType
    {
        Query,
        GoToPage,
        GoToQuotationPage,
        F10Page,
    }

    /// <summary>The theme operations (WeldalioResources).</summary>
    public enum OperationResouceType
    {
        QueryTheme,
        SetCurrentTheme,
        CreateDiyTheme,
        UpdateDiyTheme,
        DeleteDiyTheme,
        ClearDiyTheme,
        QueryDiyThemeColors,
    }
}
