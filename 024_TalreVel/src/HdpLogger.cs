/*
 * Holds one process-wide logger slot; the config classes write warnings through
 * HdpLogger.instance.Logger and skip logging while it is null.
 */
namespace TalreVel
{
    public interface IHdpLogger
    {
        void Trace(string message);
        void Debug(string message);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
    }

    public class HdpLogger
    {
        public static HdpLogger instance = new HdpLogger();
        public HdpLogger() {}

        public IHdpLogger? Logger { get; set; }
    }
}
