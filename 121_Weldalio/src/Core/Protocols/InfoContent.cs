using System.Runtime.InteropServices;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Head of an information reply (DataFormatV2.Binary), after its 4-byte length: the count of
    /// items that follow, each a PacketHeader and its four GBK texts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InfoHead
    {
        public ushort ItemCount;
    }

    /// <summary>
    /// One item of an information reply: its name, link, extra text and appendix.
    /// </summary>
    public class InfoContent
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string Extra { get; set; }
        public string Appendix { get; set; }
    }

    /// <summary>
    /// The head of one item of an information reply: the byte lengths of the GBK texts that follow
    /// it, in the order name, link, extra text, appendix.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InfoItem
    {
        public ushort NameLength;
        public ushort UrlLength;
        public ushort ExtraLength;
        public ushort AppendixLength;
    }
}
