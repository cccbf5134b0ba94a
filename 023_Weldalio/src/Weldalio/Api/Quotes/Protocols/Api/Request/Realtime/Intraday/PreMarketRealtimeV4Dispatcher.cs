/*
 * Prepares and runs pre-market realtime quote requests over the V4 protocol. GetRequestModel turns
 * one caller parameter set into a params table: it hands ProtocolCommon the shared V4 security and
 * field rules, plus a factory that builds the request object. GetDataAsync sends each prepared
 * parameter set through the V4 query helper under the pre-market service type and gathers all
 * replies. The reply parser is resolved from the data center service on first use and kept for
 * later calls.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Intraday
{
    internal partial class PreMarketRealtimeV4Dispatcher : IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.PreMarketRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        private IRealtimeParser _parserOperation;

        public IRealtimeParser ParserOperation
        {
            get
            {
                // The ??= assignment resolves the parser only while the field is still null, so
                // later reads reuse the cached instance.
                return _parserOperation ??= DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
            }
        }

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            // Each query is awaited before the next starts, so replies keep the order of
            // dataModelList, and an empty list yields an empty result.
            foreach (var data in dataModelList)
            {
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.QuoteRealtimePreMarket, ProtocolV4TagsDefines.HqBase, data));
            }
            return result;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel,
                CommonParseHelper.GetRequestSecuritiesV4Rules,
                RealtimeParseHelper.GetRequestFieldsV4Rules,
                (securrities, fields) =>
                {
                    var list = new List<IRealtimeQuoteParameters>();
                    // The multi-codes request type is chosen only for two or more securities. For
                    // example, 3 securities give one multi-codes entry, while 1 or 0 securities
                    // give the single-security type.
                    if (securrities.Count > 1)
                    {
                        list.Add(new RealtimePreMarketMultiCodesRequestParametersV4(securrities, fields));
                    }
                    else
                    {
                        list.Add(new RealtimePreMarketRequestParametersV4(securrities, fields));
                    }
                    return list;
                });
        }
    }
}
