#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request.SellWithdraw;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Snapshots;
using Define = Weldalio.Api.Quotes.Protocols.Api.Define;

namespace QuoteDispatchers
{
    class PostMarketTradeHistoryV1 : BaseTickDispatcher
    {
        internal PostMarketTradeHistoryV1()
        {
            OwenerUId = Define.ApiGuids.PostMarketTick;
        }

        protected async override Task<DataResponseV1> RequestTradeHistoryV1(DataCenter dataCenter, Security security, IEnumerable<QuoteField> fieldIDs, long beginTime, long endTime, int userDefined)
        {
            // AfterAuction is what separates this from the pre-market version; userDefined is
            // passed on as its decimal text.
            return await dataCenter.RequestTradeHistoryV1(security, fieldIDs.ToList(), beginTime, endTime, userDefined.ToString(), PeriodV1.AfterAuction);
        }
    }

    class PreMarketTradeHistoryV1 : BaseTickDispatcher
    {
        internal PreMarketTradeHistoryV1()
        {
            OwenerUId = Define.ApiGuids.PreMarketTick;
        }

        protected async override Task<DataResponseV1> RequestTradeHistoryV1(DataCenter dataCenter, Security security, IEnumerable<QuoteField> fieldIDs, long beginTime, long endTime, int userDefined)
        {
            // PreAuction is what separates this from the post-market version, which is otherwise
            // the same call.
            return await dataCenter.RequestTradeHistoryV1(security, fieldIDs.ToList(), beginTime, endTime, userDefined.ToString(), PeriodV1.PreAuction);
        }
    }

    class SellWithdrawDispatcher : ISellWithdrawRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;
        public Weldalio.Core.Interfaces.Parser.ITickParser ParserOperation { get; set; } = new TickReplyParser();
        public Guid OwenerUId { get; set; } = Define.ApiGuids.L2RequestSellWithdraw;
        public string Name { get; set; } = UiStrings.Text04;

        public async Task<Weldalio.Core.Interfaces.Dto.IResponseMessage> GetDataAsync(Weldalio.Core.Interfaces.DataCenter.IDataCenter dataCenter, Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameter)
        {
            // A null dataCenter falls back to DataCenter.Current; a non-null IDataCenter that is
            // not a DataCenter makes the cast throw InvalidCastException.
            var actualDataCenter = (DataCenter)dataCenter ?? DataCenter.Current;

            var responseMessage = new ResponseMessage();
            // With null or empty securities the reply is an empty message and no request is sent.
            if (parameter.Securities == null || !parameter.Securities.Any())
            {
                return responseMessage;
            }

            // Only the first security is requested; any further securities in the parameter are
            // ignored.
            var security = parameter.Securities.First();
            // Null fields become an empty list, so the request still goes out with no fields.
            var fieldIDs = parameter.Fields?.ToList() ?? new();
            // Without a time range the trade date falls back to this default string, and begin and
            // end times below become 0.
            var tradeDate = parameter.TimeRange?.TradeDate.ToString() ?? StringTable.Text62();
            var dataResponse = await actualDataCenter.RequestTradeHistoryV1(
               security,
               fieldIDs,
               parameter.TimeRange?.BeginTime ?? 0L,
               parameter.TimeRange?.EndTime ?? 0L,
               tradeDate,
               7171);

            // The reply always holds exactly one response, paired with the security that was
            // requested.
            var response = new SecurityResponse(security, dataResponse);
            responseMessage.Body.DataResponses.Add(response);

            return responseMessage;
        }

        public Weldalio.Core.Interfaces.Interface.Param.IParamsTable<Weldalio.Core.Interfaces.Model.ITickQuoteParameter> GetRequestModel(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameter)
        {
            var result = new ParamsTable<Weldalio.Core.Interfaces.Model.ITickQuoteParameter>();
            // The whole parameter goes to exactly one list, requested or not requested, and is
            // never split by security.
            if (DataCenter.IsHqSupportV1Dispather(parameter.Securities))
                result.RequstModels.Add(parameter);
            else
                result.UnRequstModels.Add(parameter);
            return result;
        }
    }
}

#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
