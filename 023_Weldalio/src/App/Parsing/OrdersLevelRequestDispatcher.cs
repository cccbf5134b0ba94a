/*
 * Builds one order-queue request string from IOrdersLevelParameters and sends it through
 * DataCenter.RequestDataV3Async. It returns a single ResponseMessage holding that single response
 * for OrdersLevelParser to read. Each part is produced from a StringTable template, and
 * OrderLevelsType decides whether the level-based or the price-based variant is used. Implode
 * joins the parts in a fixed order. The remaining members are plain settable fields: enable flag,
 * parser, owner id and name.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Parser;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using App.Text;

namespace App.Parsing
{
    /// <summary>
    /// 盘口买入买出队列信息查询(c26)数据请求分发
    /// </summary>
    internal class OrdersLevelRequestDispatcher : IOrdersLevelRequestDispatcher
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isEnable = true;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get => isEnable; set => isEnable = value; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private IOrdersLevelParser parserOperation = new OrdersLevelParser();
        /// <summary>
        /// 数据解析器
        /// </summary>
        public IOrdersLevelParser ParserOperation { get => parserOperation; set => parserOperation = value; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Guid ownerUId = ApiGuids.OrdersLevel;

        public Guid OwenerUId { get => ownerUId; set => ownerUId = value; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string name = UiStrings.Text18;

        public string Name { get => name; set => name = value; }

        /// <inheritdoc/>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IOrdersLevelParameters dataModelList)
        {
            // responses is the returned message list. responses2 collects the raw responses that
            // are attached to the one message at the end.
            var responses = new List<IResponseMessage>();
            var responseMessage = new ResponseMessage();
            var responses2 = new List<IResponse>();
           
            //C26网关解析需要
            var marketId = string.Format(StringTable.GetString437(), dataModelList.Security.Market.Info.OldID);
            var code = string.Format(StringTable.GetString793(), dataModelList.Security.Code);
            var buySaleType = string.Format(StringTable.GetString794(), dataModelList.OrderSide);
            var fromIndex = StringTable.Text64();
            // OrderByLevel picks the level-based templates, and any other OrderLevelsType falls to
            // the price-based ones. For example, with OrderByLevel and OrderLevels 5, priceOrLevel
            // is GetString798() followed by "5". Otherwise the price is formatted into
            // GetString797().
            var byPriceOrLevel = dataModelList.OrderLevelsType == OrderLevelsType.OrderByLevel ? StringTable.GetString796() : StringTable.GetString795();
            var priceOrLevel = dataModelList.OrderLevelsType == OrderLevelsType.OrderByLevel ? StringTable.GetString798() + dataModelList.OrderLevels : string.Format(StringTable.GetString797(), dataModelList.price);
            // The AllOrders choice sets this value, which is used twice in the request.
            var returnFloating = dataModelList.AllOrders ? StringTable.GetString799() : StringTable.Text64();
            // With AllOrders, fromIndex stays at the Text64() value and MinOrdersPerLevel is
            // ignored. Otherwise MinOrdersPerLevel is formatted with the level or price template,
            // chosen to match priceOrLevel.
            if (dataModelList.AllOrders)
            {
                fromIndex = StringTable.Text64();
            }
            else
            {
                fromIndex = dataModelList.OrderLevelsType == OrderLevelsType.OrderByLevel ? string.Format(StringTable.GetString801(), dataModelList.MinOrdersPerLevel) : string.Format(StringTable.GetString800(), dataModelList.MinOrdersPerLevel);
            }
            // These three parts are fixed strings that do not depend on the parameters.
            var tradeDate = StringTable.GetString802();
            var minAmount = StringTable.GetString803();
            var maxLevel = StringTable.GetString804();
            // The argument order is the field order in the request. The eleven parts are: mode,
            // market, code, side, level or price, returnFloating, trade date, minimum amount,
            // maximum level, returnFloating again, and fromIndex.
            var requestTradeDay = Implode(byPriceOrLevel, marketId, code, buySaleType, priceOrLevel, returnFloating, tradeDate, minAmount, maxLevel, returnFloating, fromIndex);
            // dataCenter must be the concrete Weldalio.Core.DataCenter, because the as-cast result
            // is used directly.
            var dataResponse = await (dataCenter as Weldalio.Core.DataCenter).RequestDataV3Async(requestTradeDay, null);
            responses2.Add(dataResponse);
            responses.Add(responseMessage);
            // The message is already in the returned list. It is the same object, so attaching the
            // responses afterwards still shows up in the result.
            responseMessage.AddResponses(responses2);
            return responses;
        }

        /// <summary>
        /// 一起格式化
        /// </summary>
        /// <param name="kvs"></param>
        /// <returns></returns>
        private static string Implode(params string[] kvs)
        {
            // The parts are joined with the StringTable.Text51() separator, so eleven parts give
            // ten separators and none at either end.
            return string.Join(StringTable.Text51(), kvs);
        }
    }
}
