/*
 * Contract that chooses a data session slot for a given request info.
 */
using Weldalio.Core.Protocols.Base;

namespace Weldalio.Core.Protocols.Slot
{
    /// <summary>
    /// 实现PickSession
    /// </summary>
    public interface IPickSession
    {
        DataSessionSlot PickSession(RequestInfo info);
    }
}
