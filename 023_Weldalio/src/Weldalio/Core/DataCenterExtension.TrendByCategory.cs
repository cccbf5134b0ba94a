/*
 * Builds a V2 trend request for one security, naming a server and a category, and sends it with a
 * trace record keyed to the user id. Market and code are formatted into templates, and the field
 * names are wrapped as a list. Server and category are appended directly to their prefixes, and
 * the segments are joined in a fixed order.
 */
using App.Text;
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
        public static async Task<DataResponseV2> RequestTrendV2Async(this DataCenter dataCenter,
            Security security, string serverName, string category, IEnumerable<QuoteField> fields, string userId, DateTime? reportTime = null)
        {

            // The security is checked before the report time is defaulted, so a null or bad
            // security returns an empty response before anything is built.
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            reportTime ??= DateTime.Now;

            var reqTransactionId = StringTable.CachedString1141();
            var marketStr = string.Format(StringTable.GetString437(), security.Market);
            var securityStr = string.Format(StringTable.GetString793(), security.Code);
            var fieldStr = JoinWrapped(StringTable.GetString439(), fields.Select(f => f.name), StringTable.Text345());
            var serverId = StringTable.GetString807() + serverName;
            var categoryStr = StringTable.GetString808() + category;

            var requestParam = JoinAll(new string[] { reqTransactionId, marketStr, securityStr, fieldStr, serverId, categoryStr });
            var requestInfo = CreateTraceInfo(requestParam, userId, reportTime, StringTable.Text64());
            var response = await dataCenter.RequestDataV2Async(requestParam, requestInfo);

            return response;
        }
    }
}
