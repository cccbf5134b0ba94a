/*
 * Requests realtime extended (closing) quote data over the V4 protocol. GetRequestModel applies
 * the V4 security rules and the extended field rules through ProtocolCommon. It then picks a
 * multi-security or single-security parameter type depending on how many securities remain.
 * GetDataAsync sends each parameter object through CommonParseHelper with the DDE provision
 * service type and the HqBase tag. ParserOperation lazily resolves the V4 realtime parser from the
 * current data center service.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.DataModel;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Api.Quotes.DataModel.Protocols.V4;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Core.Interfaces.DataCenter;

namespace Weldalio.Api.Quotes.Protocols
{
    internal partial class IntradyRealtimeExtV4Dispatcher : IRealtimeRequestDispatcher
    {
        /// <summary>
        /// Resolved on first read and cached for later reads. The explicit cast throws
        /// InvalidCastException if the resolved object is not an IRealtimeV4ParserOperation.
        /// </summary>
        public IRealtimeParser ParserOperation
        {
            get
            {

                if (_parserOperation == null)
                {
                    _parserOperation = (IRealtimeV4ParserOperation)DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
                }
                return _parserOperation;
            }
        }

        /// <summary>
        /// 实时收盘行情
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (IRealtimeQuoteParameters item in dataModelList)
            {
                // One parameter object can yield several response messages. AddRange flattens them
                // in order, and each query is awaited before the next one starts.
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter,ServiceTypeV4.RealtimeDataProvisionDDE,ProtocolV4TagsDefines.HqBase, item));
            }

            return result;
        }


        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            //是否要判定HqFetcher的MaxSecuritiesCount*MaxFieldsCount这个属性，因为4.0的Security和Field的格式和与3.0不同
            //Security的格式，不存在超出3.0的Security数量的情况，不需要判断去排序进行分页操作。Fields的格式，不存在现有所有Field的组合格式的长度超出3.0的Fields个数的情况，同样不去判定
            //最终MaxSecuritiesCount*MaxFieldsCount，不判定
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel,
                securritieParam => CommonParseHelper.GetRequestSecuritiesV4Rules(securritieParam),
                fieldParam => RealtimeParseHelper.GetRequestRealtimeExtFieldsV4Rules(fieldParam), (securrities, fields) =>
                {
                    var requestModels = new List<IRealtimeQuoteParameters>();


                    // For example, three securities produce a RealtimeExtMultiRequestParametersV4,
                    // while one security produces a RealtimeExtRequestParametersV4. An empty list
                    // also falls to the single-security branch. Either way exactly one parameter
                    // object is returned.
                    if (securrities.Count > 1)
                    {
                        requestModels.Add(new RealtimeExtMultiRequestParametersV4(securrities, fields));
                    }
                    else
                    {
                        requestModels.Add(new RealtimeExtRequestParametersV4(securrities, fields));
                    }
                    return requestModels;

                });
        }
    }
}
