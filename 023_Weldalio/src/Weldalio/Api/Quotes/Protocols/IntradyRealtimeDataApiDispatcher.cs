/*
 * Serves realtime quote requests through the data API rather than a market protocol.
 * GetRequestModel first splits a request with ProtocolCommon, keeping only DataApiField fields and
 * every security, into one RealtimeQuoteParameters. GetDataAsync then merges all such models into
 * a single specific-data query on the data center's accessor, sent with a Source-Id header. The
 * whole answer comes back as one DataApiResponseMessage. The parser and accessor are looked up on
 * DataCenterService.Current at each access, so that service must be set up before either is read.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols
{
    internal partial class IntradyRealtimeDataApiDispatcher : IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.DataApi;

        /// <summary>
        /// Resolved on every read, not cached, so it follows whatever the data center registers at
        /// the time.
        /// </summary>
        public IRealtimeParser ParserOperation => DataCenterService.Current.Resolve<Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Hq.IRealtimeDataApiParserOperation>();

        internal IDataAccessor DataAccessor => DataCenterService.Current.DataAccessor;

        /// <summary>
        /// Batches every model in the list into one query, so the list always yields exactly one
        /// response message, even when it is empty.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            var securites = new List<Security>();
            var indexIds = new List<string>();
            foreach (var item in dataModelList)
            {
                securites.AddRange(item.Securities);

                // Each field is read as a DataApiField for its IndexId, which relies on
                // GetRequestFields having filtered out every other field type.
                indexIds.AddRange(item.Fields.Select(c => (c as DataApiField).IndexId));
            }
            // The message is added to the result before it is filled, so the same instance carries
            // the response attached below.
            var message = new ResponseMessage();
            result.Add(message);
            // 请求Api模式数据
            var sourceIdDic = new Dictionary<string, string> { { "Source-Id", DataCenterService.Current.SourceId } };
            var codeSelector = DataAccessor.ParameterFactory.Builders.CreateSpecificCodeSelectors()
                                    .IncludeCodes(securites)
                                    .Build();
            // Builds one index parameter per collected id; a field repeated across models gives
            // repeated indexes, since nothing removes duplicates.
            var specificIndexes = indexIds.Select(item => DataAccessor.ParameterFactory.Builders.CreateSpecificIndexes().Build(item)).ToList();
            var specificParam = DataAccessor.ParameterFactory.TelsatixBuilders.CreateSpecificParameters(codeSelector, specificIndexes, null, null, null);

            var specificData = await DataAccessor.QueryTelsatixSpecificDataAsync(specificParam, null, sourceIdDic);
            message.AddResponses(new List<IResponse>
            {
                new DataApiResponseMessage
                {
                    // A null query result gives a response whose DataApiResponse is null instead
                    // of a missing response.
                    DataApiResponse = specificData?.Value
                }

            });
            return result;
        }

        /// <summary>
        /// Sorts fields by type: DataApiField instances are supported here and all others are left
        /// for other dispatchers.
        /// </summary>
        public static QuoteFieldsParam GetRequestFields(IEnumerable<QuoteField> fields)
        {
            var requestParams = new QuoteFieldsParam();
            foreach (var item in fields)
            {
                if (item is DataApiField)
                {
                    requestParams.SupportedFields.Add(item);
                }
                else
                {
                    requestParams.UnSupportedFields.Add(item);
                }
            }
            return requestParams;
        }


        /// <summary>
        /// Every security is accepted, so the security filter never splits a request.
        /// </summary>
        internal static SecuritiesParam GetRequestSecurities(IEnumerable<Security> securities)
        {
            var requestParams = new SecuritiesParam();
            requestParams.SupportedSecurities.AddRange(securities);
            return requestParams;
        }

        /// <summary>
        /// Combines the security and field filters and wraps the supported part in one
        /// RealtimeQuoteParameters.
        /// </summary>
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, GetRequestSecurities, GetRequestFields, (securrities, fields) =>
              {
                  var single = new List<IRealtimeQuoteParameters>();
                  single.Add(new RealtimeQuoteParameters
                  {
                      Securities = securrities,
                      Fields = fields
                  });
                  return single;

              });
        }
    }
}
