/*
 * Data holder with six double values: total transaction volume and count, plus separate more-side
 * and less-side volumes and counts.
 */
namespace Weldalio.Widgets
{
    internal class PriceVolumeDetail
    {
        public double TransactionVolume { get; set; }
        /// <summary>
        /// Counts are stored as double, like the volumes.
        /// </summary>
        public double TransactionTimes { get; set; }
        public double MoreSideTransactionVolumeCount { get; set; }
        public double LessSideTransactionVolumeCount { get; set; }
        public double MoreSideTransationTimes { get; set; }
        public double LessSideTransactionTimes { get; set; }
    }
}
