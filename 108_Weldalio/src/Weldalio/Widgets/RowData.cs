#region 

using System;

#endregion

namespace Weldalio.Widgets
{
    /// <summary>
    /// One trade row of the history table. Quantities are stored as doubles even when they are
    /// counts.
    /// </summary>
    class RowData
    {
        public DateTime Time { get; set; } //time
        public double Latest { get; set; } //latest
        public double Volclass { get; set; } //Volume classification
        public double LatestTransactionVolume { get; set; }//Latest transaction quantity
        public double PositionIncrease { get; set; }//Open Interest in ten thousand
        public double TransactionCount { get; set; }//Number of transactions
        public bool IsBad { get; set; }//Is it a large order or a ball cancellation
    }
}
