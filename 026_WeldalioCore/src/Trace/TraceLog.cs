using Weldalio.Util;

namespace Weldalio.Core.Trace
{
    /// <summary>
    /// The trace uploads' log (041 TracePackWork writes each statistics text it sends): the lines go to the
    /// program's log under the area "Trace", as LogHelper's areas do.
    /// </summary>
    public static class TraceLog
    {
        private static readonly AreaLogger Log = new AreaLogger("Trace");

        public static void WriteLog(string content) => Log.LogInfo(content);
    }
}
