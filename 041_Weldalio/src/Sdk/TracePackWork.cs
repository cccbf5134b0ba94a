/*
 * Collects packet statistics and uploads them as gzip posts. StartWork reads the TraceTcpPack
 * switch and, only when it is on, initialises StatisticPackService and registers this object with
 * the global timer at a 120-second interval. Each timer callback sends at most once per 60
 * seconds. UpLoadDnsRightNow sends DNS statistics at once under a separate app id.
 */
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;
using GlobalTimers = Weldalio.Core.GlobalTimers;

namespace Weldalio.Sdk
{
    using Weldalio.Api.Quotes.Trace;
    using Weldalio.Context;
    using Weldalio.Core.Auth.V1;
    using Weldalio.Core.Protocols;
    using Weldalio.Core.Trace;
    using Weldalio.Sdk.Operations;
    using Weldalio.Sdk.Operations.Defines;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public class TracePackWork : ITimerCallBackSettable
    {
        private const int MaxSecond = 120;
        private const int MinSecond = 60;
        private const string appid = "YOUR_TRACE_APP_ID";

        private static Weldalio.Sdk.Net.TraceSend _TraceSend = new Net.TraceSend();

        /// <summary>
        /// Set when the object is created, so a timer callback within 60 seconds of creation sends
        /// nothing.
        /// </summary>
        private DateTime LastSendTime = DateTime.Now;
        private const string dnsAppid = "YOUR_DNS_TRACE_APP_ID";
        public async Task StartWork()
        {
            // 统计信息
            var isOpenTcpPack = await OperationSwitches.Instance.IsOpen("TraceTcpPack", OperationDefines.Trace, false);
            Logger.Info($"TraceTcpPack：{isOpenTcpPack}", true);
            if (isOpenTcpPack)
            {
                StatisticPackService.Init(isOpenTcpPack, 1000);

                GlobalTimers.Instance.Registry(this, MaxSecond);
                GlobalTimers.Instance.PauseTimer(this);
                GlobalTimers.Instance.ContinueTimer(this);
            }
        }
        public void UpLoadDnsRightNow()
        {
            // The IP comes from the first session whose UserRealIp is not null, or is null when no
            // session has one.
            var info = DnsParsingService.GetStatisticInfos(NewProtocol.DataCenter.CurrentV2Sessions.FirstOrDefault(p => p.UserRealIp != null)?.UserRealIp, Core.Operations.HealthReport.GetExeVersion(), NewProtocol.CurrentToken?.Info?.UserID, NewProtocol.CurrentToken.AuthPassport.IsLevel2());
            Upload(info, dnsAppid);
            // This log line is written even when the info is empty and Upload posted nothing.
            TraceLog.WriteLog("【PostStatisticPackDataByGZip】" + info);
        }



        public void TimerElapedCallBack()
        {
            // For example, a callback 45 seconds after the last send returns here; one at 120
            // seconds resets the time and uploads.
            if ((DateTime.Now - LastSendTime).TotalSeconds < MinSecond)
            {
                return;
            }
            LastSendTime = DateTime.Now;
            Upload();
        }

        private void Upload()
        {
            var info = Weldalio.Api.Quotes.Trace.StatisticPackService.GetStatisticInfos(NewProtocol.DataCenter);
            Upload(info, appid);
            TraceLog.WriteLog("【PostStatisticPackDataByGZip】" + info);
        }

        private void Upload(string uploadString, string appid)
        {
            // Null or empty statistics are not posted.
            if (string.IsNullOrEmpty(uploadString))
            {
                return;
            }

            // The post runs on a pool thread and is not awaited, so Upload returns before the send
            // finishes.
            Task.Run(async delegate ()
            {
                await _TraceSend.PostDataByGZip(uploadString, appid).ConfigureAwait(false);
            });
        }
    }
}
