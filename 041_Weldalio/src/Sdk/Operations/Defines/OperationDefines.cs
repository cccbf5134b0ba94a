/*
 * Binds a set of names to fixed integer IDs, held as static readonly fields.
 */
namespace Weldalio.Sdk.Operations.Defines
{
    public class OperationDefines
    {
        /// <summary>
        /// Because these are static readonly and not const, they are read at run time and cannot be
        /// used as constant case labels.
        /// </summary>
        public static readonly int UsaPageID = 1758, RecommendedStock = 1632, Level2Audit = 1730, UsaStockSubID = 1627, TraceIDControl = 1724, Trace = 1748, PerformanceMonitor = 1746
            , TimeSharing = 1651, TrendPriceCage = 1757,
            DownShiftHSMarket = 1762, DownShiftZJMarket = 1763, MicrosoftUpdate = 1764, Danmaku = 1770, Https = 1766, WeldalioTable = 1767, WeldalioTableOptimizedRendering = 1784, LGTRevision = 1769, HqV1Support = 1777, UKstock = 1776;
    }
}
