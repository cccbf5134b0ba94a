/*
 * Answers a free-text stock screening request. The query string and an optional cap go to the
 * WenCaiHttpQuery singleton. The securities it returns are sent back as market/code pairs together
 * with their count.
 */
using Weldalio.Util;
using Weldalio.Core.Protocols;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public class GatewayStockQuery : GatewayBusindessBase
    {
        public override async Task<string> DealQueryMessage(int nClientId, GatewayMessage msg)
        {
            var model = msg.DeserializeTo<GatewayStockQueryModel>(JsonOptions);
            // A missing body or a blank query is logged and rejected before any HTTP lookup is
            // made.
            if (model == null || string.IsNullOrWhiteSpace(model.Query))
            {
                var log = "query is null or query is empty";
                Logger.Info(log);
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, log);
            }
            var result = await Singleton<WenCaiHttpQuery>.GetInstance().GetQuerySecuritiesAsync(model.Query, model.MaxCount);
            var response = new ResponseGatewayMessage()
            {
                Cmd = msg.Cmd,
                ContextId = msg.ContextId,
                StatudesCode = 0,
                StatusMsg = "success"
            };
            // Total is result.Count, the number of securities actually returned, not a separate
            // figure from the lookup.
            var data = new GatewayStockQueryResultModel
            {
                Total = result.Count,
                CodeList = result.Select(it => new StockModel(it.Market.OldIdOrNewMarket, it.Code.ToString())).ToList()
            };
            response.Content = data;
            return JsonSerializer.Serialize(response, JsonOptions);
        }
    }

    public class GatewayStockQueryModel
    {
        [JsonPropertyName("query")]
        public string Query { get; set; }
        /// <summary>
        /// MaxCount is 3000 when max_count is absent from the request.
        /// </summary>
        [JsonPropertyName("max_count")]
        public int MaxCount { get; set; } = 3000;
    }

    public class GatewayStockQueryResultModel
    {
        [JsonPropertyName("total")]
        public int Total { get; set; }
        [JsonPropertyName("codelist")]
        public System.Collections.Generic.List<StockModel> CodeList { get; set; } = new System.Collections.Generic.List<StockModel>();
    }
}
