/*
 * Supplies a fixed set of strings that are stored together in one UTF-8 byte buffer and turned
 * into .NET strings only when first requested. Each TextN accessor names one slice of EncodedBytes
 * by a byte offset and a byte length, and checks slot N of CachedStrings. If that slot is null, it
 * calls DecodeString, which decodes the slice, stores the result in the slot and returns it. Later
 * calls to the same accessor return the stored string without reading the buffer again. Both
 * static arrays are shared by every accessor and must be assigned, with enough slots and bytes,
 * before the first accessor runs.
 */
namespace App.Text
{
    using System.Runtime.InteropServices;
    using System.Text;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    internal partial class StringTable
    {
        // Fields
        internal static byte[] EncodedBytes;
        /// <summary>
        /// Holds one decoded string per accessor, indexed by the accessor's number, and a null slot
        /// means that string has not been decoded yet. The EncodedBytes field just above is the
        /// single buffer that every slice is cut from. Both arrays must be assigned before any
        /// accessor is called, or the first read of CachedStrings or EncodedBytes throws. The
        /// highest slot used is 422 (Text422), so CachedStrings needs at least 423 entries. The
        /// furthest slice ends at 0x1f11 + 6 = 7959, so EncodedBytes needs at least 7959 bytes.
        /// </summary>
        internal static string[] CachedStrings;

        // Methods
        private static string DecodeString(int index, int offset, int length)
        {
            // Decodes length bytes starting at offset as UTF-8. The length counts bytes, not
            // characters, so a 12-byte slice holding two 2-byte characters yields a 10-character
            // string. Encoding.UTF8 puts U+FFFD in place of malformed byte sequences instead of
            // throwing. An offset and length that run past the end of EncodedBytes throw
            // ArgumentOutOfRangeException, and a null EncodedBytes throws ArgumentNullException.
            // If either throws, the slot stays null, so the next call to that accessor tries the
            // decode again.
            string text = Encoding.UTF8.GetString(EncodedBytes, offset, length);
            // The accessors call here only when the slot is null, so storing the result before
            // returning is what lets the next call skip decoding. DecodeString itself never reads
            // the slot, so calling it directly decodes again and overwrites whatever is stored. No
            // lock is taken. Two threads that both find the same slot empty may each decode, and
            // the later store replaces an equal string.
            CachedStrings[index] = text;
            // Returns the instance just stored, so later callers of that accessor get this same
            // object unless the slot is overwritten.
            return text;
        }

        /// <summary>
        /// Every accessor follows the same pattern: read slot N, and only when it is null, decode
        /// the slice and fill slot N. The first argument to DecodeString must equal the slot read
        /// on the left of ??. If the two differ, the accessor decodes on every call and writes into
        /// another accessor's slot. Text0 reads bytes 0 through 70, which is 0x47 = 71 bytes.
        /// </summary>
        public static string Text0() => (CachedStrings[0] ?? DecodeString(0, 0, 0x47));
        /// <summary>
        /// In this part of the table the slices lie back to back. Text1 starts at 0x47, exactly
        /// where Text0's 71 bytes end, and covers two bytes, so Text2 starts at 0x49. A longer
        /// length here would reach into Text2's bytes, and a shorter one would leave a byte that no
        /// accessor reads.
        /// </summary>
        public static string Text1() => (CachedStrings[1] ?? DecodeString(1, 0x47, 2));
        public static string Text2() => (CachedStrings[2] ?? DecodeString(2, 0x49, 13));
        /// <summary>
        /// Text3 covers 12 bytes, 0x56 through 0x61, so the next slice begins at 0x62.
        /// </summary>
        public static string Text3() => (CachedStrings[3] ?? DecodeString(3, 0x56, 12));
        public static string Text4() => (CachedStrings[4] ?? DecodeString(4, 0x62, 12));
        /// <summary>
        /// Offsets and indexes are written in either decimal or hex with no change in meaning. The
        /// 110 here is 0x6e, which is 0x62 + 12, the end of Text4's slice.
        /// </summary>
        public static string Text5() => (CachedStrings[5] ?? DecodeString(5, 110, 14));
        public static string Text6() => (CachedStrings[6] ?? DecodeString(6, 0x7c, 11));
        public static string Text7() => (CachedStrings[7] ?? DecodeString(7, 0x87, 4));
        public static string Text8() => (CachedStrings[8] ?? DecodeString(8, 0x8b, 0x11));
        /// <summary>
        /// 0x9c + 0x1f (31 bytes) = 0xbb, which is where Text10 begins.
        /// </summary>
        public static string Text9() => (CachedStrings[9] ?? DecodeString(9, 0x9c, 0x1f));
        public static string Text10() => (CachedStrings[10] ?? DecodeString(10, 0xbb, 0x1d));
        /// <summary>
        /// Text11 spans 0x12 = 18 bytes, so it ends just before 0xea, the start of Text12.
        /// </summary>
        public static string Text11() => (CachedStrings[11] ?? DecodeString(11, 0xd8, 0x12));
        public static string Text12() => (CachedStrings[12] ?? DecodeString(12, 0xea, 0x17));
        /// <summary>
        /// 0x101 + 0x22 (34) = 0x123, the offset Text14 uses.
        /// </summary>
        public static string Text13() => (CachedStrings[13] ?? DecodeString(13, 0x101, 0x22));
        public static string Text14() => (CachedStrings[14] ?? DecodeString(14, 0x123, 0x21));
        public static string Text15() => (CachedStrings[15] ?? DecodeString(15, 0x144, 0x16));
        /// <summary>
        /// From slot 16 onward the index is often written in hex (0x10 here). Its value still
        /// equals the number in the accessor's name, and that match is what ties each method to its
        /// own cache slot.
        /// </summary>
        public static string Text16() => (CachedStrings[0x10] ?? DecodeString(0x10, 0x15a, 0x1b));
        public static string Text17() => (CachedStrings[0x11] ?? DecodeString(0x11, 0x175, 30));
        public static string Text18() => (CachedStrings[0x12] ?? DecodeString(0x12, 0x193, 0x11));
        /// <summary>
        /// The offset 420 is the decimal form of 0x1a4, the end of Text18's slice (0x193 + 0x11 =
        /// 0x1a4).
        /// </summary>
        public static string Text19() => (CachedStrings[0x13] ?? DecodeString(0x13, 420, 0x1f));
        /// <summary>
        /// A 46-byte slice (0x2e), so the next accessor starts at 0x1c3 + 0x2e = 0x1f1.
        /// </summary>
        public static string Text20() => (CachedStrings[20] ?? DecodeString(20, 0x1c3, 0x2e));
        public static string Text21() => (CachedStrings[0x15] ?? DecodeString(0x15, 0x1f1, 0x2c));
        public static string Text22() => (CachedStrings[0x16] ?? DecodeString(0x16, 0x21d, 11));
        /// <summary>
        /// Two bytes at 0x228 and 0x229. A two-byte slice decodes to one or two characters,
        /// depending on whether the bytes form a single two-byte UTF-8 sequence.
        /// </summary>
        public static string Text23() => (CachedStrings[0x17] ?? DecodeString(0x17, 0x228, 2));
        public static string Text24() => (CachedStrings[0x18] ?? DecodeString(0x18, 0x22a, 0x27));
        /// <summary>
        /// 0x251 + 0x30 (48) = 0x281, the start of Text26.
        /// </summary>
        public static string Text25() => (CachedStrings[0x19] ?? DecodeString(0x19, 0x251, 0x30));
        public static string Text26() => (CachedStrings[0x1a] ?? DecodeString(0x1a, 0x281, 0x17));
        public static string Text27() => (CachedStrings[0x1b] ?? DecodeString(0x1b, 0x298, 0x20));
        public static string Text28() => (CachedStrings[0x1c] ?? DecodeString(0x1c, 0x2b8, 0x17));
        public static string Text29() => (CachedStrings[0x1d] ?? DecodeString(0x1d, 0x2cf, 0x2e));
        /// <summary>
        /// Three bytes from 0x2fd, ending just before 0x300 where Text31 begins.
        /// </summary>
        public static string Text30() => (CachedStrings[30] ?? DecodeString(30, 0x2fd, 3));
        /// <summary>
        /// One of the longer slices: 60 bytes from 0x300 to 0x33b, with Text32 starting at 0x33c.
        /// </summary>
        public static string Text31() => (CachedStrings[0x1f] ?? DecodeString(0x1f, 0x300, 60));
        public static string Text32() => (CachedStrings[0x20] ?? DecodeString(0x20, 0x33c, 30));
        public static string Text33() => (CachedStrings[0x21] ?? DecodeString(0x21, 0x35a, 0x1b));
        public static string Text34() => (CachedStrings[0x22] ?? DecodeString(0x22, 0x375, 0x21));
        public static string Text35() => (CachedStrings[0x23] ?? DecodeString(0x23, 0x396, 9));
        public static string Text36() => (CachedStrings[0x24] ?? DecodeString(0x24, 0x39f, 20));
        /// <summary>
        /// 0x3b3 + 0x2a (42) = 0x3dd, the offset passed by Text38.
        /// </summary>
        public static string Text37() => (CachedStrings[0x25] ?? DecodeString(0x25, 0x3b3, 0x2a));
        public static string Text38() => (CachedStrings[0x26] ?? DecodeString(0x26, 0x3dd, 0x29));
        public static string Text39() => (CachedStrings[0x27] ?? DecodeString(0x27, 0x406, 0x2d));
        public static string Text40() => (CachedStrings[40] ?? DecodeString(40, 0x433, 0x1b));
        public static string Text41() => (CachedStrings[0x29] ?? DecodeString(0x29, 0x44e, 30));
        public static string Text42() => (CachedStrings[0x2a] ?? DecodeString(0x2a, 0x46c, 0x21));
        /// <summary>
        /// Text43, Text44 and Text45 each take a single byte, at 0x48d, 0x48e and 0x48f. A one-byte
        /// slice always decodes to exactly one character: the byte itself if it is below 0x80,
        /// otherwise U+FFFD.
        /// </summary>
        public static string Text43() => (CachedStrings[0x2b] ?? DecodeString(0x2b, 0x48d, 1));
        public static string Text44() => (CachedStrings[0x2c] ?? DecodeString(0x2c, 0x48e, 1));
        public static string Text45() => (CachedStrings[0x2d] ?? DecodeString(0x2d, 0x48f, 1));
        /// <summary>
        /// Text46 and Text47 are both 64 bytes (0x40), covering 0x490 to 0x4cf and 0x4d0 to 0x50f,
        /// so Text48 starts at 0x510.
        /// </summary>
        public static string Text46() => (CachedStrings[0x2e] ?? DecodeString(0x2e, 0x490, 0x40));
        public static string Text47() => (CachedStrings[0x2f] ?? DecodeString(0x2f, 0x4d0, 0x40));
        public static string Text48() => (CachedStrings[0x30] ?? DecodeString(0x30, 0x510, 0x17));
        public static string Text49() => (CachedStrings[0x31] ?? DecodeString(0x31, 0x527, 0x1a));
        public static string Text50() => (CachedStrings[50] ?? DecodeString(50, 0x541, 12));
        /// <summary>
        /// Single byte at 0x54d, directly after Text50's 12 bytes (0x541 + 12 = 0x54d).
        /// </summary>
        public static string Text51() => (CachedStrings[0x33] ?? DecodeString(0x33, 0x54d, 1));
        public static string Text52() => (CachedStrings[0x34] ?? DecodeString(0x34, 0x54e, 0x18));
        public static string Text53() => (CachedStrings[0x35] ?? DecodeString(0x35, 0x566, 0x17));
        public static string Text54() => (CachedStrings[0x36] ?? DecodeString(0x36, 0x57d, 0x13));
        /// <summary>
        /// 0x590 + 60 = 0x5cc, where Text56 begins.
        /// </summary>
        public static string Text55() => (CachedStrings[0x37] ?? DecodeString(0x37, 0x590, 60));
        public static string Text56() => (CachedStrings[0x38] ?? DecodeString(0x38, 0x5cc, 7));
        public static string Text57() => (CachedStrings[0x39] ?? DecodeString(0x39, 0x5d3, 11));
        public static string Text58() => (CachedStrings[0x3a] ?? DecodeString(0x3a, 0x5de, 3));
        public static string Text59() => (CachedStrings[0x3b] ?? DecodeString(0x3b, 0x5e1, 12));
        public static string Text60() => (CachedStrings[60] ?? DecodeString(60, 0x5ed, 11));
        public static string Text61() => (CachedStrings[0x3d] ?? DecodeString(0x3d, 0x5f8, 0x1f));
        /// <summary>
        /// Text62 and Text63 are one byte each, at 0x617 and 0x618, which brings the next offset to
        /// 0x619.
        /// </summary>
        public static string Text62() => (CachedStrings[0x3e] ?? DecodeString(0x3e, 0x617, 1));
        public static string Text63() => (CachedStrings[0x3f] ?? DecodeString(0x3f, 0x618, 1));
        /// <summary>
        /// The length is zero, so GetString reads no bytes and returns an empty string. An empty
        /// string is not null, so it is still stored and later calls take the cached path. Text65
        /// starts at the same offset 0x619 because this slice consumes nothing.
        /// </summary>
        public static string Text64() => (CachedStrings[0x40] ?? DecodeString(0x40, 0x619, 0));
        /// <summary>
        /// 0x619 + 0x25 (37) = 0x63e, the start of Text66.
        /// </summary>
        public static string Text65() => (CachedStrings[0x41] ?? DecodeString(0x41, 0x619, 0x25));
        public static string Text66() => (CachedStrings[0x42] ?? DecodeString(0x42, 0x63e, 0x1f));
        public static string Text67() => (CachedStrings[0x43] ?? DecodeString(0x43, 0x65d, 0x21));
        public static string Text68() => (CachedStrings[0x44] ?? DecodeString(0x44, 0x67e, 0x22));
        public static string Text69() => (CachedStrings[0x45] ?? DecodeString(0x45, 0x6a0, 0x15));
        public static string Text70() => (CachedStrings[70] ?? DecodeString(70, 0x6b5, 0x19));
        public static string Text71() => (CachedStrings[0x47] ?? DecodeString(0x47, 0x6ce, 7));
        public static string Text72() => (CachedStrings[0x48] ?? DecodeString(0x48, 0x6d5, 0x12));
        public static string Text73() => (CachedStrings[0x49] ?? DecodeString(0x49, 0x6e7, 20));
        public static string Text74() => (CachedStrings[0x4a] ?? DecodeString(0x4a, 0x6fb, 10));
        public static string Text75() => (CachedStrings[0x4b] ?? DecodeString(0x4b, 0x705, 10));
        /// <summary>
        /// Single byte at 0x70f, right after Text75's ten bytes from 0x705.
        /// </summary>
        public static string Text76() => (CachedStrings[0x4c] ?? DecodeString(0x4c, 0x70f, 1));
        public static string Text77() => (CachedStrings[0x4d] ?? DecodeString(0x4d, 0x710, 13));
        public static string Text78() => (CachedStrings[0x4e] ?? DecodeString(0x4e, 0x71d, 14));
        public static string Text79() => (CachedStrings[0x4f] ?? DecodeString(0x4f, 0x72b, 7));
        public static string Text80() => (CachedStrings[80] ?? DecodeString(80, 0x732, 4));
        public static string Text81() => (CachedStrings[0x51] ?? DecodeString(0x51, 0x736, 6));
        public static string Text82() => (CachedStrings[0x52] ?? DecodeString(0x52, 0x73c, 10));
        public static string Text83() => (CachedStrings[0x53] ?? DecodeString(0x53, 0x746, 11));
        public static string Text84() => (CachedStrings[0x54] ?? DecodeString(0x54, 0x751, 10));
        public static string Text85() => (CachedStrings[0x55] ?? DecodeString(0x55, 0x75b, 10));
        public static string Text86() => (CachedStrings[0x56] ?? DecodeString(0x56, 0x765, 5));
        public static string Text87() => (CachedStrings[0x57] ?? DecodeString(0x57, 0x76a, 9));
        /// <summary>
        /// Text88 through Text92 are five bytes each, at 0x773, 0x778, 0x77d, 0x782 and 0x787, so
        /// Text93 starts at 0x78c.
        /// </summary>
        public static string Text88() => (CachedStrings[0x58] ?? DecodeString(0x58, 0x773, 5));
        public static string Text89() => (CachedStrings[0x59] ?? DecodeString(0x59, 0x778, 5));
        public static string Text90() => (CachedStrings[90] ?? DecodeString(90, 0x77d, 5));
        public static string Text91() => (CachedStrings[0x5b] ?? DecodeString(0x5b, 0x782, 5));
        public static string Text92() => (CachedStrings[0x5c] ?? DecodeString(0x5c, 0x787, 5));
        public static string Text93() => (CachedStrings[0x5d] ?? DecodeString(0x5d, 0x78c, 4));
        public static string Text94() => (CachedStrings[0x5e] ?? DecodeString(0x5e, 0x790, 4));
        public static string Text95() => (CachedStrings[0x5f] ?? DecodeString(0x5f, 0x794, 10));
        public static string Text96() => (CachedStrings[0x60] ?? DecodeString(0x60, 0x79e, 10));
        public static string Text97() => (CachedStrings[0x61] ?? DecodeString(0x61, 0x7a8, 12));
        public static string Text98() => (CachedStrings[0x62] ?? DecodeString(0x62, 0x7b4, 11));
        public static string Text99() => (CachedStrings[0x63] ?? DecodeString(0x63, 0x7bf, 11));
        /// <summary>
        /// Eight bytes from 0x7ca. 0x7ca + 8 = 0x7d2, the offset of Text101.
        /// </summary>
        public static string Text100() => (CachedStrings[100] ?? DecodeString(100, 0x7ca, 8));
        public static string Text101() => (CachedStrings[0x65] ?? DecodeString(0x65, 0x7d2, 4));
        public static string Text102() => (CachedStrings[0x66] ?? DecodeString(0x66, 0x7d6, 10));
        public static string Text103() => (CachedStrings[0x67] ?? DecodeString(0x67, 0x7e0, 5));
        public static string Text104() => (CachedStrings[0x68] ?? DecodeString(0x68, 0x7e5, 4));
        public static string Text105() => (CachedStrings[0x69] ?? DecodeString(0x69, 0x7e9, 10));
        public static string Text106() => (CachedStrings[0x6a] ?? DecodeString(0x6a, 0x7f3, 4));
        public static string Text107() => (CachedStrings[0x6b] ?? DecodeString(0x6b, 0x7f7, 20));
        public static string Text108() => (CachedStrings[0x6c] ?? DecodeString(0x6c, 0x80b, 0x10));
        public static string Text109() => (CachedStrings[0x6d] ?? DecodeString(0x6d, 0x81b, 0x1b));
        public static string Text110() => (CachedStrings[110] ?? DecodeString(110, 0x836, 4));
        public static string Text111() => (CachedStrings[0x6f] ?? DecodeString(0x6f, 0x83a, 2));
        public static string Text112() => (CachedStrings[0x70] ?? DecodeString(0x70, 0x83c, 6));
        public static string Text113() => (CachedStrings[0x71] ?? DecodeString(0x71, 0x842, 2));
        public static string Text114() => (CachedStrings[0x72] ?? DecodeString(0x72, 0x844, 8));
        public static string Text115() => (CachedStrings[0x73] ?? DecodeString(0x73, 0x84c, 4));
        public static string Text116() => (CachedStrings[0x74] ?? DecodeString(0x74, 0x850, 6));
        public static string Text117() => (CachedStrings[0x75] ?? DecodeString(0x75, 0x856, 12));
        /// <summary>
        /// A 66-byte slice (0x42). 0x862 + 0x42 = 0x8a4, where Text119 picks up.
        /// </summary>
        public static string Text118() => (CachedStrings[0x76] ?? DecodeString(0x76, 0x862, 0x42));
        public static string Text119() => (CachedStrings[0x77] ?? DecodeString(0x77, 0x8a4, 60));
        public static string Text120() => (CachedStrings[120] ?? DecodeString(120, 0x8e0, 0x42));
        /// <summary>
        /// 0x922 + 0x38 (56) = 0x95a, the start of Text122.
        /// </summary>
        public static string Text121() => (CachedStrings[0x79] ?? DecodeString(0x79, 0x922, 0x38));
        public static string Text122() => (CachedStrings[0x7a] ?? DecodeString(0x7a, 0x95a, 60));
        public static string Text123() => (CachedStrings[0x7b] ?? DecodeString(0x7b, 0x996, 14));
        public static string Text124() => (CachedStrings[0x7c] ?? DecodeString(0x7c, 0x9a4, 50));
        public static string Text125() => (CachedStrings[0x7d] ?? DecodeString(0x7d, 0x9d6, 7));
        public static string Text126() => (CachedStrings[0x7e] ?? DecodeString(0x7e, 0x9dd, 12));
        public static string Text127() => (CachedStrings[0x7f] ?? DecodeString(0x7f, 0x9e9, 10));
        public static string Text128() => (CachedStrings[0x80] ?? DecodeString(0x80, 0x9f3, 10));
        public static string Text129() => (CachedStrings[0x81] ?? DecodeString(0x81, 0x9fd, 8));
        public static string Text130() => (CachedStrings[130] ?? DecodeString(130, 0xa05, 6));
        public static string Text131() => (CachedStrings[0x83] ?? DecodeString(0x83, 0xa0b, 9));
        public static string Text132() => (CachedStrings[0x84] ?? DecodeString(0x84, 0xa14, 60));
        /// <summary>
        /// Single byte at 0xa50, just after Text132's 60 bytes from 0xa14.
        /// </summary>
        public static string Text133() => (CachedStrings[0x85] ?? DecodeString(0x85, 0xa50, 1));
        public static string Text134() => (CachedStrings[0x86] ?? DecodeString(0x86, 0xa51, 11));
        /// <summary>
        /// 0xa5c + 0x43 (67) = 0xa9f, the offset of Text136.
        /// </summary>
        public static string Text135() => (CachedStrings[0x87] ?? DecodeString(0x87, 0xa5c, 0x43));
        public static string Text136() => (CachedStrings[0x88] ?? DecodeString(0x88, 0xa9f, 0x1b));
        public static string Text137() => (CachedStrings[0x89] ?? DecodeString(0x89, 0xaba, 0x12));
        public static string Text138() => (CachedStrings[0x8a] ?? DecodeString(0x8a, 0xacc, 0x2e));
        public static string Text139() => (CachedStrings[0x8b] ?? DecodeString(0x8b, 0xafa, 0x1b));
        public static string Text140() => (CachedStrings[0x8c] ?? DecodeString(0x8c, 0xb15, 0x1b));
        public static string Text141() => (CachedStrings[0x8d] ?? DecodeString(0x8d, 0xb30, 0x22));
        public static string Text142() => (CachedStrings[0x8e] ?? DecodeString(0x8e, 0xb52, 0x2e));
        public static string Text143() => (CachedStrings[0x8f] ?? DecodeString(0x8f, 0xb80, 0x21));
        /// <summary>
        /// Text144 and Text146 through Text149 are two-byte slices. Text145 sits between them with
        /// seven bytes: 0xba3 + 7 = 0xbaa.
        /// </summary>
        public static string Text144() => (CachedStrings[0x90] ?? DecodeString(0x90, 0xba1, 2));
        public static string Text145() => (CachedStrings[0x91] ?? DecodeString(0x91, 0xba3, 7));
        public static string Text146() => (CachedStrings[0x92] ?? DecodeString(0x92, 0xbaa, 2));
        public static string Text147() => (CachedStrings[0x93] ?? DecodeString(0x93, 0xbac, 2));
        public static string Text148() => (CachedStrings[0x94] ?? DecodeString(0x94, 0xbae, 2));
        public static string Text149() => (CachedStrings[0x95] ?? DecodeString(0x95, 0xbb0, 2));
        public static string Text150() => (CachedStrings[150] ?? DecodeString(150, 0xbb2, 6));
        public static string Text151() => (CachedStrings[0x97] ?? DecodeString(0x97, 0xbb8, 9));
        public static string Text152() => (CachedStrings[0x98] ?? DecodeString(0x98, 0xbc1, 12));
        public static string Text153() => (CachedStrings[0x99] ?? DecodeString(0x99, 0xbcd, 9));
        public static string Text154() => (CachedStrings[0x9a] ?? DecodeString(0x9a, 0xbd6, 7));
        public static string Text155() => (CachedStrings[0x9b] ?? DecodeString(0x9b, 0xbdd, 4));
        public static string Text156() => (CachedStrings[0x9c] ?? DecodeString(0x9c, 0xbe1, 0x21));
        public static string Text157() => (CachedStrings[0x9d] ?? DecodeString(0x9d, 0xc02, 11));
        public static string Text158() => (CachedStrings[0x9e] ?? DecodeString(0x9e, 0xc0d, 7));
        public static string Text159() => (CachedStrings[0x9f] ?? DecodeString(0x9f, 0xc14, 8));
        public static string Text160() => (CachedStrings[160] ?? DecodeString(160, 0xc1c, 5));
        public static string Text161() => (CachedStrings[0xa1] ?? DecodeString(0xa1, 0xc21, 6));
        public static string Text162() => (CachedStrings[0xa2] ?? DecodeString(0xa2, 0xc27, 5));
        /// <summary>
        /// 0xc2c + 0x30 (48) = 0xc5c, where Text164 begins.
        /// </summary>
        public static string Text163() => (CachedStrings[0xa3] ?? DecodeString(0xa3, 0xc2c, 0x30));
        public static string Text164() => (CachedStrings[0xa4] ?? DecodeString(0xa4, 0xc5c, 15));
        public static string Text165() => (CachedStrings[0xa5] ?? DecodeString(0xa5, 0xc6b, 11));
        public static string Text166() => (CachedStrings[0xa6] ?? DecodeString(0xa6, 0xc76, 0x1c));
        public static string Text167() => (CachedStrings[0xa7] ?? DecodeString(0xa7, 0xc92, 0x2d));
        public static string Text168() => (CachedStrings[0xa8] ?? DecodeString(0xa8, 0xcbf, 15));
        public static string Text169() => (CachedStrings[0xa9] ?? DecodeString(0xa9, 0xcce, 4));
        /// <summary>
        /// A 55-byte slice (0x37). 0xcd2 + 0x37 = 0xd09, the start of Text171.
        /// </summary>
        public static string Text170() => (CachedStrings[170] ?? DecodeString(170, 0xcd2, 0x37));
        public static string Text171() => (CachedStrings[0xab] ?? DecodeString(0xab, 0xd09, 5));
        public static string Text172() => (CachedStrings[0xac] ?? DecodeString(0xac, 0xd0e, 8));
        public static string Text173() => (CachedStrings[0xad] ?? DecodeString(0xad, 0xd16, 11));
        public static string Text174() => (CachedStrings[0xae] ?? DecodeString(0xae, 0xd21, 7));
        public static string Text175() => (CachedStrings[0xaf] ?? DecodeString(0xaf, 0xd28, 50));
        public static string Text176() => (CachedStrings[0xb0] ?? DecodeString(0xb0, 0xd5a, 60));
        public static string Text177() => (CachedStrings[0xb1] ?? DecodeString(0xb1, 0xd96, 0x41));
        /// <summary>
        /// 0xdd7 + 0x3e (62) = 0xe15, the offset of Text179.
        /// </summary>
        public static string Text178() => (CachedStrings[0xb2] ?? DecodeString(0xb2, 0xdd7, 0x3e));
        public static string Text179() => (CachedStrings[0xb3] ?? DecodeString(0xb3, 0xe15, 0x43));
        public static string Text180() => (CachedStrings[0xb4] ?? DecodeString(0xb4, 0xe58, 50));
        /// <summary>
        /// Single byte at 0xe8a, right after Text180's 50 bytes from 0xe58.
        /// </summary>
        public static string Text181() => (CachedStrings[0xb5] ?? DecodeString(0xb5, 0xe8a, 1));
        public static string Text182() => (CachedStrings[0xb6] ?? DecodeString(0xb6, 0xe8b, 9));
        public static string Text183() => (CachedStrings[0xb7] ?? DecodeString(0xb7, 0xe94, 0x1a));
        public static string Text184() => (CachedStrings[0xb8] ?? DecodeString(0xb8, 0xeae, 0x31));
        /// <summary>
        /// 0xedf + 0x4a (74) = 0xf29, where the run of equal-sized slices starting at Text186
        /// begins.
        /// </summary>
        public static string Text185() => (CachedStrings[0xb9] ?? DecodeString(0xb9, 0xedf, 0x4a));
        /// <summary>
        /// From Text186 through Text228, every slice is 0x24 = 36 bytes, and each offset is the
        /// previous one plus 0x24; for example, 0xf29 + 0x24 = 0xf4d for Text187. These 43
        /// accessors cover 43 × 36 = 1548 bytes, from 0xf29 to 0x1534.
        /// </summary>
        public static string Text186() => (CachedStrings[0xba] ?? DecodeString(0xba, 0xf29, 0x24));
        public static string Text187() => (CachedStrings[0xbb] ?? DecodeString(0xbb, 0xf4d, 0x24));
        public static string Text188() => (CachedStrings[0xbc] ?? DecodeString(0xbc, 0xf71, 0x24));
        public static string Text189() => (CachedStrings[0xbd] ?? DecodeString(0xbd, 0xf95, 0x24));
        public static string Text190() => (CachedStrings[190] ?? DecodeString(190, 0xfb9, 0x24));
        public static string Text191() => (CachedStrings[0xbf] ?? DecodeString(0xbf, 0xfdd, 0x24));
        public static string Text192() => (CachedStrings[0xc0] ?? DecodeString(0xc0, 0x1001, 0x24));
        public static string Text193() => (CachedStrings[0xc1] ?? DecodeString(0xc1, 0x1025, 0x24));
        public static string Text194() => (CachedStrings[0xc2] ?? DecodeString(0xc2, 0x1049, 0x24));
        public static string Text195() => (CachedStrings[0xc3] ?? DecodeString(0xc3, 0x106d, 0x24));
        public static string Text196() => (CachedStrings[0xc4] ?? DecodeString(0xc4, 0x1091, 0x24));
        public static string Text197() => (CachedStrings[0xc5] ?? DecodeString(0xc5, 0x10b5, 0x24));
        public static string Text198() => (CachedStrings[0xc6] ?? DecodeString(0xc6, 0x10d9, 0x24));
        public static string Text199() => (CachedStrings[0xc7] ?? DecodeString(0xc7, 0x10fd, 0x24));
        public static string Text200() => (CachedStrings[200] ?? DecodeString(200, 0x1121, 0x24));
        public static string Text201() => (CachedStrings[0xc9] ?? DecodeString(0xc9, 0x1145, 0x24));
        public static string Text202() => (CachedStrings[0xca] ?? DecodeString(0xca, 0x1169, 0x24));
        public static string Text203() => (CachedStrings[0xcb] ?? DecodeString(0xcb, 0x118d, 0x24));
        public static string Text204() => (CachedStrings[0xcc] ?? DecodeString(0xcc, 0x11b1, 0x24));
        public static string Text205() => (CachedStrings[0xcd] ?? DecodeString(0xcd, 0x11d5, 0x24));
        public static string Text206() => (CachedStrings[0xce] ?? DecodeString(0xce, 0x11f9, 0x24));
        public static string Text207() => (CachedStrings[0xcf] ?? DecodeString(0xcf, 0x121d, 0x24));
        public static string Text208() => (CachedStrings[0xd0] ?? DecodeString(0xd0, 0x1241, 0x24));
        public static string Text209() => (CachedStrings[0xd1] ?? DecodeString(0xd1, 0x1265, 0x24));
        public static string Text210() => (CachedStrings[210] ?? DecodeString(210, 0x1289, 0x24));
        public static string Text211() => (CachedStrings[0xd3] ?? DecodeString(0xd3, 0x12ad, 0x24));
        public static string Text212() => (CachedStrings[0xd4] ?? DecodeString(0xd4, 0x12d1, 0x24));
        public static string Text213() => (CachedStrings[0xd5] ?? DecodeString(0xd5, 0x12f5, 0x24));
        public static string Text214() => (CachedStrings[0xd6] ?? DecodeString(0xd6, 0x1319, 0x24));
        public static string Text215() => (CachedStrings[0xd7] ?? DecodeString(0xd7, 0x133d, 0x24));
        public static string Text216() => (CachedStrings[0xd8] ?? DecodeString(0xd8, 0x1361, 0x24));
        public static string Text217() => (CachedStrings[0xd9] ?? DecodeString(0xd9, 0x1385, 0x24));
        public static string Text218() => (CachedStrings[0xda] ?? DecodeString(0xda, 0x13a9, 0x24));
        public static string Text219() => (CachedStrings[0xdb] ?? DecodeString(0xdb, 0x13cd, 0x24));
        public static string Text220() => (CachedStrings[220] ?? DecodeString(220, 0x13f1, 0x24));
        public static string Text221() => (CachedStrings[0xdd] ?? DecodeString(0xdd, 0x1415, 0x24));
        public static string Text222() => (CachedStrings[0xde] ?? DecodeString(0xde, 0x1439, 0x24));
        public static string Text223() => (CachedStrings[0xdf] ?? DecodeString(0xdf, 0x145d, 0x24));
        public static string Text224() => (CachedStrings[0xe0] ?? DecodeString(0xe0, 0x1481, 0x24));
        public static string Text225() => (CachedStrings[0xe1] ?? DecodeString(0xe1, 0x14a5, 0x24));
        public static string Text226() => (CachedStrings[0xe2] ?? DecodeString(0xe2, 0x14c9, 0x24));
        public static string Text227() => (CachedStrings[0xe3] ?? DecodeString(0xe3, 0x14ed, 0x24));
        /// <summary>
        /// Last slice of the 36-byte run: 0x1511 + 0x24 = 0x1535.
        /// </summary>
        public static string Text228() => (CachedStrings[0xe4] ?? DecodeString(0xe4, 0x1511, 0x24));
        /// <summary>
        /// Starts at 0x1535, directly after the 36-byte run, and covers eight bytes.
        /// </summary>
        public static string Text229() => (CachedStrings[0xe5] ?? DecodeString(0xe5, 0x1535, 8));
        public static string Text230() => (CachedStrings[230] ?? DecodeString(230, 0x153d, 10));
        public static string Text231() => (CachedStrings[0xe7] ?? DecodeString(0xe7, 0x1547, 11));
        public static string Text232() => (CachedStrings[0xe8] ?? DecodeString(0xe8, 0x1552, 7));
        public static string Text233() => (CachedStrings[0xe9] ?? DecodeString(0xe9, 0x1559, 6));
        public static string Text234() => (CachedStrings[0xea] ?? DecodeString(0xea, 0x155f, 3));
        public static string Text235() => (CachedStrings[0xeb] ?? DecodeString(0xeb, 0x1562, 11));
        public static string Text236() => (CachedStrings[0xec] ?? DecodeString(0xec, 0x156d, 11));
        public static string Text237() => (CachedStrings[0xed] ?? DecodeString(0xed, 0x1578, 11));
        public static string Text238() => (CachedStrings[0xee] ?? DecodeString(0xee, 0x1583, 10));
        public static string Text239() => (CachedStrings[0xef] ?? DecodeString(0xef, 0x158d, 12));
        public static string Text240() => (CachedStrings[240] ?? DecodeString(240, 0x1599, 8));
        /// <summary>
        /// Text241 and Text242 are four bytes each, at 0x15a1 and 0x15a5.
        /// </summary>
        public static string Text241() => (CachedStrings[0xf1] ?? DecodeString(0xf1, 0x15a1, 4));
        public static string Text242() => (CachedStrings[0xf2] ?? DecodeString(0xf2, 0x15a5, 4));
        public static string Text243() => (CachedStrings[0xf3] ?? DecodeString(0xf3, 0x15a9, 6));
        public static string Text244() => (CachedStrings[0xf4] ?? DecodeString(0xf4, 0x15af, 5));
        public static string Text245() => (CachedStrings[0xf5] ?? DecodeString(0xf5, 0x15b4, 5));
        public static string Text246() => (CachedStrings[0xf6] ?? DecodeString(0xf6, 0x15b9, 11));
        public static string Text247() => (CachedStrings[0xf7] ?? DecodeString(0xf7, 0x15c4, 9));
        public static string Text248() => (CachedStrings[0xf8] ?? DecodeString(0xf8, 0x15cd, 10));
        public static string Text249() => (CachedStrings[0xf9] ?? DecodeString(0xf9, 0x15d7, 0x11));
        public static string Text250() => (CachedStrings[250] ?? DecodeString(250, 0x15e8, 0x12));
        public static string Text251() => (CachedStrings[0xfb] ?? DecodeString(0xfb, 0x15fa, 15));
        public static string Text252() => (CachedStrings[0xfc] ?? DecodeString(0xfc, 0x1609, 30));
        public static string Text253() => (CachedStrings[0xfd] ?? DecodeString(0xfd, 0x1627, 3));
        public static string Text254() => (CachedStrings[0xfe] ?? DecodeString(0xfe, 0x162a, 6));
        public static string Text255() => (CachedStrings[0xff] ?? DecodeString(0xff, 0x1630, 4));
        public static string Text256() => (CachedStrings[0x100] ?? DecodeString(0x100, 0x1634, 10));
        public static string Text257() => (CachedStrings[0x101] ?? DecodeString(0x101, 0x163e, 12));
        public static string Text258() => (CachedStrings[0x102] ?? DecodeString(0x102, 0x164a, 9));
        public static string Text259() => (CachedStrings[0x103] ?? DecodeString(0x103, 0x1653, 10));
        public static string Text260() => (CachedStrings[260] ?? DecodeString(260, 0x165d, 10));
        public static string Text261() => (CachedStrings[0x105] ?? DecodeString(0x105, 0x1667, 11));
        public static string Text262() => (CachedStrings[0x106] ?? DecodeString(0x106, 0x1672, 6));
        public static string Text263() => (CachedStrings[0x107] ?? DecodeString(0x107, 0x1678, 10));
        public static string Text264() => (CachedStrings[0x108] ?? DecodeString(0x108, 0x1682, 8));
        public static string Text265() => (CachedStrings[0x109] ?? DecodeString(0x109, 0x168a, 10));
        public static string Text266() => (CachedStrings[0x10a] ?? DecodeString(0x10a, 0x1694, 9));
        public static string Text267() => (CachedStrings[0x10b] ?? DecodeString(0x10b, 0x169d, 12));
        public static string Text268() => (CachedStrings[0x10c] ?? DecodeString(0x10c, 0x16a9, 10));
        public static string Text269() => (CachedStrings[0x10d] ?? DecodeString(0x10d, 0x16b3, 12));
        public static string Text270() => (CachedStrings[270] ?? DecodeString(270, 0x16bf, 12));
        public static string Text271() => (CachedStrings[0x10f] ?? DecodeString(0x10f, 0x16cb, 12));
        public static string Text272() => (CachedStrings[0x110] ?? DecodeString(0x110, 0x16d7, 10));
        public static string Text273() => (CachedStrings[0x111] ?? DecodeString(0x111, 0x16e1, 8));
        public static string Text274() => (CachedStrings[0x112] ?? DecodeString(0x112, 0x16e9, 6));
        public static string Text275() => (CachedStrings[0x113] ?? DecodeString(0x113, 0x16ef, 8));
        /// <summary>
        /// Two bytes at 0x16f7, so Text277 begins at 0x16f9.
        /// </summary>
        public static string Text276() => (CachedStrings[0x114] ?? DecodeString(0x114, 0x16f7, 2));
        public static string Text277() => (CachedStrings[0x115] ?? DecodeString(0x115, 0x16f9, 3));
        public static string Text278() => (CachedStrings[0x116] ?? DecodeString(0x116, 0x16fc, 11));
        public static string Text279() => (CachedStrings[0x117] ?? DecodeString(0x117, 0x1707, 8));
        public static string Text280() => (CachedStrings[280] ?? DecodeString(280, 0x170f, 10));
        public static string Text281() => (CachedStrings[0x119] ?? DecodeString(0x119, 0x1719, 8));
        public static string Text282() => (CachedStrings[0x11a] ?? DecodeString(0x11a, 0x1721, 8));
        public static string Text283() => (CachedStrings[0x11b] ?? DecodeString(0x11b, 0x1729, 9));
        public static string Text284() => (CachedStrings[0x11c] ?? DecodeString(0x11c, 0x1732, 11));
        public static string Text285() => (CachedStrings[0x11d] ?? DecodeString(0x11d, 0x173d, 13));
        public static string Text286() => (CachedStrings[0x11e] ?? DecodeString(0x11e, 0x174a, 8));
        public static string Text287() => (CachedStrings[0x11f] ?? DecodeString(0x11f, 0x1752, 9));
        public static string Text288() => (CachedStrings[0x120] ?? DecodeString(0x120, 0x175b, 11));
        public static string Text289() => (CachedStrings[0x121] ?? DecodeString(0x121, 0x1766, 15));
        public static string Text290() => (CachedStrings[290] ?? DecodeString(290, 0x1775, 5));
        public static string Text291() => (CachedStrings[0x123] ?? DecodeString(0x123, 0x177a, 0x13));
        public static string Text292() => (CachedStrings[0x124] ?? DecodeString(0x124, 0x178d, 0x15));
        public static string Text293() => (CachedStrings[0x125] ?? DecodeString(0x125, 0x17a2, 0x16));
        public static string Text294() => (CachedStrings[0x126] ?? DecodeString(0x126, 0x17b8, 7));
        public static string Text295() => (CachedStrings[0x127] ?? DecodeString(0x127, 0x17bf, 12));
        public static string Text296() => (CachedStrings[0x128] ?? DecodeString(0x128, 0x17cb, 8));
        public static string Text297() => (CachedStrings[0x129] ?? DecodeString(0x129, 0x17d3, 14));
        public static string Text298() => (CachedStrings[0x12a] ?? DecodeString(0x12a, 0x17e1, 9));
        /// <summary>
        /// At 97 bytes (0x61), this is the longest slice in the table. 0x17ea + 0x61 = 0x184b, the
        /// start of Text300.
        /// </summary>
        public static string Text299() => (CachedStrings[0x12b] ?? DecodeString(0x12b, 0x17ea, 0x61));
        public static string Text300() => (CachedStrings[0x12c] ?? DecodeString(0x12c, 0x184b, 60));
        public static string Text301() => (CachedStrings[0x12d] ?? DecodeString(0x12d, 0x1887, 0x10));
        public static string Text302() => (CachedStrings[0x12e] ?? DecodeString(0x12e, 0x1897, 6));
        public static string Text303() => (CachedStrings[0x12f] ?? DecodeString(0x12f, 0x189d, 5));
        public static string Text304() => (CachedStrings[0x130] ?? DecodeString(0x130, 0x18a2, 0x1d));
        public static string Text305() => (CachedStrings[0x131] ?? DecodeString(0x131, 0x18bf, 0x21));
        public static string Text306() => (CachedStrings[0x132] ?? DecodeString(0x132, 0x18e0, 0x2d));
        public static string Text307() => (CachedStrings[0x133] ?? DecodeString(0x133, 0x190d, 30));
        public static string Text308() => (CachedStrings[0x134] ?? DecodeString(0x134, 0x192b, 20));
        /// <summary>
        /// 0x193f + 0x54 (84) = 0x1993, where Text310 begins.
        /// </summary>
        public static string Text309() => (CachedStrings[0x135] ?? DecodeString(0x135, 0x193f, 0x54));
        public static string Text310() => (CachedStrings[310] ?? DecodeString(310, 0x1993, 0x12));
        public static string Text311() => (CachedStrings[0x137] ?? DecodeString(0x137, 0x19a5, 0x21));
        public static string Text312() => (CachedStrings[0x138] ?? DecodeString(0x138, 0x19c6, 0x1f));
        public static string Text313() => (CachedStrings[0x139] ?? DecodeString(0x139, 0x19e5, 0x1c));
        public static string Text314() => (CachedStrings[0x13a] ?? DecodeString(0x13a, 0x1a01, 0x19));
        public static string Text315() => (CachedStrings[0x13b] ?? DecodeString(0x13b, 0x1a1a, 9));
        public static string Text316() => (CachedStrings[0x13c] ?? DecodeString(0x13c, 0x1a23, 14));
        public static string Text317() => (CachedStrings[0x13d] ?? DecodeString(0x13d, 0x1a31, 12));
        public static string Text318() => (CachedStrings[0x13e] ?? DecodeString(0x13e, 0x1a3d, 11));
        public static string Text319() => (CachedStrings[0x13f] ?? DecodeString(0x13f, 0x1a48, 8));
        public static string Text320() => (CachedStrings[320] ?? DecodeString(320, 0x1a50, 11));
        /// <summary>
        /// Three bytes from 0x1a5b, ending just before Text322 at 0x1a5e.
        /// </summary>
        public static string Text321() => (CachedStrings[0x141] ?? DecodeString(0x141, 0x1a5b, 3));
        public static string Text322() => (CachedStrings[0x142] ?? DecodeString(0x142, 0x1a5e, 8));
        public static string Text323() => (CachedStrings[0x143] ?? DecodeString(0x143, 0x1a66, 11));
        public static string Text324() => (CachedStrings[0x144] ?? DecodeString(0x144, 0x1a71, 10));
        public static string Text325() => (CachedStrings[0x145] ?? DecodeString(0x145, 0x1a7b, 2));
        public static string Text326() => (CachedStrings[0x146] ?? DecodeString(0x146, 0x1a7d, 13));
        public static string Text327() => (CachedStrings[0x147] ?? DecodeString(0x147, 0x1a8a, 4));
        public static string Text328() => (CachedStrings[0x148] ?? DecodeString(0x148, 0x1a8e, 0x17));
        public static string Text329() => (CachedStrings[0x149] ?? DecodeString(0x149, 0x1aa5, 0x11));
        public static string Text330() => (CachedStrings[330] ?? DecodeString(330, 0x1ab6, 0x17));
        public static string Text331() => (CachedStrings[0x14b] ?? DecodeString(0x14b, 0x1acd, 5));
        public static string Text332() => (CachedStrings[0x14c] ?? DecodeString(0x14c, 0x1ad2, 6));
        public static string Text333() => (CachedStrings[0x14d] ?? DecodeString(0x14d, 0x1ad8, 6));
        public static string Text334() => (CachedStrings[0x14e] ?? DecodeString(0x14e, 0x1ade, 5));
        public static string Text335() => (CachedStrings[0x14f] ?? DecodeString(0x14f, 0x1ae3, 7));
        public static string Text336() => (CachedStrings[0x150] ?? DecodeString(0x150, 0x1aea, 13));
        public static string Text337() => (CachedStrings[0x151] ?? DecodeString(0x151, 0x1af7, 15));
        public static string Text338() => (CachedStrings[0x152] ?? DecodeString(0x152, 0x1b06, 15));
        public static string Text339() => (CachedStrings[0x153] ?? DecodeString(0x153, 0x1b15, 15));
        /// <summary>
        /// 0x1b24 + 0x37 (55) = 0x1b5b, the start of Text341.
        /// </summary>
        public static string Text340() => (CachedStrings[0x154] ?? DecodeString(0x154, 0x1b24, 0x37));
        /// <summary>
        /// Text341 and Text342 are both 65 bytes (0x41): 0x1b5b + 0x41 = 0x1b9c, and 0x1b9c + 0x41
        /// = 0x1bdd.
        /// </summary>
        public static string Text341() => (CachedStrings[0x155] ?? DecodeString(0x155, 0x1b5b, 0x41));
        public static string Text342() => (CachedStrings[0x156] ?? DecodeString(0x156, 0x1b9c, 0x41));
        public static string Text343() => (CachedStrings[0x157] ?? DecodeString(0x157, 0x1bdd, 0x21));
        public static string Text344() => (CachedStrings[0x158] ?? DecodeString(0x158, 0x1bfe, 0x21));
        /// <summary>
        /// Single byte at 0x1c1f, directly after Text344's 33 bytes from 0x1bfe.
        /// </summary>
        public static string Text345() => (CachedStrings[0x159] ?? DecodeString(0x159, 0x1c1f, 1));
        public static string Text346() => (CachedStrings[0x15a] ?? DecodeString(0x15a, 0x1c20, 6));
        /// <summary>
        /// Text347 and Text348 are two bytes each, at 0x1c26 and 0x1c28.
        /// </summary>
        public static string Text347() => (CachedStrings[0x15b] ?? DecodeString(0x15b, 0x1c26, 2));
        public static string Text348() => (CachedStrings[0x15c] ?? DecodeString(0x15c, 0x1c28, 2));
        public static string Text349() => (CachedStrings[0x15d] ?? DecodeString(0x15d, 0x1c2a, 0x15));
        public static string Text350() => (CachedStrings[350] ?? DecodeString(350, 0x1c3f, 0x11));
        public static string Text351() => (CachedStrings[0x15f] ?? DecodeString(0x15f, 0x1c50, 10));
        public static string Text352() => (CachedStrings[0x160] ?? DecodeString(0x160, 0x1c5a, 10));
        public static string Text353() => (CachedStrings[0x161] ?? DecodeString(0x161, 0x1c64, 9));
        public static string Text354() => (CachedStrings[0x162] ?? DecodeString(0x162, 0x1c6d, 15));
        public static string Text355() => (CachedStrings[0x163] ?? DecodeString(0x163, 0x1c7c, 13));
        public static string Text356() => (CachedStrings[0x164] ?? DecodeString(0x164, 0x1c89, 15));
        public static string Text357() => (CachedStrings[0x165] ?? DecodeString(0x165, 0x1c98, 0x18));
        public static string Text358() => (CachedStrings[0x166] ?? DecodeString(0x166, 0x1cb0, 15));
        public static string Text359() => (CachedStrings[0x167] ?? DecodeString(0x167, 0x1cbf, 11));
        public static string Text360() => (CachedStrings[0x168] ?? DecodeString(0x168, 0x1cca, 8));
        public static string Text361() => (CachedStrings[0x169] ?? DecodeString(0x169, 0x1cd2, 0x15));
        public static string Text362() => (CachedStrings[0x16a] ?? DecodeString(0x16a, 0x1ce7, 6));
        public static string Text363() => (CachedStrings[0x16b] ?? DecodeString(0x16b, 0x1ced, 9));
        public static string Text364() => (CachedStrings[0x16c] ?? DecodeString(0x16c, 0x1cf6, 11));
        public static string Text365() => (CachedStrings[0x16d] ?? DecodeString(0x16d, 0x1d01, 4));
        public static string Text366() => (CachedStrings[0x16e] ?? DecodeString(0x16e, 0x1d05, 0x1c));
        public static string Text367() => (CachedStrings[0x16f] ?? DecodeString(0x16f, 0x1d21, 7));
        public static string Text368() => (CachedStrings[0x170] ?? DecodeString(0x170, 0x1d28, 10));
        public static string Text369() => (CachedStrings[0x171] ?? DecodeString(0x171, 0x1d32, 7));
        public static string Text370() => (CachedStrings[0x172] ?? DecodeString(0x172, 0x1d39, 8));
        public static string Text371() => (CachedStrings[0x173] ?? DecodeString(0x173, 0x1d41, 9));
        public static string Text372() => (CachedStrings[0x174] ?? DecodeString(0x174, 0x1d4a, 9));
        public static string Text373() => (CachedStrings[0x175] ?? DecodeString(0x175, 0x1d53, 14));
        public static string Text374() => (CachedStrings[0x176] ?? DecodeString(0x176, 0x1d61, 8));
        public static string Text375() => (CachedStrings[0x177] ?? DecodeString(0x177, 0x1d69, 10));
        public static string Text376() => (CachedStrings[0x178] ?? DecodeString(0x178, 0x1d73, 12));
        /// <summary>
        /// 0x1d7f + 0x27 (39) = 0x1da6, the offset of Text378.
        /// </summary>
        public static string Text377() => (CachedStrings[0x179] ?? DecodeString(0x179, 0x1d7f, 0x27));
        /// <summary>
        /// Text378, Text379 and Text380 are one byte each, at 0x1da6, 0x1da7 and 0x1da8.
        /// </summary>
        public static string Text378() => (CachedStrings[0x17a] ?? DecodeString(0x17a, 0x1da6, 1));
        public static string Text379() => (CachedStrings[0x17b] ?? DecodeString(0x17b, 0x1da7, 1));
        public static string Text380() => (CachedStrings[0x17c] ?? DecodeString(0x17c, 0x1da8, 1));
        public static string Text381() => (CachedStrings[0x17d] ?? DecodeString(0x17d, 0x1da9, 6));
        public static string Text382() => (CachedStrings[0x17e] ?? DecodeString(0x17e, 0x1daf, 5));
        public static string Text383() => (CachedStrings[0x17f] ?? DecodeString(0x17f, 0x1db4, 5));
        public static string Text384() => (CachedStrings[0x180] ?? DecodeString(0x180, 0x1db9, 5));
        public static string Text385() => (CachedStrings[0x181] ?? DecodeString(0x181, 0x1dbe, 4));
        public static string Text386() => (CachedStrings[0x182] ?? DecodeString(0x182, 0x1dc2, 4));
        public static string Text387() => (CachedStrings[0x183] ?? DecodeString(0x183, 0x1dc6, 6));
        public static string Text388() => (CachedStrings[0x184] ?? DecodeString(0x184, 0x1dcc, 6));
        public static string Text389() => (CachedStrings[0x185] ?? DecodeString(0x185, 0x1dd2, 6));
        public static string Text390() => (CachedStrings[390] ?? DecodeString(390, 0x1dd8, 6));
        public static string Text391() => (CachedStrings[0x187] ?? DecodeString(0x187, 0x1dde, 4));
        public static string Text392() => (CachedStrings[0x188] ?? DecodeString(0x188, 0x1de2, 5));
        public static string Text393() => (CachedStrings[0x189] ?? DecodeString(0x189, 0x1de7, 4));
        public static string Text394() => (CachedStrings[0x18a] ?? DecodeString(0x18a, 0x1deb, 11));
        public static string Text395() => (CachedStrings[0x18b] ?? DecodeString(0x18b, 0x1df6, 8));
        public static string Text396() => (CachedStrings[0x18c] ?? DecodeString(0x18c, 0x1dfe, 6));
        public static string Text397() => (CachedStrings[0x18d] ?? DecodeString(0x18d, 0x1e04, 3));
        public static string Text398() => (CachedStrings[0x18e] ?? DecodeString(0x18e, 0x1e07, 5));
        /// <summary>
        /// Two bytes at 0x1e0c, so Text400 starts at 0x1e0e.
        /// </summary>
        public static string Text399() => (CachedStrings[0x18f] ?? DecodeString(0x18f, 0x1e0c, 2));
        /// <summary>
        /// Slot 400 is written in decimal here. It still equals the accessor's number, which is
        /// 0x190.
        /// </summary>
        public static string Text400() => (CachedStrings[400] ?? DecodeString(400, 0x1e0e, 0x13));
        public static string Text401() => (CachedStrings[0x191] ?? DecodeString(0x191, 0x1e21, 8));
        public static string Text402() => (CachedStrings[0x192] ?? DecodeString(0x192, 0x1e29, 8));
        public static string Text403() => (CachedStrings[0x193] ?? DecodeString(0x193, 0x1e31, 5));
        public static string Text404() => (CachedStrings[0x194] ?? DecodeString(0x194, 0x1e36, 13));
        public static string Text405() => (CachedStrings[0x195] ?? DecodeString(0x195, 0x1e43, 14));
        public static string Text406() => (CachedStrings[0x196] ?? DecodeString(0x196, 0x1e51, 0x12));
        public static string Text407() => (CachedStrings[0x197] ?? DecodeString(0x197, 0x1e63, 0x1b));
        public static string Text408() => (CachedStrings[0x198] ?? DecodeString(0x198, 0x1e7e, 7));
        public static string Text409() => (CachedStrings[0x199] ?? DecodeString(0x199, 0x1e85, 12));
        public static string Text410() => (CachedStrings[410] ?? DecodeString(410, 0x1e91, 20));
        public static string Text411() => (CachedStrings[0x19b] ?? DecodeString(0x19b, 0x1ea5, 10));
        public static string Text412() => (CachedStrings[0x19c] ?? DecodeString(0x19c, 0x1eaf, 5));
        public static string Text413() => (CachedStrings[0x19d] ?? DecodeString(0x19d, 0x1eb4, 4));
        public static string Text414() => (CachedStrings[0x19e] ?? DecodeString(0x19e, 0x1eb8, 13));
        public static string Text415() => (CachedStrings[0x19f] ?? DecodeString(0x19f, 0x1ec5, 0x15));
        public static string Text416() => (CachedStrings[0x1a0] ?? DecodeString(0x1a0, 0x1eda, 7));
        public static string Text417() => (CachedStrings[0x1a1] ?? DecodeString(0x1a1, 0x1ee1, 6));
        public static string Text418() => (CachedStrings[0x1a2] ?? DecodeString(0x1a2, 0x1ee7, 12));
        public static string Text419() => (CachedStrings[0x1a3] ?? DecodeString(0x1a3, 0x1ef3, 12));
        /// <summary>
        /// The index 420 matches the accessor's number. The same literal appears in Text19 as a
        /// byte offset, but the two uses are unrelated.
        /// </summary>
        public static string Text420() => (CachedStrings[420] ?? DecodeString(420, 0x1eff, 12));
        public static string Text421() => (CachedStrings[0x1a5] ?? DecodeString(0x1a5, 0x1f0b, 6));
        /// <summary>
        /// The last accessor reads slot 0x1a6 (422) and the final six bytes, ending at 0x1f11 + 6 =
        /// 7959. These two values set the minimum sizes of CachedStrings and EncodedBytes.
        /// </summary>
        public static string Text422() => (CachedStrings[0x1a6] ?? DecodeString(0x1a6, 0x1f11, 6));
    }
}
