/*
 * Pings endpoints concurrently and reports each result through the static PingSingleHandler
 * delegate. StartPingAllIPEndPointList subscribes a handler that appends results to the shared
 * static list under a lock; a run counter makes overlapping runs subscribe once and unsubscribe
 * when the last ends. Failed pings record PingTimeout, so they sort with the slowest.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Util
{
    public class PingIPEndPoint
    {
        private static List<IPEndPointWithPingTime> iPEndPointWithPingTimeList = new List<IPEndPointWithPingTime>();

        static object objLock_iPEndPointList=new object();

        static int activePingRuns = 0;

        public static List<IPEndPointWithPingTime> IPEndPointWithPingTimeList
        {
            get
            {
                return iPEndPointWithPingTimeList;
            }
            set
            {
                iPEndPointWithPingTimeList = value;
            }
        }

        static int pingtimeout = 1000;

        static int PingTimeout
        {
            get
            {
                return pingtimeout;
            }
            set
            {
                pingtimeout = value;
            }
        }

        public delegate void PingSingleCompletedHandler(IPEndPointWithPingTime obj);
        public static PingSingleCompletedHandler PingSingleHandler;
		
        
        /// <summary>
        /// Being async void, callers cannot await it; results appear in the list as each ping
        /// completes, and the list is not cleared between runs.
        /// </summary>
        public static async void StartPingAllIPEndPointList(List<IPEndPoint> iPEndPoints)
        {
            lock (objLock_iPEndPointList)
            {
                // Only the first concurrent run adds the handler, so each result is added once
                // even when runs overlap.
                if (activePingRuns++ == 0) PingSingleHandler += PingIPEndPoint_PingReplyHandler;
            }
            // Awaited outside the lock, since a lock body cannot contain await.
            await PingIPEndPointList(iPEndPoints);

            lock (objLock_iPEndPointList)
            {
                if (--activePingRuns == 0) PingSingleHandler -= PingIPEndPoint_PingReplyHandler;
            }
        }

        private static void PingIPEndPoint_PingReplyHandler(IPEndPointWithPingTime obj)
        {
            lock(objLock_iPEndPointList)
            {
                IPEndPointWithPingTimeList.Add(obj);
            }
        }

        public async static Task PingIPEndPointList(List<IPEndPoint> iPEndPoints)
        {
            List<Task> tasks = new List<Task>();

            foreach (var item in iPEndPoints)
            {
                // Every ping starts before any is awaited, so the whole batch takes about as long
                // as the slowest, bounded by the timeout.
                tasks.Add(PingSingleIPEndPoint(item));
            }

            await Task.WhenAll(tasks);
        }

        public async static Task PingSingleIPEndPoint(IPEndPoint ipEnd)
        {
            Ping p1 = new Ping();
            long time;
            try
            {
                // Only the address is pinged; the port plays no part, and the timeout is in
                // milliseconds.
                PingReply PingReply = await p1.SendPingAsync(ipEnd.Address, PingTimeout);

                if (PingReply.Status == IPStatus.Success)//Status为Success表示TimedOut等均为失败也就ping不通了(Ping 通)
                {
                    time = PingReply.RoundtripTime;
                }
                else
                {
                    // A reply of 35 ms records 35, while TimedOut or any other status records
                    // 1000.
                    time = PingTimeout;
                }

            }
            catch (Exception exp)
            {
                time = PingTimeout;
            }
            finally
            {
                p1.Dispose();
            }
            // Runs for failures too, after disposal; with no subscriber the result is dropped.
            PingSingleHandler?.Invoke(new IPEndPointWithPingTime { IPEndPoint = ipEnd, PingTime = time});
        }

        /// <summary>
        /// 按照响应时间从小到大获取Ipendpoint
        /// </summary>
        /// <param name="iPEndPointWithPingTimes"></param>
        /// <returns></returns>
        public static List<IPEndPoint> OrderIPEndPointGetIPEndPoints(List<IPEndPointWithPingTime> iPEndPointWithPingTimes)
        {
            // OrderBy is stable, so equal times keep input order; times 1000, 20, 35 give 20, 35,
            // 1000.
            return iPEndPointWithPingTimes.OrderBy(o => o.PingTime).Select(o=>o.IPEndPoint).ToList();
        }
    }
}
