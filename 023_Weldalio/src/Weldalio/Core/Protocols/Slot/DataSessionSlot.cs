/*
 * Session type that binds the slot request, response, subscription and push-job types together.
 */
using Weldalio.Core.Protocols.Base;

namespace Weldalio.Core.Protocols.Slot
{
    public class DataSessionSlot : DataSession<DataRequestSlot, DataResponseSlot, DataSubscriptionSlot, DataPushJob>
    {
        public DataSessionSlot()
        {
        }
    }
}
