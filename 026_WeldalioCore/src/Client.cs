using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using System.Timers;

namespace Weldalio.Core
{
    /// <summary>
    /// V3连接成功标志
    /// </summary>
    public delegate void V3OnlinedEventHandler();
}
