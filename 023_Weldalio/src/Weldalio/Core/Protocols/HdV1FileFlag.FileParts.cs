using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The parts of an HD file past its flag that ProtocolReader asks for: the
    /// field descriptors, and the index (or block head) that follows them when the head is longer
    /// than the flag and descriptors (StructHeadSize), as 121's HxFile and HdFile read them.
    /// </summary>
    public unsafe partial struct HdV1FileFlag
    {
        public static bool GetFileDescrs(byte* pFile, out List<HdV1FieldDescr> descrs)
        {
            descrs = new List<HdV1FieldDescr>();
            var flag = (HdV1FileFlag*)pFile;
            if (pFile == null || flag->FieldCount <= 0)
            {
                return false;
            }
            var descr = (HdV1FieldDescr*)(pFile + sizeof(HdV1FileFlag));
            for (int i = 0; i < flag->FieldCount; i++)
            {
                descrs.Add(descr[i]);
            }
            return true;
        }

        public static bool GetFileIndexHead(byte* pFile, out HdV1IndexHead* pHead)
        {
            pHead = null;
            var flag = (HdV1FileFlag*)pFile;
            if (pFile == null || flag->HeadSize - flag->StructHeadSize < sizeof(HdV1IndexHead))
            {
                return false;
            }
            pHead = (HdV1IndexHead*)(pFile + flag->StructHeadSize);
            return true;
        }

        public static bool GetFileBKFileHead(byte* pFile, out HxBkFileFlag* pBKHead)
        {
            pBKHead = null;
            var flag = (HdV1FileFlag*)pFile;
            if (pFile == null || flag->HeadSize <= flag->StructHeadSize)
            {
                return false;
            }
            pBKHead = (HxBkFileFlag*)(pFile + flag->StructHeadSize);
            return true;
        }
    }
}
