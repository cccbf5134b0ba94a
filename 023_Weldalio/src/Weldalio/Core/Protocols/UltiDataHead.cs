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

        /// <summary>The data's period; its base (UltiDataConsts.PD_BASE) 7168 marks level-2 data.</summary>
        public ushort nPeriod;

        public UltiDataHead(uint id, short subType, uint options)
        {
            nType = HdV1Const.ULTIMATEDATA;
            nHeadLength = (short)Marshal.SizeOf(typeof(UltiDataHead));
            lId = id;
            lOptions = options;
            nSubType = subType;
            nPeriod = 0;
        }

        /// <summary>The head's bytes as they go on the wire (the reply packer of DataResponseV1).</summary>
        public byte[] ConvertToByteArray()
        {
            var bytes = new byte[Marshal.SizeOf(typeof(UltiDataHead))];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(this, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return bytes;
        }
    }
}
