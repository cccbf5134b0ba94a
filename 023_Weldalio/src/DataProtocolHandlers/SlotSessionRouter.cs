/*
 * Routes slot requests to a session. Once a picker has been supplied through SessionPicker,
 * FindSession delegates to it. Until then it returns the first session whose ServiceTags contain
 * the request's Key, or null.
 */
using App.Parsing;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Slot;
using System.Linq;

namespace DataProtocolHandlers
{
    internal class SlotSessionRouter : SessionManagerBase<DataRequestSlot, DataResponseSlot, DataSubscriptionSlot, DataPushJob, DataSessionSlot>
    {
        private IPickSession _sessionPicker;

        public SlotSessionRouter()
        {
        }

        public override DataSessionSlot FindSession(RequestInfo info)
        {
            if (GetSessionOperation() != null)
                return GetSessionOperation().PickSession(info);
            else
                return GetAllSessions().FirstOrDefault(z => z.CurrentServerGroup.ServiceTags.Contains(info.Key));
        }

        /// <summary>
        /// Hides the base member with new and returns the picker, which stays null until
        /// SessionPicker is called.
        /// </summary>
        public new IPickSession GetSessionOperation() => _sessionPicker;

        public void SessionPicker(IPickSession value) => _sessionPicker = value;
    }
}
