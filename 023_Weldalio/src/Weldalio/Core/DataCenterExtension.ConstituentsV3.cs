/*
 * Sends a caller-built request string through the data center's V3 channel, with a trace record
 * made from the same string, the account id and a report time that defaults to the current local
 * time.
 */
using App.Text;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Threading.Tasks;
namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        [ExcluedFromCodeCoverage]
        public static async Task<DataResponseV3> RequestConstituentsV3Async(this DataCenter dataCenter, 
            string clientInfo, string accountId, DateTime? reportTime = null)
        {
            reportTime ??= DateTime.Now;

            var requestInfo = CreateTraceInfo(clientInfo, accountId, reportTime, StringTable.Text64());

            var response = await dataCenter.RequestDataV3Async(clientInfo, requestInfo);

            return response;
        }
    }
}
