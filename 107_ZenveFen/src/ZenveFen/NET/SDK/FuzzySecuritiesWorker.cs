/*
 * Looks up securities that match a set of code keywords and returns them as a serialized
 * FuzzySecuritiesResponse. DoWork decodes the keywords. RequestFuzzySecuritiesData asks DataCenter
 * for matches and turns the reply into Weldalio securities. ParseFuzzySecuritiesData then copies
 * each market and code pair into the protobuf list. A failed lookup is logged and becomes an empty
 * list in the reply.
 */
using Base;
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Quotation;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// 模糊匹配股票
    /// </summary>
    /// <remarks>
    /// 对 <see cref="FuzzySecuritiesWorker"/> 来说, <see cref="Weldalio.Core.Protocols.DataRequest"/> 中需要设置关键字 <see cref="Weldalio.Core.collection_profile.SetFilterKeys(System.Collections.Generic.IEnumerable{string})"/>. 
    /// 对返回的 <see cref="Weldalio.Core.Protocols.DataResponse"/> 的 <see cref="Weldalio.Core.Protocols.DataResponse.reply_data"/> 为 <see cref="Weldalio.Core.SearchLikeSecurityReplyData"/>.
    /// </remarks>
    internal class FuzzySecuritiesWorker : IWorker
    {
        public RequestType WorkerType
        {
            get
            {
                return RequestType.FuzzySecurities;
            }
        }

        public async Task<QuotationResponse> DoWork(ByteString byteString)
        {
            // The parser's return value is ignored, so codes is passed on as the parser left it.
            ParseByteString.ParseFuzzySecuritiesRequest(byteString, out var codes);
            var securities = await RequestFuzzySecuritiesData(codes);
            return ParseFuzzySecuritiesData(securities);
        }

        private async Task<IEnumerable<Weldalio.Core.Security>> RequestFuzzySecuritiesData(IEnumerable<string> codes)
        {
            IEnumerable<Weldalio.Core.Security> result = null;
            try
            {
                var response = await DataCenter.Current.RequestFuzzySecurityV2(codes);
                var data = new Weldalio.Core.SearchLikeSecurityReplyData(response);
                result = data.securities;
                
            }
            catch(System.Exception e)
            {
                // Any exception from the request or from reading the reply leaves result null
                // instead of propagating; ParseFuzzySecuritiesData turns that null into an empty
                // response.
                Logger.Error("交易模糊匹配股票数据异常，Message: " + e.ToString(), true);
            }

            return result;
        }

        /// <summary>
        /// 解析模糊匹配股票数据
        /// </summary>
        /// <returns></returns>
        private QuotationResponse ParseFuzzySecuritiesData(IEnumerable<Weldalio.Core.Security> securities)
        {
            var reponse = new QuotationResponse();
            var data = new FuzzySecuritiesResponse();

            // Null means the lookup failed; an empty but valid payload is still sent, so the
            // caller always has something to decode.
            if (securities == null)
            {
                reponse.ResponseData = data.ToByteString();
                return reponse;
            }
            
            foreach (var security in securities)
            {
                // Entries without a code or a market are dropped, because Base.Security needs
                // both.
                if (security.Code == null || security.Market == null)
                    continue;

                var s = new Base.Security();
                s.Code = security.Code.ToString();
                s.Market = security.Market.ToString();
                data.Securities.Add(s);
            }
            reponse.ResponseData = data.ToByteString();
            return reponse;
        }
    }
}
