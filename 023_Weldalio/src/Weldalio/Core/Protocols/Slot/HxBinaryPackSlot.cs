/*
 * Adapter that wraps an IGarvitiaBinaryPack and forwards sizes, bytes, InstanceID and resizing to
 * it, adding Protocol and RouteId. The wrapped pack must be non-null, since every forwarded member
 * dereferences it.
 */
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;

namespace Weldalio.Core.Protocols.Slot
{
    public class HxBinaryPackSlot : IGarvitiaBinaryPack, IBinaryPack
    {
        public ProtocolType Protocol { get; set; }

        public string RouteId { get; set; }

        public IGarvitiaBinaryPack BinaryPack { get; private set; }

        public HxBinaryPackSlot(IGarvitiaBinaryPack pack)
        {
            BinaryPack = pack;
        }

        public int HeadLength => BinaryPack.HeadLength;

        public int BodyStartIndex => BinaryPack.BodyStartIndex;

        public int BodyLength => BinaryPack.BodyLength;

        public byte[] FullBytes => BinaryPack.FullBytes;

        public int InstanceID
        {
            // The wrapped pack must also implement IBinaryPack, or this cast throws
            // InvalidCastException.
            get { return ((IBinaryPack)BinaryPack).InstanceID; }
            set { ((IBinaryPack)BinaryPack).InstanceID = value; }
        }

        public void ResizeBody(int newBodySize)
        {
            BinaryPack.ResizeBody(newBodySize);
        }
    }
}
