/*
 * Subscribes to calculated realtime quote fields over V4. GetRequestModel runs the request through
 * the shared realtime builder with the V4 security rules and this class's own field filter, which
 * checks fields against CalcFields. The builder's callback resolves one calc subscribe parameter
 * object holding all securities and fields. DoSubScribe starts a V4 subscription per ISubscribeV4
 * item.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// 盘中行情计算字段
    /// </summary>
    partial class RealtimeClacSubscribeDispatcherV4 : ISubscribeRealtimeCalcFieldsDispatcher
    {
        /// <summary>
        /// 计算字段
        /// </summary>
        public IProducerConsumerCollection<QuoteField> CalcFields
        {
            // Returns the backing collection itself, so changes made through it alter which fields
            // GetRequestFields treats as supported.
            get
            {
                return this._calcFields;
            }
        }

        public int RequestInterval
        {
            get
            {
                return _requestInterval;
            }
            set
            {
                // Values below 1000 are raised to 1000, e.g. 200 becomes 1000 while 1500 stays;
                // IntervalSpan always receives the clamped value.
                _requestInterval = Math.Max(value, 1000);
                this.IntervalSpan = this._requestInterval;
            }
        }

        /// <summary>
        /// 订阅数据
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="dataModelList"></param>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            IList<DataPushJob> result = new List<DataPushJob>();
            foreach (var item in dataModelList)
            {
                if (item is ISubscribeV4 parameter)
                {
                    result.Add(dataCenter.SubscribeDataV4Async(parameter));
                }
            }

            return result;
        }

        private QuoteFieldsParam GetRequestFields(IEnumerable<QuoteField> fields)
        {
            var result = new QuoteFieldsParam();
            foreach (var item in fields)
            {
                // Each requested field lands in exactly one list: with CalcFields {A, B} and a
                // request for {A, C}, A becomes supported and C unsupported.
                if (CalcFields.Contains(item))
                {
                    result.SupportedFields.Add(item);
                }
                else
                {
                    result.UnSupportedFields.Add(item);
                }
            }
            return result;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel,
                CommonParseHelper.GetRequestSecuritiesV4Rules,
                GetRequestFields,
                (securrities, fields) =>
                {
                    // A new parameter object is resolved on every call, and one object covers
                    // every security, with no grouping by market.
                    var queryParam = DataCenterService.Current.Resolve<IRealtimeCalcSubscribeParametersV4>();
                    queryParam.Securities = securrities;
                    queryParam.Fields = fields;
                    return new List<IRealtimeQuoteParameters>() { queryParam };
                });
        }
    }
}
