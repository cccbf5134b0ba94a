using System.Net;

namespace Product.B2B
{
    /// <summary>
    /// One address of a sign-in server (<see cref="AuthCenterItemB2B.GetHostIPEndPoints"/>: each address its host
    /// resolves to, with the item's port) and the business kinds (ywlb) that the server's item serves; its measured
    /// time is the base's <see cref="B2BAuthIpEndWithPing.PingTime"/> (<see cref="B2BSpeedAuthEndPoint"/>).
    /// </summary>
    public class B2BAuthEndPoint : B2BAuthIpEndWithPing
    {
        public B2BAuthEndPoint(IPEndPoint ipEnd, AuthCenterItemB2B authItem) : base(ipEnd, authItem)
        {
        }

        /// <summary>Whether the server serves the business kind (every kind where its item names none).</summary>
        public bool IsSupportYwlb(int ywlb)
        {
            return AuthCenterItem.IsSupportYwlb(ywlb);
        }
    }
}
