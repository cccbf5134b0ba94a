/*
 * Pairs an endpoint with its auth-center entry and a measured ping time, which starts at
 * long.MaxValue so an entry that has not been pinged sorts last by ping time.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using System.Net;
using System.Windows.Interop;
using static Product.B2B.PingB2BAuthIpEnd;

namespace Product.B2B
{
    public class B2BAuthIpEndWithPing
    {
        public IPEndPoint IPEndPoint { get; set; }
        public AuthCenterItemB2B AuthCenterItem { get; set; }
        public long PingTime { get; set; }
        public B2BAuthIpEndWithPing(IPEndPoint ipEnd, AuthCenterItemB2B authItem)
        {
            AuthCenterItem = authItem;
            IPEndPoint = ipEnd;
            PingTime = long.MaxValue;
        }
    }
}
