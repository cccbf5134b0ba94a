/*
 * Pairs an endpoint with a ping time in milliseconds, the value the ping code sorts by. The static
 * factory wraps each given endpoint with a time of 0, so such entries sort ahead of measured ones.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace Weldalio.Util
{
    public class IPEndPointWithPingTime
    {
        IPEndPoint iPEndPoint;
        long pingTime;
     

        public IPEndPointWithPingTime()
        {
        }

        public IPEndPoint IPEndPoint
        {
            get
            {
                return iPEndPoint;
            }
            set
            {
                iPEndPoint = value;
            }
        }

        public long PingTime
        {
            get
            {
                return pingTime;
            }
            set
            {
                pingTime = value;
            }
        }


        /// <summary>
        /// Keeps input order and duplicates, one entry per endpoint; a null list throws.
        /// </summary>
        public static List<IPEndPointWithPingTime> GetDefaultIPEndPointWithPingTimeList(List<IPEndPoint> ipEnds)
        {
            List<IPEndPointWithPingTime> iPEndPointWithPingTimes = new List<IPEndPointWithPingTime>();
            foreach (var item in ipEnds)
            {
                iPEndPointWithPingTimes.Add(new IPEndPointWithPingTime { IPEndPoint = item, PingTime = 0 });
            }
            return iPEndPointWithPingTimes;
        }
    }
}
