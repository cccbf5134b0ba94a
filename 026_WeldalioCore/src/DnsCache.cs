/*
 * Shares one process-wide concurrent map from string keys to string lists through a static field.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.Core
{
    public static class DnsCache
    {
        public static ConcurrentDictionary<string, List<string>> CacheDns = new ConcurrentDictionary<string, List<string>>();
    }
}
