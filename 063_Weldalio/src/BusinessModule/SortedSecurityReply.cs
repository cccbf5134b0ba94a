using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.BusinessModule
{
    /// <summary>
    /// One page of a sorted security list as the grid request helpers hand it back: the page's
    /// securities, the total the server counts, and whether the request timed out.
    /// </summary>
    public class SortedSecurityReply
    {
        public List<Security> securities = new List<Security>();
        public int total;
        public bool isTimeOut;
    }
}
