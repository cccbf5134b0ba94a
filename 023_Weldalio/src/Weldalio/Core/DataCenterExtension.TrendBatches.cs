/*
 * Fans one security's trend request out into parallel calls, one per request info built from the
 * fields for the secondary source. Each call goes through RequestTrendV2 with its request_id as
 * the transaction id.
 */
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Extension;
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
        public static async Task<IEnumerable<DataResponseV2>> RequestTrendsV2Async(this DataCenter dataCenter,
            Security security, string serverName, IEnumerable<QuoteField> fields, string userId, DateTime? reportTime = null)
        {
            reportTime ??= DateTime.Now;

            // A null or bad security yields an empty list, and no calls are made.
            if (Security.IsNullOrBad(security))
            {
                return new List<DataResponseV2>();
            }

            var fieldsqoutblield = BuildRequestInfos(fields, DataSourceKind.Secondary);
            List<Task<DataResponseV2>> taskArray = new List<Task<DataResponseV2>>();
            foreach (var item in fieldsqoutblield)
            {
                taskArray.Add(RequestTrendV2(dataCenter, item.request_id, security, serverName, fields, true, userId, reportTime));
            }
            // WhenAll keeps the results in the order the request infos were produced; if any call
            // faults, the await rethrows and no results are returned.
            var result = await Task.WhenAll(taskArray.ToArray());

            return result;
        }
    }
}
