/*
 * Closes the generic DataSession over the slot request, response, subscription and push-job types.
 * It adds nothing of its own.
 */
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;

namespace Weldalio.Core.Protocols.Slot
{
    public sealed class DataSessionSlot : DataSession<DataRequestSlot, DataResponseSlot, DataSubscriptionSlot, DataPushJob>
    {
        public DataSessionSlot() : base() { }
    }
}
