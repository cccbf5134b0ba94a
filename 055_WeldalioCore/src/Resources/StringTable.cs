/*
 * Stores 108 strings in one masked byte array, which the static constructor unmasks in place, and
 * hands each string out through its own getter. GetStringN looks in CachedStrings[N]. On a miss it
 * calls Decode with that string's byte offset and byte count, and Decode reads the slice as UTF-8,
 * caches it and returns it. The static constructor runs before any static member is first used, so
 * the unmasking is done before any getter's first decode. The slices lie back to back: each begins
 * where the one before ends, from offset 0 to 835, the array's length.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Resources
{
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  internal class StringTable
  {
    /// <summary>
    /// After the static constructor, holds the unmasked UTF-8 bytes of all 108 strings, 835 in all.
    /// Every getter's offset and count index into it, so changing its contents or length moves the
    /// slices.
    /// </summary>
    internal static byte[] EncodedData;
    /// <summary>
    /// Slot N stays null until GetStringN first runs and then keeps the decoded string; each
    /// getter's ?? treats a null slot as not yet decoded.
    /// </summary>
    internal static string[] CachedStrings;

    /// <summary>
    /// Reads count bytes from offset as UTF-8 and stores the text at index before returning it, so
    /// later getter calls for that index skip decoding. Offset plus count must not exceed the
    /// array's length, and index must be under 108, or the call throws. Counts are in bytes, not
    /// characters, so a string with multi-byte characters has fewer chars than its count.
    /// </summary>
    private static string Decode(int index, int offset, int count)
    {
      // Encoding.UTF8 by default replaces malformed byte sequences with U+FFFD rather than
      // throwing, so a slice cut inside a multi-byte character still decodes without error.
      string value = Encoding.UTF8.GetString(StringTable.EncodedData, offset, count);
      StringTable.CachedStrings[index] = value;
      return value;
    }

    /// <summary>
    /// The pattern every getter shares: the first call finds slot 0 null, decodes bytes 0 through 6
    /// (offset 0, count 7) and caches them; later calls return the cached string without reading
    /// EncodedData.
    /// </summary>
    public static string GetString0() => StringTable.CachedStrings[0] ?? StringTable.Decode(0, 0, 7);

    /// <summary>
    /// Starts at 7, where string 0's seven bytes end, and takes 19 bytes, stopping before offset
    /// 26.
    /// </summary>
    public static string GetString1() => StringTable.CachedStrings[1] ?? StringTable.Decode(1, 7, 19);

    public static string GetString2() => StringTable.CachedStrings[2] ?? StringTable.Decode(2, 26, 7);

    /// <summary>
    /// 46 bytes from 33 reach offset 78, and string 4 then begins at 79.
    /// </summary>
    public static string GetString3() => StringTable.CachedStrings[3] ?? StringTable.Decode(3, 33, 46);

    /// <summary>
    /// The longest slice, 81 bytes, covering offsets 79 through 159.
    /// </summary>
    public static string GetString4() => StringTable.CachedStrings[4] ?? StringTable.Decode(4, 79, 81);

    /// <summary>
    /// Strings 5 and 6 are single bytes at 160 and 161.
    /// </summary>
    public static string GetString5() => StringTable.CachedStrings[5] ?? StringTable.Decode(5, 160, 1);

    public static string GetString6() => StringTable.CachedStrings[6] ?? StringTable.Decode(6, 161, 1);

    /// <summary>
    /// A zero-length slice: offset 162 with count 0 yields a zero-length string, which is not null
    /// and so is cached like any other. String 8 starts at the same offset 162.
    /// </summary>
    public static string GetString7() => StringTable.CachedStrings[7] ?? StringTable.Decode(7, 162, 0);

    /// <summary>
    /// 59 bytes from offset 162, the offset string 7 also used, ending at 220.
    /// </summary>
    public static string GetString8() => StringTable.CachedStrings[8] ?? StringTable.Decode(8, 162, 59);

    public static string GetString9() => StringTable.CachedStrings[9] ?? StringTable.Decode(9, 221, 34);

    public static string GetString10() => StringTable.CachedStrings[10] ?? StringTable.Decode(10, 255, 2);

    public static string GetString11() => StringTable.CachedStrings[11] ?? StringTable.Decode(11, 257, 5);

    public static string GetString12() => StringTable.CachedStrings[12] ?? StringTable.Decode(12, 262, 7);

    public static string GetString13() => StringTable.CachedStrings[13] ?? StringTable.Decode(13, 269, 21);

    public static string GetString14() => StringTable.CachedStrings[14] ?? StringTable.Decode(14, 290, 12);

    /// <summary>
    /// Strings 15 through 22 are eight 5-byte slices laid end to end, from 302 to 341.
    /// </summary>
    public static string GetString15() => StringTable.CachedStrings[15] ?? StringTable.Decode(15, 302, 5);

    public static string GetString16() => StringTable.CachedStrings[16] ?? StringTable.Decode(16, 307, 5);

    public static string GetString17() => StringTable.CachedStrings[17] ?? StringTable.Decode(17, 312, 5);

    public static string GetString18() => StringTable.CachedStrings[18] ?? StringTable.Decode(18, 317, 5);

    public static string GetString19() => StringTable.CachedStrings[19] ?? StringTable.Decode(19, 322, 5);

    public static string GetString20() => StringTable.CachedStrings[20] ?? StringTable.Decode(20, 327, 5);

    public static string GetString21() => StringTable.CachedStrings[21] ?? StringTable.Decode(21, 332, 5);

    public static string GetString22() => StringTable.CachedStrings[22] ?? StringTable.Decode(22, 337, 5);

    public static string GetString23() => StringTable.CachedStrings[23] ?? StringTable.Decode(23, 342, 12);

    public static string GetString24() => StringTable.CachedStrings[24] ?? StringTable.Decode(24, 354, 3);

    public static string GetString25() => StringTable.CachedStrings[25] ?? StringTable.Decode(25, 357, 6);

    /// <summary>
    /// Strings 26 through 34 are nine 2-byte slices, from 363 to 380.
    /// </summary>
    public static string GetString26() => StringTable.CachedStrings[26] ?? StringTable.Decode(26, 363, 2);

    public static string GetString27() => StringTable.CachedStrings[27] ?? StringTable.Decode(27, 365, 2);

    public static string GetString28() => StringTable.CachedStrings[28] ?? StringTable.Decode(28, 367, 2);

    public static string GetString29() => StringTable.CachedStrings[29] ?? StringTable.Decode(29, 369, 2);

    public static string GetString30() => StringTable.CachedStrings[30] ?? StringTable.Decode(30, 371, 2);

    public static string GetString31() => StringTable.CachedStrings[31] ?? StringTable.Decode(31, 373, 2);

    public static string GetString32() => StringTable.CachedStrings[32] ?? StringTable.Decode(32, 375, 2);

    public static string GetString33() => StringTable.CachedStrings[33] ?? StringTable.Decode(33, 377, 2);

    public static string GetString34() => StringTable.CachedStrings[34] ?? StringTable.Decode(34, 379, 2);

    public static string GetString35() => StringTable.CachedStrings[35] ?? StringTable.Decode(35, 381, 4);

    public static string GetString36() => StringTable.CachedStrings[36] ?? StringTable.Decode(36, 385, 5);

    public static string GetString37() => StringTable.CachedStrings[37] ?? StringTable.Decode(37, 390, 4);

    public static string GetString38() => StringTable.CachedStrings[38] ?? StringTable.Decode(38, 394, 4);

    public static string GetString39() => StringTable.CachedStrings[39] ?? StringTable.Decode(39, 398, 4);

    public static string GetString40() => StringTable.CachedStrings[40] ?? StringTable.Decode(40, 402, 2);

    public static string GetString41() => StringTable.CachedStrings[41] ?? StringTable.Decode(41, 404, 3);

    public static string GetString42() => StringTable.CachedStrings[42] ?? StringTable.Decode(42, 407, 3);

    public static string GetString43() => StringTable.CachedStrings[43] ?? StringTable.Decode(43, 410, 3);

    public static string GetString44() => StringTable.CachedStrings[44] ?? StringTable.Decode(44, 413, 2);

    public static string GetString45() => StringTable.CachedStrings[45] ?? StringTable.Decode(45, 415, 2);

    public static string GetString46() => StringTable.CachedStrings[46] ?? StringTable.Decode(46, 417, 2);

    public static string GetString47() => StringTable.CachedStrings[47] ?? StringTable.Decode(47, 419, 3);

    public static string GetString48() => StringTable.CachedStrings[48] ?? StringTable.Decode(48, 422, 3);

    public static string GetString49() => StringTable.CachedStrings[49] ?? StringTable.Decode(49, 425, 3);

    public static string GetString50() => StringTable.CachedStrings[50] ?? StringTable.Decode(50, 428, 4);

    public static string GetString51() => StringTable.CachedStrings[51] ?? StringTable.Decode(51, 432, 4);

    public static string GetString52() => StringTable.CachedStrings[52] ?? StringTable.Decode(52, 436, 5);

    public static string GetString53() => StringTable.CachedStrings[53] ?? StringTable.Decode(53, 441, 4);

    public static string GetString54() => StringTable.CachedStrings[54] ?? StringTable.Decode(54, 445, 3);

    public static string GetString55() => StringTable.CachedStrings[55] ?? StringTable.Decode(55, 448, 6);

    public static string GetString56() => StringTable.CachedStrings[56] ?? StringTable.Decode(56, 454, 7);

    public static string GetString57() => StringTable.CachedStrings[57] ?? StringTable.Decode(57, 461, 8);

    public static string GetString58() => StringTable.CachedStrings[58] ?? StringTable.Decode(58, 469, 8);

    public static string GetString59() => StringTable.CachedStrings[59] ?? StringTable.Decode(59, 477, 8);

    /// <summary>
    /// Strings 60 and 61 are 9 bytes each, covering 485 through 502.
    /// </summary>
    public static string GetString60() => StringTable.CachedStrings[60] ?? StringTable.Decode(60, 485, 9);

    public static string GetString61() => StringTable.CachedStrings[61] ?? StringTable.Decode(61, 494, 9);

    public static string GetString62() => StringTable.CachedStrings[62] ?? StringTable.Decode(62, 503, 6);

    public static string GetString63() => StringTable.CachedStrings[63] ?? StringTable.Decode(63, 509, 6);

    public static string GetString64() => StringTable.CachedStrings[64] ?? StringTable.Decode(64, 515, 6);

    public static string GetString65() => StringTable.CachedStrings[65] ?? StringTable.Decode(65, 521, 6);

    public static string GetString66() => StringTable.CachedStrings[66] ?? StringTable.Decode(66, 527, 6);

    /// <summary>
    /// Strings 67 through 69 are 4 bytes each from 533, and strings 70 through 72 are 5 bytes each
    /// from 545.
    /// </summary>
    public static string GetString67() => StringTable.CachedStrings[67] ?? StringTable.Decode(67, 533, 4);

    public static string GetString68() => StringTable.CachedStrings[68] ?? StringTable.Decode(68, 537, 4);

    public static string GetString69() => StringTable.CachedStrings[69] ?? StringTable.Decode(69, 541, 4);

    public static string GetString70() => StringTable.CachedStrings[70] ?? StringTable.Decode(70, 545, 5);

    public static string GetString71() => StringTable.CachedStrings[71] ?? StringTable.Decode(71, 550, 5);

    public static string GetString72() => StringTable.CachedStrings[72] ?? StringTable.Decode(72, 555, 5);

    public static string GetString73() => StringTable.CachedStrings[73] ?? StringTable.Decode(73, 560, 6);

    public static string GetString74() => StringTable.CachedStrings[74] ?? StringTable.Decode(74, 566, 4);

    public static string GetString75() => StringTable.CachedStrings[75] ?? StringTable.Decode(75, 570, 4);

    public static string GetString76() => StringTable.CachedStrings[76] ?? StringTable.Decode(76, 574, 5);

    public static string GetString77() => StringTable.CachedStrings[77] ?? StringTable.Decode(77, 579, 5);

    public static string GetString78() => StringTable.CachedStrings[78] ?? StringTable.Decode(78, 584, 5);

    public static string GetString79() => StringTable.CachedStrings[79] ?? StringTable.Decode(79, 589, 6);

    public static string GetString80() => StringTable.CachedStrings[80] ?? StringTable.Decode(80, 595, 2);

    public static string GetString81() => StringTable.CachedStrings[81] ?? StringTable.Decode(81, 597, 2);

    public static string GetString82() => StringTable.CachedStrings[82] ?? StringTable.Decode(82, 599, 2);

    public static string GetString83() => StringTable.CachedStrings[83] ?? StringTable.Decode(83, 601, 2);

    public static string GetString84() => StringTable.CachedStrings[84] ?? StringTable.Decode(84, 603, 2);

    /// <summary>
    /// A one-byte slice at 605, just after the 2-byte strings 80 through 84, which end at 604.
    /// </summary>
    public static string GetString85() => StringTable.CachedStrings[85] ?? StringTable.Decode(85, 605, 1);

    /// <summary>
    /// 25 bytes, offsets 606 through 630.
    /// </summary>
    public static string GetString86() => StringTable.CachedStrings[86] ?? StringTable.Decode(86, 606, 25);

    public static string GetString87() => StringTable.CachedStrings[87] ?? StringTable.Decode(87, 631, 8);

    public static string GetString88() => StringTable.CachedStrings[88] ?? StringTable.Decode(88, 639, 4);

    /// <summary>
    /// Strings 89 and 91 are both 23 bytes long, with the 2-byte string 90 at 666 between them.
    /// </summary>
    public static string GetString89() => StringTable.CachedStrings[89] ?? StringTable.Decode(89, 643, 23);

    public static string GetString90() => StringTable.CachedStrings[90] ?? StringTable.Decode(90, 666, 2);

    public static string GetString91() => StringTable.CachedStrings[91] ?? StringTable.Decode(91, 668, 23);

    public static string GetString92() => StringTable.CachedStrings[92] ?? StringTable.Decode(92, 691, 10);

    public static string GetString93() => StringTable.CachedStrings[93] ?? StringTable.Decode(93, 701, 6);

    public static string GetString94() => StringTable.CachedStrings[94] ?? StringTable.Decode(94, 707, 3);

    public static string GetString95() => StringTable.CachedStrings[95] ?? StringTable.Decode(95, 710, 6);

    public static string GetString96() => StringTable.CachedStrings[96] ?? StringTable.Decode(96, 716, 4);

    /// <summary>
    /// 19 bytes, offsets 720 through 738.
    /// </summary>
    public static string GetString97() => StringTable.CachedStrings[97] ?? StringTable.Decode(97, 720, 19);

    public static string GetString98() => StringTable.CachedStrings[98] ?? StringTable.Decode(98, 739, 11);

    public static string GetString99() => StringTable.CachedStrings[99] ?? StringTable.Decode(99, 750, 6);

    /// <summary>
    /// 17 bytes, offsets 756 through 772.
    /// </summary>
    public static string GetString100() => StringTable.CachedStrings[100] ?? StringTable.Decode(100, 756, 17);

    public static string GetString101() => StringTable.CachedStrings[101] ?? StringTable.Decode(101, 773, 13);

    public static string GetString102() => StringTable.CachedStrings[102] ?? StringTable.Decode(102, 786, 1);

    public static string GetString103() => StringTable.CachedStrings[103] ?? StringTable.Decode(103, 787, 7);

    public static string GetString104() => StringTable.CachedStrings[104] ?? StringTable.Decode(104, 794, 12);

    public static string GetString105() => StringTable.CachedStrings[105] ?? StringTable.Decode(105, 806, 9);

    public static string GetString106() => StringTable.CachedStrings[106] ?? StringTable.Decode(106, 815, 9);

    /// <summary>
    /// The last slice: 11 bytes from 824 end at 834, the array's final byte, since 824 + 11 equals
    /// the length 835. A string appended to the table would begin at 835.
    /// </summary>
    public static string GetString107() => StringTable.CachedStrings[107] ?? StringTable.Decode(107, 824, 11);

    /// <summary>
    /// Runs once, before the first access to any static member of the class, so it finishes before
    /// any getter reaches the cache or the bytes. It sizes the cache first, then fills the byte
    /// array and unmasks it.
    /// </summary>
    static StringTable()
    {
      // 108 slots match GetString0 through GetString107; an index of 108 or more would throw
      // IndexOutOfRangeException.
      StringTable.CachedStrings = new string[108];
      // The masked form of all 835 bytes, 41 rows of 20 plus a last row of 15. Each string's slice
      // is one contiguous run within it.
      StringTable.EncodedData = new byte[]
      {
        195, 197, 204, 204, 214, 230, 200, 228, 204, 199, 197, 217, 239, 195, 64, 29, 55, 83, 59, 4,
        90, 7, 6, 90, 27, 9, 214, 216, 211, 219, 208, 252, 238, 205, 225, 236, 226, 235, 197, 233,
        103, 60, 5, 104, 39, 60, 97, 25, 50, 115, 20, 26, 123, 4, 40, 189, 162, 235, 235, 161,
        172, 207, 172, 232, 202, 198, 200, 217, 150, 148, 221, 215, 186, 219, 157, 193, 3, 97, 97, 161,
        155, 143, 153, 184, 142, 150, 186, 148, 151, 159, 148, 209, 191, 179, 18, 68, 106, 46, 127, 123,
        38, 79, 91, 40, 114, 126, 47, 125, 74, 33, 83, 101, 60, 104, 77, 60, 86, 89, 53, 88,
        95, 53, 70, 97, 49, 77, 80, 156, 110, 200, 168, 171, 203, 146, 191, 200, 171, 174, 197, 150,
        148, 194, 172, 163, 211, 190, 181, 220, 182, 143, 6, 29, 2, 75, 75, 1, 12, 111, 12, 72,
        41, 45, 76, 104, 122, 110, 77, 125, 107, 83, 111, 110, 106, 224, 191, 154, 242, 181, 185, 35,
        62, 249, 156, 166, 247, 190, 135, 247, 184, 162, 242, 128, 218, 86, 19, 89, 19, 67, 76, 136,
        246, 204, 132, 217, 230, 46, 10, 1, 31, 3, 49, 29, 152, 234, 204, 64, 9, 66, 13, 93,
        86, 146, 201, 230, 175, 194, 197, 0, 10, 114, 124, 53, 57, 115, 122, 25, 126, 58, 104, 101,
        191, 210, 241, 189, 227, 198, 21, 25, 180, 198, 224, 108, 45, 102, 41, 120, 135, 209, 192, 132,
        237, 225, 255, 253, 231, 224, 233, 224, 234, 226, 197, 214, 206, 222, 202, 215, 158, 236, 200, 220,
        220, 215, 209, 195, 210, 151, 224, 220, 231, 238, 241, 240, 247, 246, 193, 192, 230, 231, 200, 201,
        235, 234, 225, 235, 183, 238, 235, 227, 246, 178, 255, 243, 232, 251, 189, 229, 225, 253, 245, 184,
        128, 155, 141, 135, 177, 154, 159, 151, 138, 188, 131, 143, 156, 143, 187, 145, 141, 145, 153, 166,
        148, 143, 26, 106, 82, 21, 101, 121, 19, 90, 99, 19, 100, 126, 134, 230, 143, 41, 80, 103,
        37, 92, 101, 242, 247, 244, 246, 246, 233, 232, 236, 234, 235, 236, 229, 238, 234, 224, 231, 226,
        224, 142, 175, 229, 87, 102, 103, 82, 30, 82, 123, 86, 18, 94, 100, 90, 22, 90, 105, 94,
        10, 70, 107, 12, 109, 14, 12, 110, 3, 6, 99, 2, 6, 122, 5, 120, 57, 70, 61, 68,
        63, 58, 65, 62, 50, 78, 54, 49, 85, 66, 69, 86, 67, 94, 89, 75, 83, 80, 82, 73,
        90, 68, 85, 84, 93, 83, 85, 76, 140, 252, 205, 142, 212, 208, 89, 139, 245, 198, 135, 219,
        217, 86, 84, 131, 237, 222, 159, 195, 193, 77, 76, 155, 229, 214, 151, 203, 201, 65, 68, 147,
        221, 238, 175, 243, 241, 126, 126, 125, 164, 212, 229, 166, 252, 248, 118, 112, 106, 189, 207, 252,
        185, 229, 227, 184, 218, 213, 182, 198, 224, 178, 197, 253, 77, 17, 23, 79, 50, 39, 75, 23,
        29, 70, 13, 2, 65, 29, 27, 64, 3, 15, 95, 3, 1, 142, 89, 53, 52, 128, 85, 57,
        48, 130, 81, 61, 12, 186, 189, 108, 6, 9, 191, 189, 103, 11, 6, 183, 182, 98, 12, 3,
        114, 47, 58, 124, 20, 62, 200, 244, 241, 248, 165, 118, 49, 5, 165, 165, 13, 76, 122, 216,
        219, 8, 75, 127, 209, 211, 7, 70, 116, 156, 212, 152, 129, 202, 133, 179, 174, 181, 175, 183,
        176, 185, 179, 187, 184, 217, 176, 148, 190, 170, 230, 141, 175, 187, 173, 140, 178, 170, 134, 168,
        163, 171, 160, 129, 187, 175, 185, 247, 166, 178, 176, 180, 188, 183, 181, 169, 137, 190, 176, 155,
        75, 70, 77, 109, 79, 91, 77, 3, 115, 86, 79, 85, 67, 97, 77, 64, 86, 95, 124, 88,
        74, 94, 18, 69, 95, 95, 89, 85, 114, 86, 64, 84, 36, 95, 122, 104, 106, 106, 74, 100,
        103, 111, 100, 69, 103, 115, 101, 43, 98, 118, 116, 111, 127, 115, 105, 120, 77, 103, 105, 97,
        115, 100, 96, 103, 3, 5, 15, 0, 0, 27, 8, 2, 23, 1, 12, 4, 10, 8, 10, 2,
        62, 26, 12, 24, 80, 50, 29, 15, 25, 22, 4, 53, 23, 3, 21, 91, 50, 38, 36, 26,
        38, 32, 62, 57, 18, 49, 47, 44, 54, 51, 43, 41, 62, 4, 49, 61, 13, 55, 61, 47,
        55, 16, 63, 36, 56, 35, 4, 48, 216, 254, 198, 192, 218, 235, 201, 206, 203, 206, 193, 205,
        226, 206, 195, 204, 206, 200, 133, 194, 142, 194, 129, 198, 131, 206, 193, 196, 217, 195, 209, 234,
        241, 187, 245, 242, 191, 242, 202, 228, 231, 239, 228, 222, 253, 183, 249, 241, 232, 250, 252, 252,
        193, 228, 172, 224, 251, 228, 245, 255, 245, 246, 253, 202, 145, 219, 149
      };
      // Unmasks in place: each byte is XORed with its own position and with 170. Only the low 8
      // bits of the index survive the byte cast, so position 300 uses 44 ^ 170, which is 134, the
      // same mask as position 44. XOR undoes itself, so a second pass would restore the masked
      // bytes; the loop must run exactly once and before any Decode.
      for (int index = 0; index < StringTable.EncodedData.Length; ++index)
        StringTable.EncodedData[index] = (byte) (StringTable.EncodedData[index] ^ index ^ 170);
    }
  }
}
