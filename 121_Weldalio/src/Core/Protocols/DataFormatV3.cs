namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// A V3 reply's "rettype", named by DataFormatExtension.Formats.
    /// </summary>
    public enum DataFormatV3
    {
        HqFile,
        HdFile,
        Json,
        Xml,
        Csv,
        Ini,
        String,
        CStruct,
    }

    /// <summary>
    /// A V3 reply's "zip" (BinaryPackLayoutV3.CompressionMethod).
    /// </summary>
    public enum CompressMethodV3
    {
        None,
        Null,
        Zlib,
        Snappy,
    }
}
