/*
 * Once-per-reset gate: after construction or Reset, the first IsIn returns false and every later
 * one true.
 */
using System.Threading;

namespace Weldalio.Widgets
{
    public class AtomLocker
    {
        int _locker = 1;
        public void Reset()=>
            Interlocked.Exchange(ref _locker, 1);
        public bool IsIn()=>
            Interlocked.Exchange(ref _locker, 0)==0;
    }
}
