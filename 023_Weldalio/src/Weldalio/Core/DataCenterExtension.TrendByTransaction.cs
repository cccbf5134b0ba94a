/*
 * Builds a V2 trend request for one security under a caller-chosen transaction id and sends it
 * with a trace record keyed to the user id. For transaction 207 with adjustLatestForFeature set,
 * the field list is widened before it is written into the request. The server segment follows the
 * market and code, and the field list comes last.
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
        public static async Task<DataResponseV2> RequestTrendV2(this DataCenter dataCenter, int transactionId,
            Security security, string serverName, IEnumerable<QuoteField> fields, bool adjustLatestForFeature, string userId, DateTime? reportTime = null)
        {
            reportTime ??= DateTime.Now;

            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            // ToList makes a local copy, so fields added below never change the caller's sequence.
            var fieldList = fields.ToList();

            // Example: a list [x] becomes [x, latest, date_time]; if latest is already present,
            // only date_time is appended, and neither is added twice.
            if (transactionId == 207 && adjustLatestForFeature)
            {
                if (fieldList.IndexOf(QuoteFields.latest) < 0)
                {
                    fieldList.Add(QuoteFields.latest);
                }
                if (fieldList.IndexOf(QuoteFields.date_time) < 0)
                {
                    fieldList.Add(QuoteFields.date_time);
                }
            }

            var reqTransactionId = string.Format(StringTable.GetString452(), transactionId);
            var serverId = StringTable.CachedString1135() + serverName;
            var marketStr = string.Format(StringTable.GetString437(), security.Market);
            var securityStr = string.Format(StringTable.GetString793(), security.Code);
            var fieldStr = JoinWrapped(StringTable.GetString439(), fieldList.Select(f => f.name), StringTable.Text345());

            var requestParam = JoinAll(new string[] { reqTransactionId, marketStr, securityStr, serverId, fieldStr });
            var requestInfo = CreateTraceInfo(requestParam, userId, reportTime, StringTable.Text64());
            var response = await dataCenter.RequestDataV2Async(requestParam, requestInfo);

            return response;
        }
    }
}
