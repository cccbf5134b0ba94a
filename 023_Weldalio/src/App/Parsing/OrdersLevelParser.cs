/*
 * Reads an order-queue reply. For a DataResponseV3 with a non-empty body, it deserializes the JSON
 * into JsonOrderLevelResponse with Newtonsoft.Json, wraps its Data in OrderLevelData, and stores
 * that together with the status code. Malformed JSON is logged instead of thrown, which leaves the
 * reply data unchanged.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using App.Text;
using Newtonsoft.Json;

namespace App.Parsing
{
    /// <summary>
    /// 盘口买入买出队列信息查询(c26)解析器
    /// </summary>
    internal class OrdersLevelParser : IOrdersLevelParser
    {
        /// <inheritdoc/>
        public IOrdersLevelReplyData CreateReplyData()
        {
            return new Weldalio.Api.Quotes.OrdersLevelReplyData();
        }

        /// <inheritdoc/>
        public void Parse(IResponse response, IOrdersLevelReplyData data)
        {
            // Bad responses and a null target return at once, with nothing written.
            if (response.IsBad || data == null)
            {
                return;                
            }
            
            if (response is DataResponseV3 dataResponseV3)
            {
                try
                {
                    // An empty body returns before any deserialization is attempted.
                    string orderLevel = dataResponseV3.AsStringByLength();
                    if (string.IsNullOrEmpty(orderLevel))
                    {
                        return;
                    }
                    JsonOrderLevelResponse orderLevelData = JsonConvert.DeserializeObject<JsonOrderLevelResponse>(orderLevel);
                    // Data and StatusCode are written together, and only when the payload has
                    // Data. A reply carrying only a status code leaves both untouched.
                    if (orderLevelData != null && orderLevelData.Data != null)
                    {
                        IOrderLevelData result = new OrderLevelData(orderLevelData.Data);
                        data.Data = result;
                        data.StatusCode = orderLevelData.StatusCode;
                    }
                }
                catch (Newtonsoft.Json.JsonException jex)
                {
                    // The log text is the StringTable.Text183() prefix followed by the parser's
                    // message.
                    Logger.Error(StringTable.Text183() + jex.Message, true);
                }
            }
        }
    }
}
