/*
 * Forwards each IHdpLogger call to the static Logger at the matching level; Trace has no level of
 * its own and is written through Logger.Debug.
 */
using Weldalio.Core.Protocols;
using TalreVel;
namespace App.Dispatchers
{
    class HdpLoggerAdapter : IHdpLogger
    {
        public void Trace(string content) => Logger.Debug(content);
        public void Debug(string content) => Logger.Debug(content);
        public void Error(string content)
        {
            Logger.Error(content);
        }

        public void Info(string content)
        {
            Logger.Info(content);
        }

        public void Warning(string content)
        {
            Logger.Warning(content);
        }
    }
}
