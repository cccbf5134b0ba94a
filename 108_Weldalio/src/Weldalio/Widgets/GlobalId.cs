/*
 * Two process-wide counters reached through Singleton, each atomically incremented on every Get
 * call; the first call after construction or Reset returns 1, the next 2, and so on.
 */
using Weldalio.Util;
using System;
using System.Threading;

namespace Weldalio.Widgets
{
    public class GlobalId : Singleton<GlobalId>
    {
        int Id = 0;
        public int GetId() =>
            Interlocked.Increment(ref Id);

        public void Reset() =>
            Interlocked.Exchange(ref Id, 0);
    }
    public class GlobalRequestSequence : Singleton<GlobalRequestSequence>
    {
        int Index = 0;
        public int GetIndex() =>
             Interlocked.Increment(ref Index);


        public void Reset() =>
            Interlocked.Exchange(ref Index, 0);
    }
}
