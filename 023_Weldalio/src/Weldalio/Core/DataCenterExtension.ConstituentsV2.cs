/*
 * Builds a constituents request for one market and a set of codes, sends it through the data
 * center's V2 channel, and attaches the market to the response. Each part of the request string is
 * built separately and then joined in a fixed order. The same string also feeds the trace record.
 */
using App.Text;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        [ExcluedFromCodeCoverage]
        public static async Task<DataResponseV2> RequestConstituentsV2Async(this DataCenter dataCenter, 
            Market market,
            IEnumerable<Code> codeArr, 
            IEnumerable<string> fieldNames, 
            IEnumerable<string> extraFieldNames,
            IEnumerable<string> tailFieldNames,
            string accountId, 
            DateTime? reportTime = null)
        {
            // A null or bad market, or an empty code sequence, returns an empty response without
            // contacting the data center.
            if (Market.IsNullOrBad(market) || !codeArr.Any())
            {
                return new DataResponseV2();
            }

            reportTime ??= DateTime.Now;

            var transactionIdIntro = StringTable.CachedString1142();
            var marketIntro = JoinPair(StringTable.Text81(), market.ToString());
            var codeIntro = JoinWrapped(StringTable.GetString444(), codeArr.Select(c => c.ToString()), StringTable.Text345());
            var fieldIntro = JoinWrapped(StringTable.CachedString1147(), fieldNames, StringTable.Text345());
            var extraFieldIntro = JoinWrapped(StringTable.CachedString942(), extraFieldNames, StringTable.Text345());
            var tailFieldIntro = JoinWrapped(StringTable.Text363(), tailFieldNames, StringTable.Text345());

            // The segment order fixes the layout of the request string: transaction id, market,
            // codes, then the three field lists.
            var requestParam = JoinAll(new string[] { transactionIdIntro, marketIntro, codeIntro, fieldIntro, extraFieldIntro, tailFieldIntro });

            var requestInfo = CreateTraceInfo(requestParam, accountId, reportTime, StringTable.Text64());

            var response = await dataCenter.RequestDataV2Async(requestParam, requestInfo);
            response.requestInfo = market;

            return response;
        }
    }
}
