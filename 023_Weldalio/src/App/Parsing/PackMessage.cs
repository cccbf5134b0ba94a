/*
 * Describes one entry taken from a binary pack: its numeric code, decoded text, a copy of its
 * UltiDataHead and its payload bytes. It also offers checks on raw buffers. IsUltiDataHeadValid
 * and HasStartMarker read unmanaged memory that the caller must keep pinned for the call. The
 * marker bytes are public mutable statics shared by every reader.
 */
using Weldalio.Core.Protocols;

namespace App.Parsing
{
    /// <summary>
    /// 从二进制包中解析出的单条数据
    /// </summary>
    internal class PackMessage
    {
        public int Code { get; set; }

        public string Text { get; set; }

        public UltiDataHead Head { get; set; }

        public byte[] Payload { get; set; }

        /// <summary>
        /// Both this and PayloadLength dereference Payload, so Payload must be assigned before
        /// either is read.
        /// </summary>
        public bool IsEmpty => this.Payload.Length == 0;

        public int PayloadLength => this.Payload.Length;

        /// <summary>
        /// 判断缓冲区开头是否为有效的UltiDataHead
        /// </summary>
        public static unsafe bool IsUltiDataHeadValid(byte* pBuffer, int nLength)
        {
            UltiDataHead* pHead = (UltiDataHead*)pBuffer;
            return pHead != null
                && nLength >= sizeof(UltiDataHead)
                && HdV1Const.UT_DATA(pHead->nType) == 5632
                && nLength >= pHead->nHeadLength;
        }

        /// <summary>
        /// 判断缓冲区是否以起始标记开头
        /// </summary>
        public static unsafe bool HasStartMarker(byte* pBuffer, int nLength)
        {
            if (pBuffer == null || nLength <= 0)
            {
                return false;
            }
            return *pBuffer == StartMarker;
        }

        public static byte StartMarker = 123;
        public static byte EndMarker = 125;
        public static byte PMarkerByte = 80;
        public static byte MMarkerByte = 77;
    }
}
