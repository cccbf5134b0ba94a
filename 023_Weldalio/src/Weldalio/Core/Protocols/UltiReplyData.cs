/*
 * Describes a packed 8-byte reply header of two ints, followed by lTextLength bytes of text and
 * then the data. lDataLength counts the text and the data together, and the properties derive
 * offsets and lengths from it.
 */
namespace Weldalio.Core.Protocols
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UltiReplyData
    {
        public int lDataLength;
        public int lTextLength;

        public UltiReplyData(int dataLen, int textLen)
        {
            lDataLength = dataLen;
            lTextLength = textLen;
        }

        /// <summary>
        /// Example: with lDataLength 100 and lTextLength 20, DataLen is 80, TextOffset 8,
        /// DataOffset 28 and TotalLen 108.
        /// </summary>
        public int DataLen
        {
            get
            {
                return lDataLength - lTextLength;
            }
        }

        public unsafe int DataOffset
        {
            get
            {
                return lTextLength + sizeof(UltiReplyData);
            }
        }

        public unsafe int TextOffset
        {
            get
            {
                return sizeof(UltiReplyData);
            }
        }

        public unsafe int TotalLen
        {
            get
            {
                return sizeof(UltiReplyData) + lDataLength;
            }
        }
    }
}
