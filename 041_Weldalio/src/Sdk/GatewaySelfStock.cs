/*
 * Handles requests that change or read NewProtocol.SelfStock. The request is read into
 * GatewaySelfStockModel and its codes are mapped to Security values. opt_type then chooses between
 * adding those codes, removing them, or querying the list. A query sends its result back as JSON
 * in the same model shape.
 */
using Weldalio.Core;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public class GatewaySelfStock : GatewayBusindessBase
    {
        public override async Task<string> DealQueryMessage(int nClientId, GatewayMessage msg)
        {
            var selfStockMode = msg.DeserializeTo<GatewaySelfStockModel>(JsonOptions);
            // OptType is nullable, so a request without opt_type is caught here and does not fall
            // through as a default enum value.
            if (selfStockMode == null || selfStockMode.OptType == null)
                return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "returst message is bad");
            // The list is built before the switch, so codes sent with a query request are mapped
            // too, though only add and delete use them.
            var list = selfStockMode.CodeList.Select(it => new Security(it.Market, it.Code)).ToList();
            switch (selfStockMode.OptType)
            {
                case StockOptType.add:
                    NewProtocol.SelfStock.AddRange(list, true);
                    // Add and delete report success without looking at anything returned by the
                    // list call.
                    return ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId);
                case StockOptType.del:
                    NewProtocol.SelfStock.RemoveRange(list);
                    return ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId);
                case StockOptType.query:
                    var result = await NewProtocol.SelfStock.Query();
                    var response = new ResponseGatewayMessage()
                    {
                        Cmd = msg.Cmd,
                        ContextId = msg.ContextId
                    };
                    // The reply writes Market through OldIdOrNewMarket and Code as a string, so
                    // query results come back in the StockModel form that requests use.
                    var model = new GatewaySelfStockModel()
                    {
                        OptType = selfStockMode.OptType,
                        CodeList = result.Select(it => new StockModel(it.Market.OldIdOrNewMarket, it.Code.ToString())).ToList()
                    };
                    response.Content = model;
                    return JsonSerializer.Serialize(response, JsonOptions);
                default:
                    return ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"{selfStockMode.OptType} is not exist");
            }
        }
    }

    public class GatewaySelfStockModel
    {
        [JsonPropertyName("opt_type")]
        public StockOptType? OptType { get; set; }
        [JsonPropertyName("codelist")]
        public System.Collections.Generic.List<StockModel> CodeList { get; set; } = new System.Collections.Generic.List<StockModel>();
    }
}
