namespace Weldalio.Core.Protocols
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The index of an HD file, past its field descriptors (HdV1FileFlag.GetFileIndexHead): an int
    /// count, then that many <see cref="HdV1BucketIndex"/>, as 121's HdFile reads the index of a V2
    /// order file. ProtocolReader reads it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct HdV1IndexHead
    {
        public int IndexCount;

        /// <summary>The count and its entries.</summary>
        public int IndexHeadSize => sizeof(HdV1IndexHead) + IndexCount * sizeof(HdV1BucketIndex);

        /// <summary>
        /// The entries of the index at pHead, as many as its count names and the nSize bytes hold;
        /// false when there is no index or it names none.
        /// </summary>
        public static bool GetBucketIndex(byte* pHead, int nSize, out List<HdV1BucketIndex> buckets)
        {
            buckets = new List<HdV1BucketIndex>();
            if (pHead == null || nSize < sizeof(HdV1IndexHead))
            {
                return false;
            }
            var head = (HdV1IndexHead*)pHead;
            var entry = (HdV1BucketIndex*)(pHead + sizeof(HdV1IndexHead));
            for (int i = 0; i < head->IndexCount && sizeof(HdV1IndexHead) + (i + 1) * sizeof(HdV1BucketIndex) <= nSize; i++)
            {
                buckets.Add(entry[i]);
            }
            return buckets.Count > 0;
        }
    }
}
