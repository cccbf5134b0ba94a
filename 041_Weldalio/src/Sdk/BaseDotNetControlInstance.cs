using System.Collections.Concurrent;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Counts how often each named timer callback ran (its callers pass their timer's name on each
    /// tick, from pool threads).
    /// </summary>
    public class BaseDotNetControlInstance
    {
        public static readonly BaseDotNetControlInstance instance = new BaseDotNetControlInstance();

        readonly ConcurrentDictionary<string, long> counts = new ConcurrentDictionary<string, long>();

        public void AddCount(string name)
        {
            counts.AddOrUpdate(name, 1, (key, count) => count + 1);
        }
    }
}
