using System;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One focus on a security: when it happened and, once the next focus comes, how many seconds
    /// the user stayed.
    /// </summary>
    public class RecentSecurityFocus
    {
        public Security Code { get; set; }

        public DateTime Timestamp { get; set; }

        public int DwellTime { get; set; }
    }
}
