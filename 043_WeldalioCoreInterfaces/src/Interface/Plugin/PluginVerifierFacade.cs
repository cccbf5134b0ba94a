/*
 * Holds one process-wide plugin verifier. Current is null until Set is called; Set swaps it in
 * atomically and returns the verifier it replaced.
 */
using System.Threading;

namespace Weldalio.Core.Interfaces.Interface.Plugin
{
    public static class PluginVerifierFacade
    {
        private static IPluginVerifier _current = null;

        public static IPluginVerifier Current
        {
            get
            {
                return _current;
            }
        }

        public static IPluginVerifier Set(IPluginVerifier verifier)
        {
            return Interlocked.Exchange(ref _current, verifier);
        }
    }
}
