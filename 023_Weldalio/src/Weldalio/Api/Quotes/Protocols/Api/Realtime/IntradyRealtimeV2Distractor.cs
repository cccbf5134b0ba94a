/*
 * Requests one-off V2 intraday realtime data. GetRequestParam wraps each model that has securities
 * in its own param. GetDataAsync merges the securities and fields of all the models it is given
 * into two flat lists. It makes a single V2 request through the data center and returns a list
 * with one response message that holds every response.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Distractor;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Param;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Realtime
{
    public class IntradyRealtimeV2Distractor : IMarketRealtimeRequestDistractor
    {
        public bool IsEnable
        {
            get;
            set;
        } = true;

        public IMarketRealtimeParser ParserOperation
        {
            get;
            set;
        } = new RealtimeV2ParserOperation();

        public string Name
        {
            get;
            set;
        } = DistractorDefine.MarketV2;

        public System.Guid OwenerUId
        {
            get;
            set;
        } = ApiUidDefine.IntradayRealtime;

        /// <summary>
        /// Because the lists are merged, one request covers all models, and each security is asked
        /// for the combined fields of every model. AddRange keeps duplicates that appear in several
        /// models. The data center must be a Core.DataCenter; otherwise the as cast gives null and
        /// the call throws a NullReferenceException.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeMarketModel> dataModelList)
        {
            var result = new List<IResponseMessage>();

            var securites = new List<Security>();
            var fields = new List<QuoteField>();
            foreach (var marketModel in dataModelList)
            {
                securites.AddRange(marketModel.Securities);
                fields.AddRange(marketModel.Fields);
            }
            // The single message is created before the await. The returned list therefore has
            // exactly one entry, even for an empty model list, which still sends a request with
            // empty lists.
            var message = new ResponseMessage();
            result.Add(message);
            var responses = await (dataCenter as Core.DataCenter).RequestRealtimeV2(securites, fields);
            message.AddResponses(responses);
            return result;
        }

        public IList<IRealtimeRequestParam> GetRequestParam(IList<IRealtimeMarketModel> dataModelList)
        {
            var par = new List<IRealtimeRequestParam>();
            foreach (var markModel in dataModelList)
            {
                // Models without securities are skipped, so fewer params than models can come
                // back.
                if (markModel.Securities.Any())
                {
                    var requestModel = new RealtimeRequestParam();
                    requestModel.RequstModels.Add(markModel);
                    par.Add(requestModel);
                }
            }
            return par;
        }

    }
}
