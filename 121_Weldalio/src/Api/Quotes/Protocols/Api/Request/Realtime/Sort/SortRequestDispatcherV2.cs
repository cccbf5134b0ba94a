/*
 * Serves version-2 sort requests. GetRequestParam copies every incoming model into one
 * SortRequestParam. GetDataAsync sends one data-center request per model, chosen by which input is
 * set: a usable block id first, then a valid link code, then a non-empty security list. Requests
 * are awaited one after another, and the result holds one ResponseMessage per model, in input
 * order, for SortParserOperationV2 to read.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System.Diagnostics.Metrics;


namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Sort
{
    internal class SortRequestDispatcherV2 : ISortMarketRequestDispatcher
    {
        public Guid OwenerUId { get; set; } = ApiGuids.Sort;

        public string Name { get; set; } = DispatcherDefine.MarketV2;

        public bool IsEnable { get; set; } = true;

        public ISortParser ParserOperation { get; set; } = new SortParserOperationV2();


        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            foreach (var requestParam in dataModelList)
            {
                // The message is added before any request, so a model with unusable parameters
                // still keeps its place in the result as an empty message.
                ResponseMessage message = new ResponseMessage();
                result.Add(message);
                if (requestParam.BlockID != null && !requestParam.BlockID.IsBad)
                {
                    // dataCenter must be a Core.DataCenter; otherwise the as cast gives null and
                    // this call throws.
                    var dcResponse = await (dataCenter as Core.DataCenter).RequestSortedCollectionV2(
                        requestParam.BlockID.id,
                        new SortArgs(
                            requestParam.SortBegin,
                            requestParam.SortCount,
                            requestParam.SortDirect,
                            requestParam.SortField));
                    message.Body.DataResponses.Add(dcResponse);
                }
                else if (!Security.IsNullOrBad(requestParam.LinkCode))
                {
                    // This call takes SortField before SortDirect, the reverse of the SortArgs
                    // order, so keep the argument order when editing.
                    var dcResponse = await (dataCenter as Core.DataCenter).RequestRelatedSecuritiesV2(
                        requestParam.LinkCode,
                        requestParam.SortBegin,
                        requestParam.SortCount,
                        requestParam.SortField,
                        requestParam.SortDirect);
                    message.Body.DataResponses.Add(dcResponse);
                }
                else if (requestParam.Securities != null && requestParam.Securities.Any())
                {
                    var dcResponses = await (dataCenter as Core.DataCenter).RequestSortedSecuritiesV2(
                        requestParam.Securities,
                        new SortArgs(
                            requestParam.SortBegin,
                            requestParam.SortCount,
                            requestParam.SortDirect,
                            requestParam.SortField));
                    // The security-list request returns a collection of responses, and all of them
                    // are added to this one message.
                    message.AddResponses(dcResponses);
                }
                else
                {
                    // No request is sent here, and the empty message stays in the result.
                    Logger.Error($"Sort V2: Parameters is error!");
                }

            }
            return result;
        }


        /// <summary>
        /// Copies a model field by field, deriving TradeClass from the trade class key of the sort
        /// field.
        /// </summary>
        private static ISortQuoteParmeters CreateSingleModel(ISortQuoteParmeters source)
        {
            return new Weldalio.Api.Quotes.Protocols.DataModel.Sort.SortRequestModel()
            {
                Securities = source.Securities,
                BlockID = source.BlockID,
                LinkCode = source.LinkCode,
                TradeClass = TradeClassHelper.GetTradeClassKey(source.SortField.FieldTradeClass),
                SortField = source.SortField,
                SortDirect = source.SortDirect,
                SortBegin = source.SortBegin,
                SortCount = source.SortCount,
                Appends = source.Appends
            };
        }

        /// <summary>
        /// Every model goes into RequstModels and UnRequstModels stays empty; the list holds a
        /// single SortRequestParam, even for empty input.
        /// </summary>
        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            SortRequestParam sortRequestParam = new SortRequestParam();
            foreach (var model in dataModelList)
            {
                sortRequestParam.RequstModels.Add(CreateSingleModel(model));
            }
            return new List<ISortRequestParam> { sortRequestParam };
        }

    }
}
