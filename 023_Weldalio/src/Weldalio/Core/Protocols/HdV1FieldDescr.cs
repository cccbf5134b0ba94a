using System.Runtime.InteropServices;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// One field descriptor of an HD record file: FieldCount of them follow the 16-byte
    /// <see cref="HdV1FileFlag"/>. The field id (the quote field), its type (the HdV1Const.DTE_*
    /// bits, 0x7000) and its width in a record; the fields lie in a record in descriptor order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HdV1FieldDescr
    {
        public uint m_lFieldID;

        public ushort m_nType;

        public ushort m_nWidth;
    }
}
