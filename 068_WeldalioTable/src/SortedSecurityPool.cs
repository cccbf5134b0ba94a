using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// The business's last sorted page: the securities in the order the sort gave them, the total
    /// the sort reported, and the time the order was last stamped. A push of quote fields clears it
    /// and stamps the time, since the order it holds no longer follows the pushed values.
    /// </summary>
    public class SortedSecurityPool
    {
        private readonly List<Security> _securities = new List<Security>();

        public IReadOnlyList<Security> Securities => _securities;

        public int TotalCount { get; private set; }

        public DateTime UpdateTime { get; private set; }

        public void Set(IEnumerable<Security> securities, int totalCount)
        {
            _securities.Clear();
            if (securities != null)
            {
                _securities.AddRange(securities);
            }
            TotalCount = totalCount;
            SetUpdateTime();
        }

        public void Clear()
        {
            _securities.Clear();
            TotalCount = 0;
        }

        public void SetUpdateTime()
        {
            UpdateTime = DateTime.Now;
        }
    }
}
