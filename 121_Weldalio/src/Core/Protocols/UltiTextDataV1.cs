using System.Runtime.InteropServices;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Head of the V1 information-tree reply, after its 4-byte prefix: the count of items that
    /// follow. Its layout is read from DataCenterExtension's parser, the only reader.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UltiTextDataV1
    {
        public ushort ItemCount;
    }

    /// <summary>
    /// One node of the information tree: its id, its parent's id and its info type, then the byte
    /// lengths of the four GBK texts that follow it (name, link, extension, appendix).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UltiTextDataItemV1
    {
        public ushort node_id;
        public ushort parent_node_id;
        public uint type;
        public ushort name_length;
        public ushort url_length;
        public ushort extension_length;
        public ushort appendix_length;
    }
}
