/*
 * Implements ILogger by passing error, info and warning messages to the matching static Logger
 * methods, each called with a second argument of true.
 */
using System.Collections.Concurrent;
using DNSResolve;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class DNSLog : ILogger
    {
        public void WriteError(string log)
        {
            Logger.Error(log, true);
        }

        public void WriteInfo(string log)
        {
            Logger.Info(log, true);
        }

        public void WriteWarn(string log)
        {
            Logger.Warning(log, true);
        }
    }
}
