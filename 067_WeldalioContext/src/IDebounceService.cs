/*
 * Per-key debounce contract, implemented by DebounceService and registered as a singleton by
 * AddContexts.
 */
using System;
using System.Windows.Threading;

namespace Weldalio.Context
{
    public interface IDebounceService : IContextService
    {
        void Debounce(string key, TimeSpan delay, Dispatcher dispatcher, Action action);

        void Cancel(string key);

        bool Flush(string key);
    }
}
