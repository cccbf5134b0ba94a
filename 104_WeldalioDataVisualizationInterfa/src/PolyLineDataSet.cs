using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 折线图的打点
    /// </summary>
    public class PolyLinePoint
    {
        public PolyLinePoint() { Value = 0.0; }
        public PolyLinePoint(double value, DateTime dateTime)
        {
            Value = value;
            DateTime = dateTime;
        }
        public PolyLinePoint(double value, DateTime dateTime, int index) : this(value, dateTime)
        {
            Index = index;
        }

        /// <summary>
        /// The point's place in its caller's data (063's candle time belt: in its close cache).
        /// </summary>
        public int Index { get; set; }

        public double Value { get; set; }
        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// 线图的数据层
    /// </summary>
    public class PolyLineDataSet : SeriesDataSet
    {
        public List<PolyLinePoint> Points = new List<PolyLinePoint>();
        public bool IsEmpty => Points.Count == 0;
        // 063's candle time belt reads these under these names.
        public List<PolyLinePoint> points => Points;
        public double highest => Highest;
        public double lowest => Lowest;
        public override void Clear()
        {
            Points.Clear();
        }

        public double Highest
        {
            get
            {
                if (Points.Count <= 0)
                    return 0;
                // NaN counts as 0 here, so an all-negative series with NaN gaps has a highest of
                // 0.
                return Points.Max(cp => double.IsNaN(cp.Value) ? 0: cp.Value);
            }
        }

        public double Lowest
        {
            get
            {
                if (Points.Count <= 0)
                    return 0;

                // NaN values are skipped; if every value is NaN the MaxValue sentinel is turned
                // back into 0.
                var ans = Points.Min(cp => double.IsNaN(cp.Value) ? double.MaxValue : cp.Value);
                if (ans == double.MaxValue)
                    ans = 0;
                return ans;
            }
        }
    }
}
