/*
 * Fetches the industry each security belongs to, for realtime requests whose normal data carries
 * no industry. GetRequestModel groups the securities into one SecurityLists and splits the
 * requested fields against the industry-only field list through QuoteParamsHelper, producing
 * RealtimeQuoteParameters. GetDataAsync then issues one industry-name request per parameter set
 * and gathers every reply into a single ResponseMessage.
 */
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Snapshots
{
    internal class RealtimeIndustryDispatcher : IRealtimeRequestDispatcher, IRealtimeDivideParameters, IDivideParamters<IRealtimeQuoteParameters>
    {
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// Holds the industry field alone, which ToQuoteFieldLists passes to SplitQuoteFields as
        /// the list to split requested fields against.
        /// </summary>
        static List<QuoteField> _fields = new() { QuoteFields.industry };

        /// <summary>
        /// 初始化请求 quote 数据中心的所有者的UID
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.IntradayRealtime;

        public string Name { get; set; } = UiStrings.Text08;

        public IRealtimeParser ParserOperation { get; } = new DataV2RealtimeParser();

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            // The same totalMessage is added to result once per input parameter set, so the counts
            // match and every entry carries all responses. An empty input returns an empty list.
            var result = new List<IResponseMessage>();
            var totalMessage = new ResponseMessage();
            List<IResponse> responses = new List<IResponse>();
            foreach (var data in dataModelList)
            {
                var realtimeType = dataCenter as DataCenter;

                //实时类型不包括 行业的数据 现在做特殊 兼容处理 获得 行业数据
                var realtimeResultDic = await realtimeType.RequestBelongIndustryNameV2(data.Securities, StringTable.Text64());
                responses.Add(realtimeResultDic);
                result.Add(totalMessage);
            }
            //每一个“Hq_IntradayRealtime”请求应该返回相同请求数多个DataResponseType
            totalMessage.AddResponses(responses);

            // The responses are attached after the loop, so the shared message holds every reply
            // before the list is returned.
            return result;
        }

        public static QuoteFieldLists ToQuoteFieldLists(IEnumerable<QuoteField> fields)
        {
            return SubscriptionUtils.SplitQuoteFields(fields, _fields);
        }
        internal static SecurityLists ToGroupSecurities(IEnumerable<Security> securities)
        {
            // Every security goes into one SecurityLists, in input order.
            var lists = new SecurityLists();
            lists.Securities.AddRange(securities);
            return lists;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            // The factory builds a RealtimeQuoteParameters from each securities and fields pair
            // that the helper hands it.
            return QuoteParamsHelper.GetRealtimeParams(dataModel, ToGroupSecurities, ToQuoteFieldLists, (s, f) => new List<IRealtimeQuoteParameters> { new RealtimeQuoteParameters { Securities = s, Fields = f } });
        }
    }
}
