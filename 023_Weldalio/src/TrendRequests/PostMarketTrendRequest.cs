/*
 * Requests the post-market trend of one security as the DataRequestBase variant owned by
 * ApiGuids.PostMarketTrend. GetTrendAsync ignores the time range and always asks with date "0".
 * RequestDataAsync builds the key=value parts for request id 264 and combines them into one
 * parameter string. It passes both that string and a request object derived from it to
 * RequestDataV2Async.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using TrendDispatch;
using DataCenter = Weldalio.Core.DataCenter;

namespace TrendRequests
{
   
    internal class PostMarketTrendRequest : DataRequestBase
    {
        internal PostMarketTrendRequest()
        {
            OwenerUId= ApiGuids.PostMarketTrend;
           
        }

        protected override async Task<DataResponseV2> GetTrendAsync(DataCenter dataCenter,Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            return await this.RequestDataAsync(dataCenter, security, "0", fields);
        }

        private async Task<DataResponseV2> RequestDataAsync(Weldalio.Core.DataCenter dataCenter, Security security, string tradeDate, IEnumerable<QuoteField> reqFields)
        {
            string str = "id=264";
            var str1 = "date=" + tradeDate;
            var str2 = string.Format("market={0}", security.Market);
            var str3 = string.Format("code={0}", security.Code);
            // Field IDs are turned into strings and appended under the datatype key with a comma
            // separator, in the order the fields are enumerated.
            var fieldIDParms = DataCenterExtension.Append("datatype", reqFields.Select(g => g.FieldID.ToString()), ",");
            // Parts are combined in the fixed order id, market, code, date, datatype.
            var reqGetPostMarketTrend = DataCenterExtension.Append(new string[] { str, str2, str3, str1, fieldIDParms });
            var requestObj = DataCenterExtension.Append(reqGetPostMarketTrend, "", null, "");
            var respon = await dataCenter.RequestDataV2Async(reqGetPostMarketTrend, requestObj);
            return respon;
        }
    }

  
}
