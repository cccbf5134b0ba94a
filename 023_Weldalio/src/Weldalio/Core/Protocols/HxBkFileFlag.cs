namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The head of a block record file, which HdV1FileFlag.GetFileBKFileHead finds past the field
    /// descriptors. No reader takes a field of it: its one
    /// caller (ProtocolReader.TryGetBuckets) asks it only for the index head at the place it points to.
    /// </summary>
    public unsafe struct HxBkFileFlag
    {
        public bool GetIndexHead(byte* pIndex, out HdV1IndexHead* pHead)
        {
            pHead = (HdV1IndexHead*)pIndex;
            return pIndex != null;
        }
    }
}
