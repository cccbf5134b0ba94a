namespace Weldalio.Core.Protocols
{
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// One entry of an HD file's index (<see cref="HdV1IndexHead"/>): the security of a run of
    /// records. Its fields are the ones ProtocolReader reads
    /// (market, code, first record, record count), laid out as 121's HdFile reads the same entry
    /// of a V2 order file: 24 bytes, the market id byte, 15 bytes of ASCII code (zero-padded), two ints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct HdV1BucketIndex
    {
        public byte Market;

        private fixed byte m_szCode[15];

        public int RecordBegin;

        public int RecordCount;

        public string Code
        {
            get
            {
                fixed (byte* code = m_szCode)
                {
                    return Encoding.ASCII.GetString(code, 15).Split('\0')[0];
                }
            }
        }
    }
}
