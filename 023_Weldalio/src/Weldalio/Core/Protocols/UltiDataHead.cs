namespace Weldalio.Core.Protocols
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The head of one V1 reply or request block: an <see cref="UltiReplyData"/> follows it at
    /// nHeadLength bytes from its start (UltiDataPackLayout, PackMessage). Its fields
    /// are the ones those readers take, in the order they read them, each the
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

        /// <summary>
        /// A request's operation (high byte: 0x02 add, 0x03 cancel a subscription) and its subtype
        /// or subscription group (low byte), as DataSessionV1 and TickSubscribeOperation set it.
        /// </summary>
        public ushort OperCode;

        /// <summary>When the head was made (ticks), or the caller's business send time.</summary>
        public long lTimeStamp;

        public UltiDataHead(uint id, short subType, uint options)
            : this(id, subType, 0, options, 0)
        {
        }

        public UltiDataHead(uint id, short subType, ushort operCode, uint options)
            : this(id, subType, operCode, options, 0)
        {
        }

        /// <summary>A request head of a business subtype: id, subtype and operation, no options.</summary>
        public static UltiDataHead Create(EBusinessID businessId, ushort operCode, uint id)
        {
            return new UltiDataHead(id, (short)businessId, operCode, 0u);
        }

        /// <summary>The request head in the argument order its callers give: id, subtype, operation, options, period.</summary>
        public UltiDataHead(uint id, short subType, ushort operCode, uint options, uint period)
        {
            nType = HdV1Const.ULTIMATEDATA;
            nHeadLength = (short)Marshal.SizeOf(typeof(UltiDataHead));
            lId = id;
            lOptions = options;
            nSubType = subType;
            nPeriod = (ushort)period;
            OperCode = operCode;
            lTimeStamp = System.DateTime.Now.Ticks;
        }

        public System.DateTime TimeStamp
        {
            get => new System.DateTime(lTimeStamp);
            set => lTimeStamp = value.Ticks;
        }

        /// <summary>The head's bytes as they go on the wire (the reply packer of DataResponseV1).</summary>
        public byte[] ConvertToByteArray()
        {
            return WeldalioHelper.StructToBytes(this);
        }
    }
}
