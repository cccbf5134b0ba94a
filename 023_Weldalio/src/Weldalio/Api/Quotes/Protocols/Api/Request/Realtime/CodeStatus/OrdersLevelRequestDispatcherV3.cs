/*
 * Requests the order queue at price levels for one security over the V3 protocol and parses the
 * JSON reply. The dispatcher turns the parameters into newline-joined key=value lines. These form
 * either an orders-by-levels query (level count, min_orders_per_level) or an orders-by-price query
 * (price, min_orders). It sends them as one V3 request and wraps the single response in one
 * message. The parser deserializes that response into order-level data with its status code.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.DataModel.Statistic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.Api.Define;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.CodeStatus
{
    internal class OrdersLevelRequestDispatcherV3 : IOrdersLevelRequestDispatcher, IDataDispatcher
    {
        public async System.Threading.Tasks.Task<System.Collections.Generic.IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IOrdersLevelParameters dataModelList)
        {
            var result = new List<IResponseMessage>();
            var message = new ResponseMessage();
            List<Core.Interfaces.Response.IResponse> responses = new List<Core.Interfaces.Response.IResponse>();
            var marketKeyValue = $"market={dataModelList.Security.Market.Info.OldID}";
            var codeKeyValue = $"code={dataModelList.Security.Code}";
            var orderNumb = $"orderside={dataModelList.OrderSide}";
            var minOrdersPerLevel = "";
            // Any OrderLevelsType other than OrderByLevel falls to the price method, so this one
            // setting picks both the method line and whether orderlevels or price is sent.
            var methodKeyValue = dataModelList.OrderLevelsType == OrderLevelsType.OrderByLevel ? "method=orders-by-levels" : "method=orders-by-price";
            var typeKeyValue = dataModelList.OrderLevelsType == OrderLevelsType.OrderByLevel ? $"orderlevels={dataModelList.OrderLevels}" : $"price={dataModelList.price}";
            // When AllOrders is set, the minimum-orders line is left empty; when it is not, this
            // line is empty. Only one of the two ever carries a value.
            var allOrders = dataModelList.AllOrders ? $"all_orders=1" : "";
            if (dataModelList.AllOrders)
            {
                minOrdersPerLevel = "";
            }
            else
                minOrdersPerLevel = dataModelList.OrderLevelsType == OrderLevelsType.OrderByLevel ? $"min_orders_per_level={dataModelList.MinOrdersPerLevel}" : $"min_orders={dataModelList.MinOrdersPerLevel}";
            var rettype = "rettype=json";
            var rettime = "rettime=1";
            var version = "version=2";
            // Empty strings still occupy a line. With OrderByLevel, 5 levels and AllOrders false,
            // the text holds method=orders-by-levels, market, code, orderside, orderlevels=5, then
            // empty lines for all_orders, then rettype=json, rettime=1, version=2, and
            // min_orders_per_level last.
            var requestStr = JoinKeyValuesV3(methodKeyValue, marketKeyValue, codeKeyValue, orderNumb, typeKeyValue
                , allOrders
                , rettype, rettime, version, allOrders, minOrdersPerLevel);
            // The same request text goes to the request log that accompanies the call.
            responses.Add(await (dataCenter as DataCenter).RequestDataV3Async(requestStr, DataCenterExtension.AddRequestLog(requestStr, string.Empty, null)));
            // The message is added to the result before its responses are attached; both point to
            // the same object, so the caller still sees the responses.
            result.Add(message);
            message.AddResponses(responses);
            return result;
        }

        private static string JoinKeyValuesV3(params string[] kvs)
        {
            return string.Join("\n", kvs);
        }
        public bool IsEnable { get; set; } = true;
        public IOrdersLevelParser ParserOperation { get; set; } = new OrdersLevelParseOperationV3();
        public Guid OwenerUId { get; set; } = ApiGuids.OrdersLevel;
        public string Name { get; set; } = DispatcherDefine.MarketV3;
    }

    internal class OrdersLevelParseOperationV3 : IOrdersLevelParser
    {
        public void Parse(IResponse response, IOrdersLevelReplyData data)
        {
            if (response.IsBad || data == null)
            {
                return;
            }
            if (response is DataResponseV3 dataResponse)
            {
                try
                {
                    // The body is read by length and treated as the JSON text.
                    var str = dataResponse.AsStringByLength();
                    if (string.IsNullOrEmpty(str))
                    {
                        return;
                    }
                    var ps = JsonConvert.DeserializeObject<JsonOrderLevelResponse>(str);
                    // Data and StatusCode are written only when the payload has a Data part;
                    // otherwise the reply container keeps whatever it held.
                    if (ps is not null)
                    {
                        if (ps.Data != null)
                        {
                            var orderLevelData1 = new OrderLevelData(ps.Data);
                            data.Data = orderLevelData1;
                            data.StatusCode = ps.StatusCode;
                        }
                    }

                }
                catch (Newtonsoft.Json.JsonException jsonEx)
                {
                    // Only Newtonsoft JSON errors are caught and logged, which leaves the reply
                    // unchanged; other exceptions propagate to the caller.
                    Logger.Error("OrderLevel Parse failed：" + jsonEx.Message, true);
                }
            }
        }

        public IOrdersLevelReplyData CreateReplyData()
        {
            return new OrdersLevelReplyData();
        }
    }
}
