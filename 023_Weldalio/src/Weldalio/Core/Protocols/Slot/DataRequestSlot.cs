/*
 * Slot-protocol request carried as a raw request string; it builds no binary pack.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols.Base;

namespace Weldalio.Core.Protocols.Slot
{
    public class DataRequestSlot : DataRequest
    {
        public DataRequestSlot()
        {
        }

        internal DataRequestSlot(string requestString)
        {
            RequestString = requestString;
        }

        public override IBinaryPack ToBinaryPack()
        {
            return null;
        }

        private string _requestString;
        public override string RequestString {
            get { return _requestString; }
            // Every assignment, including the internal constructor's, clears Parameters and takes
            // a new InstanceID, so a reused request gets a fresh identity.
            set
            {
                Parameters.Clear();
                _requestString = value;
                InstanceID = (int)Weldalio.New.Internals.InstanceIDProvider.GetNext();
            }
        }
    }
}
