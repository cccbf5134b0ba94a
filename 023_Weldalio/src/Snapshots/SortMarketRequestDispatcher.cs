/*
 * Turns sort-quote parameter models into market sort requests. GetDataAsync serializes each model
 * and sends it through the data center one at a time, awaiting each reply before sending the next,
 * so the response list keeps the input order. GetRequestParam takes a separate path: it copies
 * every model, through GetSortParmeters, into a single SortRequestParam whose trade class comes
 * from the sort field. The two paths share no state, and the dispatcher's properties only identify
 * it and supply its parser.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;

namespace Snapshots
{
    internal class SortMarketRequestDispatcher : IDataDispatcher, ISortMarketRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public ISortParser ParserOperation { get; set; } = new SortParser();

        public Guid OwenerUId { get; set; } = ApiGuids.Sort;

        public string Name { get; set; } = UiStrings.Text01;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ISortQuoteParmeters> dataModelList)
        {
            IList<IResponseMessage> responseMessageList = new List<IResponseMessage>();
            // An empty list gives an empty response list and sends nothing. A model that does not
            // implement ISerializer makes the cast throw InvalidCastException, which ends the loop
            // and loses the responses gathered so far.
            foreach (var dataModel in dataModelList)
            {
                var requestString = WeldalioSerialization.ToSerializer((ISerializer)dataModel);
                var datas = await dataCenter.RequestDataV4Async(StringTable.GetString766(), ServiceTypeV4.HQue, requestString);
                responseMessageList.Add(datas);
            }
            return responseMessageList;
        }
        private static ISortQuoteParmeters GetSortParmeters(ISortQuoteParmeters dataModel)
        {
            // Every field is copied as is except TradeClass, which is looked up from
            // SortField.FieldTradeClass, so SortField must not be null here.
            ISortQuoteParmeters sortQuoteParmeters  = new App.Dispatchers.SortQuoteRequest
            {
                Securities = dataModel.Securities,
                LinkCode = dataModel.LinkCode,
                BlockID = dataModel.BlockID,
                TradeClass = TradeClassHelper.GetTradeClassKey(dataModel.SortField.FieldTradeClass),
                SortField = dataModel.SortField,
                SortDirect = dataModel.SortDirect,
                SortBegin = dataModel.SortBegin,
                SortCount = dataModel.SortCount,
                Appends = dataModel.Appends
            };
            return sortQuoteParmeters;
        }

        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            SortRequestParam sortRequestParam = new SortRequestParam();

            foreach (var rp in dataModelList)
            {
                sortRequestParam.RequstModels.Add(GetSortParmeters(rp));
            }
            // All models go into one parameter object, so the returned list always holds exactly
            // one element, even when the input is empty.
            return new List<ISortRequestParam> { sortRequestParam };
        }
    }
}
