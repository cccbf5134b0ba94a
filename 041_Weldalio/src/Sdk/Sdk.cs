/*
 * Defines string keys, grouped into a Hong Kong class and a US class, that other code can use to
 * look up second- and third-level pages by name. Both classes hold only static readonly fields and
 * have no methods or shared state. Since the fields are readonly rather than const, they are not
 * compile-time constants, so they cannot serve as switch case labels or attribute arguments. Other
 * assemblies read the values at run time. No two values across the two classes are equal.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// The keys use two prefixes, "Product.HongKong." and "Product.HK.", so any code that groups
    /// keys by prefix must accept both.
    /// </summary>
    public static class HongKongSecondAndThirdPageKeys
    {
        public static readonly string WoLunNiuXiong = "Product.HongKong.WoLunNiuXiong";
        public static readonly string HongKongBlocks = "Product.HongKong.HongKongBlocks";
        public static readonly string HongKongETF = "Product.HongKong.HongKongETF";
        /// <summary>
        /// The key ends in "Filter", not in the field's name, so a lookup must use this value
        /// rather than rebuild the key from the field name.
        /// </summary>
        public static readonly string WoLunNiuXiongShaiXuan = "Product.HongKong.WoLunNiuXiongFilter";
        public static readonly string LunZhengDaShiFenXi = "Product.HongKong.LunZhengDaShiFenXi";
        public static readonly string NiuXiongJieHuoFenBu = "Product.HongKong.NiuXiongJieHuoFenBu";
        public static readonly string JalsavanIndex = "Product.HK.JalsavanIndex";
        /// <summary>
        /// This key and the two below drop the "Index" ending that their field names carry. This
        /// key also shares its last segment with UsaSecondAndThirdPageKeys.HY, but the two keys are
        /// kept apart by "HK" versus "Usa".
        /// </summary>
        public static readonly string HYIndex = "Product.HK.HY";
        public static readonly string GNIndex = "Product.HK.GN";
        public static readonly string TSIndex = "Product.HK.TS";
    }

    /// <summary>
    /// The keys take three shapes: "Product.&lt;name&gt;", "Common.&lt;name&gt;" and
    /// "Product.Usa.&lt;name&gt;". Code that filters keys by prefix has to allow for all three.
    /// </summary>
    public static class UsaSecondAndThirdPageKeys
    {
        /// <summary>
        /// This key, WellKnownUsa and UsaETF sit directly under "Product." with no ".Usa." segment.
        /// </summary>
        public static readonly string AllUsa = "Product.AllUsa";

        /// <summary>
        /// This key, UsaDZCFG, UsaNZCFG and UsaZGG sit under "Common." rather than "Product.".
        /// </summary>
        public static readonly string UsaBPCFG = "Common.UsaBPCFG";

        public static readonly string UsaDZCFG = "Common.UsaDZCFG";

        public static readonly string UsaNZCFG = "Common.UsaNZCFG";

        public static readonly string WellKnownUsa = "Product.WellKnownUsa";

        public static readonly string UsaZGG = "Common.UsaZGG";

        public static readonly string UsaETF = "Product.UsaETF";

        /// <summary>
        /// From here to the end, each value is "Product.Usa." followed by the field name unchanged,
        /// so renaming one of these fields leaves its key as it was.
        /// </summary>
        public static readonly string DPZS = "Product.Usa.DPZS";

        public static readonly string LSZS = "Product.Usa.LSZS";

        public static readonly string KHZS = "Product.Usa.KHZS";

        public static readonly string BPWB = "Product.Usa.BPWB";

        public static readonly string NSDK = "Product.Usa.NSDK";

        public static readonly string DQS = "Product.Usa.DQS";

        public static readonly string HY = "Product.Usa.HY";

        public static readonly string GQFDCTZXT = "Product.Usa.GQFDCTZXT";

        public static readonly string SWKJZY = "Product.Usa.SWKJZY";

        public static readonly string RCSHXFP = "Product.Usa.RCSHXFP";

        public static readonly string FRCSHXFP = "Product.Usa.FRCSHXFP";

        public static readonly string DXYW = "Product.Usa.DXYW";

        public static readonly string SYTRQ = "Product.Usa.SYTRQ";

        public static readonly string GY = "Product.Usa.GY";

        public static readonly string YLBJ = "Product.Usa.YLBJ";

        public static readonly string YCL = "Product.Usa.YCL";

        public static readonly string NY = "Product.Usa.NY";

        public static readonly string XXJS = "Product.Usa.XXJS";

        public static readonly string JR = "Product.Usa.JR";

        public static readonly string FDC = "Product.Usa.FDC";

        public static readonly string KQY = "Product.Usa.KQY";

        public static readonly string Global = "Product.Usa.Global";

        public static readonly string XXSC = "Product.Usa.XXSC";

        public static readonly string FDGJ = "Product.Usa.FDGJ";

        public static readonly string DZ = "Product.Usa.DZ";

        public static readonly string Other = "Product.Usa.Other";

        public static readonly string DYZ = "Product.Usa.DYZ";

        public static readonly string American = "Product.Usa.American";

        public static readonly string Europe = "Product.Usa.Europe";

        public static readonly string Asina = "Product.Usa.Asina";

        public static readonly string GJ = "Product.Usa.GJ";

        public static readonly string England = "Product.Usa.England";

        public static readonly string Germany = "Product.Usa.Germany";

        public static readonly string Japan = "Product.Usa.Japan";

        public static readonly string America = "Product.Usa.America";

        public static readonly string China = "Product.Usa.China";

        public static readonly string SZ = "Product.Usa.SZ";

        public static readonly string WPG = "Product.Usa.WPG";

        public static readonly string XPG = "Product.Usa.XPG";

        public static readonly string ZPG = "Product.Usa.ZPG";

        public static readonly string DPG = "Product.Usa.DPG";

        public static readonly string WH = "Product.Usa.WH";

        public static readonly string YB = "Product.Usa.YB";

        public static readonly string RMB = "Product.Usa.RMB";

        public static readonly string RY = "Product.Usa.RY";

        public static readonly string OY = "Product.Usa.OY";

        public static readonly string MY = "Product.Usa.MY";

        public static readonly string DZSP = "Product.Usa.DZSP";

        public static readonly string QTSP = "Product.Usa.QTSP";

        public static readonly string BY = "Product.Usa.BY";

        public static readonly string HJ = "Product.Usa.HJ";

        public static readonly string TRQ = "Product.Usa.TRQ";

        public static readonly string SY = "Product.Usa.SY";

        /// <summary>
        /// This is the last key in the class and follows the same "Product.Usa.&lt;name&gt;" form
        /// as those above.
        /// </summary>
        public static readonly string ZQ = "Product.Usa.ZQ";
    }
}
