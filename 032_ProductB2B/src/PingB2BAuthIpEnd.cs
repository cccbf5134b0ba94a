/*
 * Measures ICMP round-trip times to a set of endpoints and orders the endpoints by the result. All
 * endpoints are pinged concurrently. Each PingTime becomes the round trip on success, or the 1000
 * ms timeout value on failure or exception, and the static PingSingleHandler delegate is then
 * invoked with that endpoint. StartPingAllIPEndPointList subscribes a handler that appends each
 * result to the shared IPEndPointWithPingTimeList under a lock, and unsubscribes once every ping
 * has finished. OrderIPEndPointGetIPEndPoints filters by business-type support, sorts by ping time
 * and removes repeated endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Product.B2B
{
    public class PingB2BAuthIpEnd
    {
        public delegate void PingSingleCompletedHandler(B2BAuthIpEndWithPing obj);
        public static PingSingleCompletedHandler PingSingleHandler;

        public static List<B2BAuthIpEndWithPing> IPEndPointWithPingTimeList { get; set; } = new List<B2BAuthIpEndWithPing>();
        private static object _sync = new object();
        private static int PingTimeOut { get; set; } = 1000;

        /// <summary>
        /// Control returns to the caller at the first await, so results keep arriving in
        /// IPEndPointWithPingTimeList after this method returns.
        /// </summary>
        public async static void StartPingAllIPEndPointList(List<B2BAuthIpEndWithPing> iPEndPoints)
        {

            PingSingleHandler += IPEndPointsPingForHcryptEncryptSocket;
            await PingIPEndPointList(iPEndPoints);
            PingSingleHandler -= IPEndPointsPingForHcryptEncryptSocket;
        }

        public static async Task PingIPEndPointList(List<B2BAuthIpEndWithPing> iPEndPoints)
        {
            List<Task> allping = new List<Task>();
            foreach (var ipEnd in iPEndPoints)
            {
                allping.Add(PingSingleIPEndPoint(ipEnd));
            }
            await Task.WhenAll(allping);
        }



        private static void IPEndPointsPingForHcryptEncryptSocket(B2BAuthIpEndWithPing obj)
        {
            // Completions of concurrent pings can run on different threads, so appends to the
            // shared list are serialized.
            lock (_sync)
            {
                IPEndPointWithPingTimeList.Add(obj);
            }
        }
        public static async Task PingSingleIPEndPoint(B2BAuthIpEndWithPing ipEnd)
        {
            Ping senderPing = new Ping();
            var reponsetime = 0L;
            // 发送ping请求到目标地址
            try
            {
                System.Net.NetworkInformation.PingReply pingReply = await senderPing.SendPingAsync(ipEnd.IPEndPoint.Address, PingTimeOut);
                // 检查响应时间
                if (pingReply.Status == IPStatus.Success)
                {
                    reponsetime = pingReply.RoundtripTime;
                }
                else
                {
                    // A failed ping counts as the full timeout, so it sorts after any faster
                    // successful reply.
                    reponsetime = PingTimeOut;
                }

            }
            catch (Exception)
            {
                reponsetime = PingTimeOut;
            }
            finally
            {
                senderPing.Dispose();
            }


            ipEnd.PingTime = reponsetime;
            // The handler is raised after failures too, so every endpoint passed in is reported
            // exactly once.
            PingSingleHandler?.Invoke(ipEnd);
        }


        public static List<IPEndPoint> OrderIPEndPointGetIPEndPoints(List<B2BAuthIpEndWithPing> iPEndPointWithPingTimes, YWLBTypes ywlb)
        {
            // Endpoints whose auth item does not support the type are dropped. Distinct keeps the
            // first, and therefore fastest, occurrence of an address listed under several auth
            // items.
            return iPEndPointWithPingTimes.Where(it=> it.AuthCenterItem.IsSupportYwlb(WeituoHelper.GetYwlbTypesId(ywlb, TradeRoutingTypes.UnKnow)))
                .OrderBy(ipWithTime => ipWithTime.PingTime)
                .Select(ipEnd => ipEnd.IPEndPoint)
                .Distinct()
                .ToList();

        }
    }
}
