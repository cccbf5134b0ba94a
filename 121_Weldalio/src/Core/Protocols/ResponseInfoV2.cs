using System.Runtime.InteropServices;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Low byte of ResponseInfoV2.FormatFlag: how the records of a V2 reply are written.
    /// </summary>
    public enum DataFormatV2
    {
        Binary = 0,
        GbkString = 1,
        HxFile = 2,
    }

    /// <summary>
    /// High byte of ResponseInfoV2.FormatFlag: how the records of a V2 reply are compressed
    /// (0 for none, as DataResponseV2.IsCompress reads it).
    /// </summary>
    public enum CompressMethodV2
    {
        None = 0,
        Zlib = 0x0100,
        Snappy = 0x0200,
    }

    /// <summary>
    /// The fixed info that starts the body of a V2 reply (BinaryPackLayoutV2 reads it in place);
    /// the records follow it, TotalRecordsLength bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ResponseInfoV2
    {
        public int InstanceID;
        public uint BizRspType;
        public int FormatFlag;
        public int RecordCount;
        public int TotalRecordsLength;
    }
}
