/*
 * Holds a list of event points tied to chart times. Each carries a title, a URL, candle prices, a
 * previous close, a range and a weight.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Interface
{
    public class KxydSeriesPoint
    {
        public DateTime date_time;
        public long info_time;
        public string titile = string.Empty;
        public string url = string.Empty;
        public double close;
        public double hight;
        public double low;
        public double open;
        public double pre;
        public double percentage;
        public int weight;
        public double range_max;
        public double range_min;
        public string Summary = string.Empty;
        /// <summary>
        /// Leaves numbers at zero and strings empty. percentage is not computed here, so it stays
        /// 0.
        /// </summary>
        public KxydSeriesPoint()
        {
            info_time = 0;
        }

        public KxydSeriesPoint(int Wight, DateTime time, long info_time, string Title, string url, double close,
            double hight, double low, double open, double max, double min, double preClose)
        {
            this.info_time = info_time;
            this.titile = Title;
            this.date_time = time;
            this.url = url;
            this.close = close;
            this.hight = hight;
            this.low = low;
            this.open = open;
            this.range_max = max;
            this.range_min = min;
            this.pre = preClose;
            // This is the percent change from preClose: close 11 and preClose 10 give 10. A
            // preClose of 0 yields an infinite or NaN value rather than an error.
            this.percentage = (close - pre) / pre * 100;
            this.weight = Wight;
        }
    }

    public class KLineUnusualDataSet : SeriesDataSet
    {
        public List<KxydSeriesPoint> PointCollections = new List<KxydSeriesPoint>();
        public override void Clear()
        {
            PointCollections.Clear();
        }
    }
}
