/*
 * Dispatches sort-quote requests over the V4 protocol. GetRequestParam copies each incoming
 * parameter model into a SortRequestParametersV4 and packs them all into a single
 * SortRequestParam. GetDataAsync serializes each model and sends it through the data center under
 * the HqExt tag and the SortQuote service type. The properties at the end identify the dispatcher
 * and supply SortParserOperationV4 to parse replies.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.Sort;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using ISecuritiesHolder = Weldalio.Core.Interfaces.Model.ISecuritiesHolder;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Sort
{
    internal class SortRequestDispatcherV4 : ISortMarketRequestDispatcher
    {
        #region DataDispatcher实现

        public  async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            // Each request is awaited before the next one starts, so requests are sent one after
            // another and responses come back in the order of dataModelList. An empty list yields
            // an empty result.
            foreach (ISortQuoteParmeters data in dataModelList)
            {
                string serilizeData = data.ToSerializer();
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqExt,
                    ServiceTypeV4.SortQuote,
                    serilizeData));
            }

            return result;
        }

        /// <summary>
        /// The source must also implement ISecuritiesHolder and ISort, or the casts throw
        /// InvalidCastException. TradeClass is derived from the sort field's trade class rather
        /// than copied from the source.
        /// </summary>
        private static ISortQuoteParmeters CreateSingleModel(ISortQuoteParmeters source)
        {
            return new SortRequestParametersV4
            {
                Securities = ((ISecuritiesHolder)source).Securities,
                LinkCode = source.LinkCode,
                BlockID = source.BlockID,
                TradeClass = source.SortField.FieldTradeClass.GetTradeClassKey(),
                SortField = ((ISort)source).SortField,
                SortDirect = ((ISort)source).SortDirect,
                SortBegin = ((ISort)source).SortBegin,
                SortCount = ((ISort)source).SortCount,
                Appends = source.Appends
            };
        }
        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            SortRequestParam sortRequestParam = new SortRequestParam();
            foreach (ISortQuoteParmeters sortQuoteParmeters in dataModelList)
            {
                sortRequestParam.RequstModels.Add(CreateSingleModel(sortQuoteParmeters));
            }

            // The result is always a one-element list, however many models came in.
            return new List<ISortRequestParam> { sortRequestParam };
        }
        #endregion
        #region DispatcherInfo

        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// By default the dispatcher is enabled and tagged with the sort GUID and the MarketV4
        /// name. All of these properties are settable.
        /// </summary>
        public ISortParser ParserOperation { get; set; } = new SortParserOperationV4();

        public Guid OwenerUId { get; set; }= ApiGuids.Sort;

        public string Name { get; set; } = DispatcherDefine.MarketV4;

        #endregion
    }
}
