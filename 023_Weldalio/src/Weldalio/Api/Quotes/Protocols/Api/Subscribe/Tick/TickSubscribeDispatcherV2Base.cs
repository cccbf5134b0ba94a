/*
 * Shared subscription flow for tick pushes. GetRequestModel passes the query through whole, and
 * DoSubScribe makes one push job per security through the subclass hook. ConvertToTickData turns
 * each pushed response into subscription data, but only when its full code matches the subscribed
 * security, which is converted first when NeedConvertMarket is set. Each row gets its date_time
 * turned into a DateTime and is kept only if the subclass accepts its volume class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    abstract partial class TickSubscribeDispatcherV2Base : ITickSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; }

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        /// <summary>
        /// When true, the subscribed security is converted with GetActualSecurityV2 before it is
        /// compared with a pushed response's full code.
        /// </summary>
        protected bool NeedConvertMarket { get; set; }

        protected abstract DataPushJob SubscribeTickImplement(DataCenter dataCenter, Security security, List<QuoteField> fields);

        protected abstract bool IsValidTickByVolumeClass(object volClass);

        /// <summary>
        /// No splitting or validation is done: the whole query, even with several securities,
        /// becomes one request model.
        /// </summary>
        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            var divdeTable = new DivideParamsTable<ITickQuoteParameter>();
            divdeTable.RequstModels.Add(dataModel);
            return divdeTable;
        }

        /// <summary>
        /// Jobs come back in model order, then security order within each model, one per security;
        /// a model with no securities adds none.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            var jobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                foreach (var security in dataModel.Securities)
                {
                    var job = SubscribeTickImplement(dataCenter, security, dataModel.Fields.ToList());
                    jobs.Add(job);
                }
            }
            return jobs;
        }

        public IQuoteSubscribeData ConvertToTickData(DataResponseV2 response, Security originSecurity)
        {
            var subscribeData = new TickSubScribeData();
            var items = response.AsListDictionary();
            //DataResponse不返回Security信息
            if (!response.GetExtraDic().TryGetValue(QuoteFields.full_code, out var fullCodeValue))
            {
                return subscribeData;
            }
            var security = new Security(fullCodeValue.ValueAsString());

            var compareSecurity = originSecurity;
            if (NeedConvertMarket)
            {
                compareSecurity = originSecurity.GetActualSecurityV2();
            }
            //比较 "全代码" 与 Request 的 Security查询不一致的直接返回
            if (compareSecurity != security)
            {
                // A push for another security yields empty data, which callers can skip.
                return subscribeData;
            }
            var qsdata = new QuoteSecuritySubscribeData(items.Count);

            foreach (var item in items)
            {
                // Each row's wrapped values are unwrapped into a map keyed by QuoteField, which is
                // what the volume check and the output use.
                var map = item.ToDictionary(p => (QuoteField)p.Key, p => p.Value.value);
                //很重要
                if (map.TryGetValue(QuoteFields.date_time, out var dateTOffsetObj))
                {
                    // The pushed integer time becomes Unix seconds, then a DateTime holding the
                    // UTC clock time with an unspecified Kind.
                    var timeStamp = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(dateTOffsetObj.ValueAsInt32());
                    map[QuoteFields.date_time] = DateTimeOffset.FromUnixTimeSeconds(timeStamp).DateTime;
                }

                // Rows without a volclass field are dropped, as well as rows whose volume class
                // the subclass rejects.
                if (map.TryGetValue(QuoteFields.volclass, out var volClass) && IsValidTickByVolumeClass(volClass))
                {
                    qsdata.Add(map);
                }
            }
            if (qsdata.Count > 0)
            {
                // Data is keyed by the original security, not the converted one, and added only
                // when some row survived, so an empty result has no entry.
                subscribeData.Data.Add(originSecurity, qsdata);
            }
            return subscribeData;
        }
    }
}
