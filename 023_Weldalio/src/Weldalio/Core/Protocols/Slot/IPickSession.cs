/*
 * Chooses a data session slot for the given request info.
 */
using Weldalio.Core.Protocols.Base;

namespace Weldalio.Core.Protocols.Slot
{
    public interface IPickSession
    {
        DataSessionSlot PickSession(RequestInfo info);
    }
}
