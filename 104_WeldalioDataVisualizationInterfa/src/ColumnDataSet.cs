/*
 * Holds columns that each span from beginValue to endValue at one time and are drawn with their
 * own pen. It reports the highest and lowest value any column reaches. Both extremes are
 * recomputed by scanning every column on each read, and both return 0 for an empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;

namespace Weldalio.DataVisualization.Interface
{
    public class ColumnPonit
    {
        public DateTime date_time;
        public Pen Pen;
        public double beginValue;
        public double endValue;
        public bool isFill;
        public Brush fillBrush;
        public double columnWidth = -1;
        /// <summary>
        /// fillBrush is not set here and stays null until assigned.
        /// </summary>
        public ColumnPonit(DateTime date_time, double begin_value, double end_value, Pen pen, bool isFill = false, double columnWidth = -1)
        {
            this.beginValue = begin_value;
            this.endValue = end_value;
            this.date_time = date_time;
            this.Pen = pen;
            this.isFill = isFill;
            this.columnWidth = columnWidth;
        }
    }

    public class ColumnDataSet : SeriesDataSet
    {
        public List<ColumnPonit> points = new List<ColumnPonit>();

        public bool is_empty => points.Count == 0;
        public override void Clear()
        {
            points.Clear();
        }

        public double highest
        {
            get
            {
                if (points.Count <= 0)
                    return 0;

                // Each column contributes its larger end. For example, a column from 3 to 7 and
                // one from 9 to 2 give 9.
                double highest = points.Max(cp =>
                {
                    return Math.Max(cp.beginValue, cp.endValue);
                });
                // Equals, unlike ==, is true for NaN, so a NaN result returns 0.
                if (!highest.Equals(Double.NaN))
                {
                    return highest;
                }
                else
                {
                    return 0;
                }
            }
        }

        public double lowest
        {
            get
            {
                if (points.Count <= 0)
                    return 0;

                double lowest = points.Min(cp =>
                {
                    return Math.Min(cp.beginValue, cp.endValue);
                });
                if (!lowest.Equals(Double.NaN))
                {
                    return lowest;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
