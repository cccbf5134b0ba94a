/*
 * Stubs a quote service: every RequestData call ignores its arguments and completes with a newly
 * constructed RequestCallBackData made on a thread-pool task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public class TestService : QuotaServiceServer
    {
        public override async Task<RequestCallBackData> RequestData(short subType, short operCode, int options, short period, Dictionary<string, string> data)
        {
            return await Task.Run(() =>
            {
                return new RequestCallBackData();
            });
        }
    }
}
