/*
 * Requests the pre-market trend of one security as the DataRequestBase variant owned by
 * ApiGuids.PreMarketTrend, using request id 263 and date "0" whatever the time range. Unlike the
 * post-market request, the security is first replaced by the result of
 * DataCenterExtension.GetActualSecurityV2. The market and code that are sent come from that
 * returned security.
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
    
    internal class PreMarketTrendRequest : DataRequestBase
    {
        internal PreMarketTrendRequest()
        {
            OwenerUId= ApiGuids.PreMarketTrend;
        } 
        protected override async Task<DataResponseV2> GetTrendAsync(DataCenter dataCenter,Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            var sec = Weldalio.Core.DataCenterExtension.GetActualSecurityV2(security);
            return await this.RequestDataAsync(dataCenter, sec, "0", fields);
        }
        private async Task<DataResponseV2> RequestDataAsync(Weldalio.Core.DataCenter dataCenter, Security security, string tradeDate, IEnumerable<QuoteField> reqFields)
        {
            string str = "id=263";
            var str1 = "date=" + tradeDate;
            var str2 = string.Format("market={0}", security.Market);
            var str3 = string.Format("code={0}", security.Code);
            var fieldIDParms = DataCenterExtension.Append("datatype", reqFields.Select(g => g.FieldID.ToString()), ",");
            // The five parts go out in the fixed order id, market, code, date, datatype. The same
            // combined string is passed directly and is also used as the source of the request
            // object.
            var reqGetPostMarketTrend =DataCenterExtension.Append(new string[]{ str, str2, str3, str1, fieldIDParms });
            var requestObj = DataCenterExtension.Append(reqGetPostMarketTrend, "",null,"");
            var respon = await dataCenter.RequestDataV2Async(reqGetPostMarketTrend, requestObj);
            return respon;

        }
    }

   
}
