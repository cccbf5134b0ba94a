/*
 * Reports failed data responses to the APM business log. The collection overload sends each
 * response to the single-response overload.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    class DataHandlerLog
    {
        // 加日志
        public static void AddLog(string bussinessName, string method, Security security, IEnumerable<DataResponseV2> rsp2_v2)
        {
            foreach (var rsp in rsp2_v2)
            {
                AddLog(bussinessName, method, security, rsp);
            }
        }
        public static void AddLog(string bussinessName, string method, Security security, DataResponseV2 rsp)
        {
            // The request string is null when the response has no Request.
            var request = rsp.Request?.RequestString;
            // Timeout is checked first, so a response that is both timed out and bad is logged
            // only as RequestDelay, and one that is neither is not logged.
            if (rsp.IsTimeOutResponse)
            {
                APMBussinessLog.TimeKLineFaild(bussinessName, TraceCodeType.RequestDelay, method, security, TraceIDControl.instance.GetV2Ip(), request);
            }
            else if (rsp.IsBad)
            {
                APMBussinessLog.TimeKLineFaild(bussinessName, TraceCodeType.RequestEmpty, method, security, TraceIDControl.instance.GetV2Ip(), request);
            }
        }
    }
}
