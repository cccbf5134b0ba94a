namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The field layout of a push reply, which DataResponseV1 keeps per return id and stock count:
    /// its return id, its field count and its field descriptors.
    /// </summary>
    public class HxTransFieldDescr
    {
        public uint lRetID;

        public byte cCount;

        public HdV1FieldDescr[] FieldDescrArr;

        public HxTransFieldDescr(uint retId, byte count)
        {
            lRetID = retId;
            cCount = count;
        }
    }
}
