/*
 * Sends a caller-built quotes request through the V2 channel unchanged, with a trace record made
 * from the same string and the account id; a missing report time becomes the current local time.
 */
using App.Text;
using Weldalio.Core.Protocols;
using System;
using System.Threading.Tasks;
namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        public static async Task<DataResponseV2> RequestQuotesV2Async(this DataCenter dataCenter,
            string clientInfo, string accountId, DateTime? reportTime = null)
        {
            reportTime ??= DateTime.Now;

            var requestInfo = CreateTraceInfo(clientInfo, accountId, reportTime, StringTable.Text64());

            var response = await dataCenter.RequestDataV2Async(clientInfo, requestInfo);

            return response;
        }
    }
}
