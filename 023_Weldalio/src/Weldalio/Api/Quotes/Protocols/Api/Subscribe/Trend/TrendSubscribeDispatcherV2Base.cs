/*
 * Holds the shared flow of the V2 trend dispatchers. DoSubScribe asks the subclass for one push
 * job per security, and a subclass's push handler calls ConvertToTrendData to filter and convert
 * each server push. The default GetRequestModel forwards the request unchanged. NeedConvertMarket,
 * set by the subclass constructor, decides whether the original security is normalized before it
 * is compared with the code in a push, so it must match how the subclass subscribed.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    /// <summary>
    /// 趋势类别实现；
    /// </summary>
    internal abstract partial class TrendSubscribeDispatcherV2Base : ITrendSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; }

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        /// <summary>
        /// This must match what the subclass subscribes with. The pre-market subclass subscribes
        /// with the normalized code and sets it to true, while intraday and post-market set it to
        /// false.
        /// </summary>
        protected bool NeedConvertMarket { get; set; }

        public virtual IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            List<DataPushJob> pushJobs = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                // Fields are materialized once per model and shared by every security's
                // subscription in that model.
                var fields = dataModel.Fields.ToList(); // V2转换为List；
                var securities = dataModel.Securities.ToList();
                foreach (var security in securities)
                {
                    // Each security in each model gives one job. For example, two models of three
                    // securities each give six jobs.
                    var pushJob = SubscribeTrendV2Implement(dataCenter, security, fields);
                    pushJobs.Add(pushJob);
                }
            }

            return pushJobs;
        }

        /// <summary>
        /// 区分不同的市场，实现不同的订阅接口；
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        protected abstract DataPushJob SubscribeTrendV2Implement(DataCenter dataCenter, Security security, List<QuoteField> fields);

        /// <summary>
        /// By default nothing is split or marked unsupported, and the caller's model is requested
        /// as is.
        /// </summary>
        public virtual IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var table = new DivideParamsTable<ITrendQuotePamameters>();
            table.RequstModels.Add(dataModel);
            return table;
        }

        /// <summary>
        /// 将【DataResponseV2】转换为业务类型【IQuoteSubscribeData】；
        /// </summary>
        /// <param name="response">服务端推送的数据；</param>
        /// <param name="originSecurity">最初的标的，因为涉及规范化，需要使用原始代码过滤数据；</param>
        /// <returns>趋势订阅数据；</returns>
        public IQuoteSubscribeData ConvertToTrendData(DataResponseV2 response, Security originSecurity)
        {
            var result = new TrendSubScribeData();
            // Each list entry is one data point's field dictionary, converted in the loop below.
            var sequence = response.AsListDictionary();

            // A push without full_code in its extra dictionary yields a result with no entry at
            // all, which the intraday subclass then drops.
            if (!response.GetExtraDic().TryGetValue(QuoteFields.full_code, out FieldValue searchValue))
                return result; // 如果请求的是一个错误的标的，不执行后续操作；
            var serverCode = new Security(searchValue.ValueAsString());
         
            var equal = originSecurity;
            // With normalization on, the original code is converted the same way as at subscribe
            // time, so a push carrying the normalized code still matches. A push for any other
            // security returns an empty result.
            if (NeedConvertMarket) equal = equal.GetActualSecurityV2();
            if (equal != serverCode)
                return result;

            var itemsData = new QuoteSecuritySubscribeData(sequence.Count); // 预先指定容量；
            foreach (var seed in sequence)
            {
                // Each entry is flattened to a field-to-raw-value map by casting keys to
                // QuoteField and unwrapping each value.
                var seedNew = seed.ToDictionary(p => (QuoteField)p.Key, p => p.Value.value);

                if (seedNew.TryGetValue(QuoteFields.date_time, out object dateTimeValue)) // 优化点1：【采用yyyyMMddHHmm->PosixTime】
                {
                    // The integer time is turned into Unix seconds by GarvitiaToUnixTimestamp and
                    // then into a DateTime. That DateTime shows UTC clock time and has an
                    // Unspecified Kind.
                    var time = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(dateTimeValue.ValueAsInt32());
                    seedNew[QuoteFields.date_time] = System.DateTimeOffset.FromUnixTimeSeconds(time).DateTime;
                }

                itemsData.Add(seedNew);
            }

            // Data is keyed by the caller's original security, not the server code, which is what
            // the intraday subclass's ContainsKey check relies on.
            result.Data.Add(originSecurity, itemsData);
            return result;
        }
    }
}
