namespace Weldalio.Core.Protocols
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The head of one V1 reply or request block: an <see cref="UltiReplyData"/> follows it at
    /// nHeadLength bytes from its start (UltiDataPackLayout, PackMessage). No file of the project
    /// held it; its fields are the ones those readers take, in the order they read them, each the
    /// width its name and its readers give (n: 16 bits, l: 32 bits), packed like UltiReplyData.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UltiDataHead
    {
        /// <summary>HdV1Const.UT_DATA of it is ULTIMATEDATA for a data block.</summary>
        public ushort nType;

        public short nHeadLength;

        /// <summary>The request's UTID (HdV1Const.UTID_*), the pack's instance id.</summary>
        public uint lId;

        public uint lOptions;

        public short nSubType;

        public UltiDataHead(uint id, short subType, uint options)
        {
            nType = HdV1Const.ULTIMATEDATA;
            nHeadLength = (short)Marshal.SizeOf(typeof(UltiDataHead));
            lId = id;
            lOptions = options;
            nSubType = subType;
        }
    }
}
