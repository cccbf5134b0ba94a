/*
 * Requests level-2 data for one security through RequestLevel2OneByeOneV2. The tick parameter's
 * time window is turned into the flag and string bounds that call takes. GetRequestModel accepts
 * any parameter with at least one security, and GetDataAsync sends only the first of them. The
 * resolved data center, or DataCenter.Current when none is given, makes the call, and the result
 * is wrapped as one SecurityResponse.
 */
using Weldalio.Api;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request.BuyWithdraw;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;
using Weldalio.Core.Interfaces.Response;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Snapshots;

namespace App.Dispatchers2
{
    /// <summary>
    /// 实时搬单统计接口
    /// </summary>
    class Level2BuyWithdrawDispatcher : IBuyWithdrawRequestDispatcher, IDivideParamters<ITickQuoteParameter>
    {
        /// <summary>
        /// 该调度器是否可用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 证券分笔解析
        /// </summary>
        public ITickParser ParserOperation { get; set; } = new App.Dispatchers.TickParser();
        /// <summary>
        /// Same OwenerUId as BuyWithdrawDispatcher. This class differs in Name, in parser and in
        /// calling RequestLevel2OneByeOneV2 instead of RequestTradeHistoryV1.
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.L2RequestBuyWithdraw;
        /// <summary>
        /// 调度器中文名称
        /// </summary>
        public string Name { get; set; } = UiStrings.Text03;

        /// <summary>
        /// A missing TimeRange is read as begin and end 0, and a missing Fields as an empty list.
        /// </summary>
        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            // A null dataCenter falls back to DataCenter.Current, and any non-DataCenter
            // implementation makes the cast throw InvalidCastException.
            var center = (DataCenter)dataCenter ?? DataCenter.Current;
            var response = new ResponseMessage();
            if (parameter.Securities == null || !parameter.Securities.Any())
            {
                return response;
            }

            var security = parameter.Securities.First();

            var beginTime = parameter.TimeRange?.BeginTime ?? 0;
            var endTime = parameter.TimeRange?.EndTime ?? 0;
            // The flag is true only when both bounds are 0, as with no TimeRange. A begin of 0
            // with an end of 930 gives false.
            var isZeroTimeRange = beginTime == endTime && endTime == 0;
            // beginTime is sent as its absolute value while endTime keeps its sign. For example, a
            // begin of -5 and an end of 0 give a false flag and the strings 5 and 0.
            var dataResponse = await center.RequestLevel2OneByeOneV2(221, security, parameter.Fields?.ToList() ?? new List<QuoteField>(), isZeroTimeRange,
                Math.Abs(beginTime).ToString(), endTime.ToString(), StringTable.Text64(), null);
            var responseItem = new SecurityResponse(security, dataResponse);
            response.Body.DataResponses.Add(responseItem);
            return response;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter parameter)
        {
            var result = new ParamsTable<ITickQuoteParameter>();
            // A parameter with no securities is left out of both lists. The V1-checked dispatchers
            // instead put unsupported parameters into UnRequstModels.
            if (parameter.Securities.Count > 0)
                result.RequstModels.Add(parameter);
            return result;
        }
    }
}
