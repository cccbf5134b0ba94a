/*
 * Runs a security search by keyword. SearchSecuritiesAsync sends either a market-filtered or an
 * unfiltered query through DataCenter.Current. It then parses a good text reply into
 * SecuritySearchItem entries, or returns a response that carries only an error code and message.
 * The reply is read as one security per newline-separated line, with fields separated by '|'.
 * SearchSecuritiesParameters and SearchSecuritiesResponse are the plain input and output carriers
 * for this flow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;


namespace Weldalio.Api.Quotes.Protocols.Api.Request.SearchSecurities
{
    internal class SearchSecuritiesExtention
    {
        internal static async Task<ISearchSecuritiesResponse> SearchSecuritiesAsync(ISearchSecuritiesParameters parameters)
        {
            //获取query_securities返回
            Core.Protocols.DataResponseV2 serverResponse;

            // A null or empty Markets collection means no market filter, so the plain keyword
            // query is sent instead.
            if (parameters.Markets != null && parameters.Markets.Count > 0)
            {
                // Each market is reduced to its two-letter flag, and the HashSet drops repeats, so
                // flags "US", "US", "HK" are sent as "US,HK".
                var marketParameters = string.Join(",", parameters.Markets.Select(x => MainMarketFlag(x)).ToHashSet());
                serverResponse = await DataCenter.Current.RequestQuerySecuritiesWithMarketV2(parameters.Keyword, marketParameters);
            }
            else
            {
                serverResponse = await DataCenter.Current.RequestQuerySecuritiesV2(parameters.Keyword);
            }

            //转换成 Item
            if (serverResponse?.IsBad == false)
            {
                return ConvertToResponse(serverResponse);
            }
            else if (serverResponse?.IsTimeOutResponse ?? false)
            {
                return new SearchSecuritiesResponse
                {
                    ErrorCode = BussinessResponseCode.TimeOut,
                    ErrorMsg = "Time Out"
                };
            }
            else if (serverResponse?.IsBad ?? false)
            {
                return new SearchSecuritiesResponse
                {
                    ErrorCode = BussinessResponseCode.EmptyServerResponse,
                    ErrorMsg = "Empty Response"
                };
            }
            // Reached only when serverResponse is null, because a non-null response always matches
            // either the first or the third branch.
            return new SearchSecuritiesResponse
            {
                ErrorCode = BussinessResponseCode.UnknowError,
                ErrorMsg = "Unknow Error"
            };
        }

        /// <summary>
        /// Each non-empty line is split on '|' with empty fields removed. Fields 0, 1 and 2 are the
        /// code, name and market, and an optional field 3 is the display code. A line "A|B|M"
        /// yields code A, name B and a display code taken from the parsed security's Code.
        /// </summary>
        private static SearchSecuritiesResponse ConvertToResponse(Core.Protocols.DataResponseV2 serverResponse)
        {
            var replyDataStr = serverResponse.AsString();

            var responseStrList = replyDataStr.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Where(str => !string.IsNullOrEmpty(str));

            // Count() runs the lazy query once only to size the list, and the foreach below runs
            // it again.
            var result = new List<ISecuritySearchItem>(responseStrList.Count());

            foreach (var responseStr in responseStrList)
            {
                if (responseStr.Length == 0)
                {
                    continue;
                }

                var strArr = responseStr.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
                // Lines with fewer than three fields are skipped, so TotalCount counts only the
                // lines that parsed.
                if (strArr.Length < 3)
                {
                    continue;
                }

                var security = Security.FromString(Market.Parse(strArr[2]), strArr[0]);
                var name = strArr[1];
                var displayCode = strArr.Length > 3 ? strArr[3] : security.Code.ToString();
                var item = new SecuritySearchItem(security, name, displayCode);
                result.Add(item);
            }


            var reply = new SearchSecuritiesResponse(result);
            return reply;
        }

        /// <summary>
        /// Expects a four-character market string and returns its middle two characters
        /// upper-cased, so "abcd" gives "BC". Any other length is logged and yields an empty
        /// string.
        /// </summary>
        private static string MainMarketFlag(Market market)
        {
            var marketStr = market.ToString();
            if (marketStr.Length != 4)
            {
                Weldalio.Core.Protocols.Logger.Error("SearchSecuritiesAsync market string is error." + marketStr, true);
                return string.Empty;
            }

            return marketStr.Substring(1, 2).ToUpper();
        }
    }

    internal class SearchSecuritiesParameters : ISearchSecuritiesParameters
    {
        public SearchSecuritiesParameters(string keyword, int limit)
        {
            Keyword = keyword;
            Limit = limit;
        }

        public string Keyword { get; internal set; }
        public IReadOnlyCollection<Market> Markets { get; set; }
        public int Limit { get; internal set; }
    }

    internal class SearchSecuritiesResponse : ISearchSecuritiesResponse
    {
        /// <summary>
        /// Leaves an empty list, a zero TotalCount and the Successful code, so the error paths only
        /// need to set ErrorCode and ErrorMsg.
        /// </summary>
        public SearchSecuritiesResponse() { }

        public SearchSecuritiesResponse(List<ISecuritySearchItem> searchList)
        {
            Securities = searchList;
            // TotalCount is fixed here, so assigning Securities later does not update it.
            TotalCount = searchList.Count;
        }

        public IReadOnlyList<ISecuritySearchItem> Securities { get; set; } = new List<ISecuritySearchItem>();
        public int TotalCount { get; set; }
        public BussinessResponseCode ErrorCode { get; set; } = BussinessResponseCode.Successful;
        public string ErrorMsg { get; set; } = string.Empty;

    }

    internal class SecuritySearchItem : ISecuritySearchItem
    {
        public SecuritySearchItem(Security security, string name, string displayCode)
        {
            Security = security;
            Name = name;
            DisplayCode = displayCode;
        }

        public Security Security { get; set; }
        public string Name { get; set; }
        public string DisplayCode { get; set; }
    }
}
