using Weldalio.Core;
using Weldalio.Context;
using GalvoLin.Abstractions;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Callback carrying the bratenor id, the request id and the returned value.
    /// </summary>
    public delegate void MonitorBratenorHandler(int bratenorId, int requestId, string value);
}
