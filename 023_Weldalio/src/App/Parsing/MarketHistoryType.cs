/*
 * Declares byte-packed structures for binary packet, frame and record headers, plus small enums of
 * numeric codes. Pack = 1 removes padding, so each struct's size is the plain sum of its fields.
 */
namespace App.Parsing
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// With no padding this header is 18 bytes: three ushorts, a uint, then four ushorts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct PacketHeader
    {
        internal ushort Major;
        internal ushort Minor;
        internal ushort Flags;
        internal uint SequenceNumber;
        internal ushort Reserved;
        internal ushort Checksum;
        internal ushort Length;
        internal ushort Padding;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Frame
    {
        internal PayloadBuffer Payload;
        internal ushort PayloadCount;
        internal ushort FrameChecksum;
        internal ushort FrameFlags;

        /// <summary>
        /// Size = 30 reserves 30 bytes even though only one byte field is declared, so a Frame
        /// totals 36 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 30)]
        public unsafe struct PayloadBuffer
        {
            public byte Data;
        }
    }

    /// <summary>
    /// Packed, this record header is 17 bytes, and Offset and Timestamp are left unaligned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RecordHeader
    {
        public ushort RecordType;
        public int Offset;
        public uint RecordLength;
        public ushort RecordChecksum;
        public int Timestamp;
        public byte Status;
    }

    internal enum DepthLevel
    {
        LevelNone = 0x00,
        LevelNormal = 0x100,
        LevelDeep = 0x200
    }

    /// <summary>
    /// ModeFast and ModeFull have the same numeric values as DepthLevel.LevelNormal and LevelDeep.
    /// </summary>
    internal enum TransferMode
    {
        ModeNone = 0x000,
        ModeFast = 0x100,
        ModeFull = 0x200,
    }

    internal enum ChannelKind
    {
        Spot = 0x0001,
        Futures = 0x0002,
        Options = 0x0003
    }

    internal enum PacketKind
    {
        Header = 0x0001,
        Body = 0x0002,
        Trailer = 0x0003,
        Footer = 0x0004
    }
}
