/*
 * Serves bid/ask rank data for one security at a time. GetRequestModel puts a parameter with at
 * least one security into the table's request list. GetDataAsync then calls the data center's
 * RequestBidAsk500Rank for the first security and wraps the result in a one-item response. A null
 * or empty security list gives an empty response and makes no request.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.BidAsk500Rank;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Response;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Snapshots;

namespace App.Dispatchers2
{
    /// <summary>
    /// 实时竞价买卖10档和500档接口
    /// </summary>
    class BidAsk500RankDispatcher : IBidAsk500RankRequestDispatcher, IDivideParamters<IRealtimeQuoteParameters>
    {
        /// <summary>
        /// 该调度器是否可用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 证券分笔解析
        /// </summary>
        public IRankParser ParserOperation { get; set; } = new RankParser();
        /// <summary>
        /// Shares its OwenerUId with BidAsk500RankTickDispatcher. The two differ in Name and in
        /// which data center call they make.
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestBidAsk500Rank;
        /// <summary>
        /// 调度器中文名称
        /// </summary>
        public string Name { get; set; } = UiStrings.Text03;

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, IRealtimeQuoteParameters parameter)
        {
            // A null dataCenter falls back to DataCenter.Current. A non-null one that is not a
            // DataCenter makes the cast throw InvalidCastException.
            var center = (DataCenter)dataCenter ?? DataCenter.Current;
            var response = new ResponseMessage();
            if (parameter.Securities == null || !parameter.Securities.Any())
            {
                return response;
            }

            // Only the first security is requested, and any further entries in Securities are
            // ignored here.
            var security = parameter.Securities.First();
            var dataResponse = await center.RequestBidAsk500Rank(security, StringTable.Text64(), null);

            var responseItem = new SecurityResponse(security, dataResponse);

            response.Body.DataResponses.Add(responseItem);
            return response;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters parameter)
        {
            var result = new ParamsTable<IRealtimeQuoteParameters>();
            // With no securities, the table comes back with neither list filled, so nothing is
            // dispatched.
            if (parameter.Securities.Count > 0)
                result.RequstModels.Add(parameter);
            return result;
        }
    }
}
