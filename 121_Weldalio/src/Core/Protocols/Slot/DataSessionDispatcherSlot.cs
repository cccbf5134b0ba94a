using Weldalio.Core.Protocols.Model;
using System.Linq;

namespace Weldalio.Core.Protocols.Slot
{
    /// <summary>
    /// This SessionDispatcher control the proper Session to handle all kinds of Call 
    /// </summary>
    class DataSessionDispatcherSlot : DataSessionDispatcher<DataRequestSlot, DataResponseSlot, DataSubscriptionSlot, DataPushJob, DataSessionSlot>
    {
        public IPickSession PickSessionHanler { get; set; } = null;

        /// <summary>
        /// Implements IDataSessionDispatcher.PickSession
        /// Picks the proper Session for data transfer depending on the Response type
        /// </summary>
        /// <param name="info">COntains RequestInfo object which described some request info</param>
        /// <returns>Session to be connected</returns>
        public override DataSessionSlot PickSession(Protocols.Base.RequestInfo info)
        {
            if (this.PickSessionHanler != null)
            {
                // When a handler is set it decides alone; its null result is returned without a
                // fallback.
                return this.PickSessionHanler.PickSession(info);
            }

            // Without a custom handler, this picks the first session whose service tags contain
            // the request key, or null if none does.
            return this.Sessions.FirstOrDefault((it) => it.CurrentServerGroup.ServiceTags.Contains(info.Key));
        }
    }
}
