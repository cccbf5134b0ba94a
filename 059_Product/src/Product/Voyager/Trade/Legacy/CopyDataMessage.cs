/*
 * Holds one received copy-data message with its source window handle, message id and UTC receive
 * and processing times.
 */
using System;

namespace Product.Voyager.Trade.Legacy
{
    class CopyDataMessage
    {
        public string? TradeMessage { get; set; }

        public DateTime ReceivedAt { get; set; }

        public int SourceHwnd { get; set; }

        public DateTime? ProcessedAt { get; set; }

        public int CopyDataMessgeId { get; set; }

        public string ProtocalName { get; set; } = string.Empty;

        public CopyDataMessage(int sourceWnd, int cPYDATA_HQ_DATA)
        {
            SourceHwnd = sourceWnd;
            CopyDataMessgeId = cPYDATA_HQ_DATA;
            ReceivedAt = DateTime.UtcNow;
        }

        public void MarkAsProcessed()
        {
            ProcessedAt = DateTime.UtcNow;
        }

        /// <summary>
        /// Returns 0 until MarkAsProcessed is called; a message processed 250.7 ms after receipt
        /// gives 250, since the cast truncates.
        /// </summary>
        public long GetProcessingDurationMs()
        {
            return ProcessedAt.HasValue
                ? (long)(ProcessedAt.Value - ReceivedAt).TotalMilliseconds
                : 0;
        }
    }
}
