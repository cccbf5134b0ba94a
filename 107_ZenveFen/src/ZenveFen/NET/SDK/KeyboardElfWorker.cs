/*
 * Answers keyboard search requests. It decodes a search key and an optional market list, queries
 * DataCenter for matching securities, and returns the code, market and name of each as a
 * serialized SecurityFullList. RequestKeyboardElfData applies the market filter, and
 * ParseKeyboardElfData builds the protobuf list. Exceptions from the query are not caught here and
 * propagate to the caller of DoWork.
 */
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Common.Math;
using Weldalio.Core.Protocols;
using Quotation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// 交易精灵
    /// </summary>
    internal class KeyboardElfWorker : IWorker
    {
        public RequestType WorkerType
        {
            get
            {
                return RequestType.KeyboardElf;
            }
        }

        public async Task<QuotationResponse> DoWork(ByteString byteString)
        {
            ParseByteString.ParseKeyboardElfRequest(byteString, out var key, out var markets);
            var codeListItems = await RequestKeyboardElfData(key, markets);
            return ParseKeyboardElfData(codeListItems);
        }

        private async Task<IEnumerable<CodeListItem>> RequestKeyboardElfData(string code, IEnumerable<string> markets)
        {
            IEnumerable<CodeListItem> result = null;
            // The query uses only the key; markets are applied afterwards to the reply.
            var reply = await DataCenter.Current.RequestQuerySecuritiesV2(code);

            var data = new CodeListReplyData(reply);
            if (markets == null || !markets.Any())
            {
                result = data.data;
            }
            else
            {
                // Where is lazy, so this check runs while ParseKeyboardElfData enumerates; each
                // item's market_str must match a listed market exactly.
                result = data.data.Where(item => markets.Contains(item.market_str));
            }

            return result;
        }

        /// <summary>
        /// 解析键盘精灵数据
        /// </summary>
        /// <returns></returns>
        private QuotationResponse ParseKeyboardElfData(IEnumerable<CodeListItem> codeListItems)
        {
            var reponse = new QuotationResponse();
            var securityFullList = new SecurityFullList();
            // Items keep the order of the query reply.
            foreach (var item in codeListItems)
            {
                var full = new SecurityFullList.Types.SecurityFull();
                full.Security = new Base.Security()
                {
                    Code = item.code,
                    Market = item.market_str
                };
                full.Name = item.name;

                securityFullList.List.Add(full);
            }
            reponse.ResponseData = securityFullList.ToByteString();
            return reponse;
        }
    }
}
