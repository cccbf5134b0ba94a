using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// The sign-in servers' addresses (<see cref="AuthCenterTcpB2B"/> adds those of the product's auth items), the one
    /// the user chose for a business kind in the network settings (<see cref="AuthNewWorkSetting"/>), and the others
    /// ordered by their measured answer time for a sign-in that has no choice.
    /// </summary>
    internal static class B2BSpeedAuthEndPoint
    {
        /// <summary>How long a server may take to answer the speed test (the network settings' own limit).</summary>
        private static readonly TimeSpan SpeedTimeout = TimeSpan.FromSeconds(0.5);

        private static readonly Dictionary<int, IPEndPoint> chosen = new Dictionary<int, IPEndPoint>();

        public static List<B2BAuthEndPoint> IPEndPointList { get; } = new List<B2BAuthEndPoint>();

        /// <summary>The addresses whose server serves the business kind, in the order they were listed.</summary>
        public static List<B2BAuthEndPoint> GetYwlbIPEndPoints(int ywlb)
        {
            lock (IPEndPointList)
            {
                return IPEndPointList.Where(it => it.IsSupportYwlb(ywlb)).ToList();
            }
        }

        /// <summary>The address chosen for the business kind, while one of its servers still lists it; else null.</summary>
        public static B2BAuthEndPoint GetChooseAuthEndPoint(int ywlb)
        {
            IPEndPoint endPoint;
            lock (chosen)
            {
                if (!chosen.TryGetValue(ywlb, out endPoint))
                {
                    return null;
                }
            }
            return GetYwlbIPEndPoints(ywlb).FirstOrDefault(it => it.IPEndPoint.Equals(endPoint));
        }

        /// <summary>Chooses the address for the business kind's sign-ins (null: none, the fastest is taken).</summary>
        public static void SetChooseAuthEndPoint(IPEndPoint endPoint, int ywlb)
        {
            lock (chosen)
            {
                if (endPoint == null)
                {
                    chosen.Remove(ywlb);
                }
                else
                {
                    chosen[ywlb] = endPoint;
                }
            }
        }

        /// <summary>
        /// Measures every address of the business kind at once and gives them fastest first; one that did not answer
        /// keeps <see cref="long.MaxValue"/> and comes last.
        /// </summary>
        public static async Task<List<IPEndPoint>> OrderSpeedIPEndPointGetIPEndPoints(int ywlb)
        {
            var endPoints = GetYwlbIPEndPoints(ywlb);
            await Task.WhenAll(endPoints.Select(async it =>
            {
                var time = await HcryptEncryptSocket.StartSpeedAsyncTask(it.IPEndPoint, SpeedTimeout);
                it.PingTime = time == TimeSpan.MaxValue ? long.MaxValue : (long)time.TotalMilliseconds;
            }));
            return OrderBySpeed(endPoints);
        }

        /// <summary>The addresses by their measured time, each once (at its fastest entry's place).</summary>
        public static List<IPEndPoint> OrderBySpeed(IEnumerable<B2BAuthEndPoint> endPoints)
        {
            return endPoints.OrderBy(it => it.PingTime).Select(it => it.IPEndPoint).Distinct().ToList();
        }
    }
}
