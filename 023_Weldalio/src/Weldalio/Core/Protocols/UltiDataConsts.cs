namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The UTID and period helpers of the V1 packs in the int form their callers (DataResponseV1,
    /// the V1 requests) use. The UTID ones are HdV1Const's.
    /// </summary>
    internal static class UltiDataConsts
    {
        public static int UTID_REALID(int x) => (int)HdV1Const.UTID_REALID((uint)x);

        /// <summary>A period's base: its high byte (the level-2 periods 7169 ... 7177 have base 7168).</summary>
        public static int PD_BASE(ushort period) => period & 0xFF00;
    }

    /// <summary>The key of a push's field layout in DataResponseV1's cache: its return id and stock count.</summary>
    internal static class KeyBuilder
    {
        public static string Build(uint retId, ushort stockNum) => retId + "," + stockNum;
    }
}
