/*
 * Holds one candle's time, prices and transaction value. RealLow, RealHigh and sourcePrice are not
 * set by the constructor and stay 0 until assigned.
 */
using System;

namespace Weldalio.DataVisualization.Interface
{
    public class CandlePoint
    {
        public DateTime date_time;

        public double high;

        public double open;

        public double low;

        public double close;

        public double transaction;

        // 绘制期权一字线的时候原始价
        public double sourcePrice;

        public double RealLow;
        public double RealHigh;

        /// <summary>
        /// The parameters run high, low, open, close, which differs from the field order.
        /// </summary>
        public CandlePoint(DateTime date_time, double high, double low, double open, double close,
            double transaction = 0.0)
        {
            this.date_time = date_time;
            this.high = high;
            this.low = low;
            this.open = open;
            this.close = close;
            this.transaction = transaction;
        }
    }
}
