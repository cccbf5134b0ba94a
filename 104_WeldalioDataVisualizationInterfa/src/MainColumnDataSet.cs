/*
 * Holds columns that each carry four values at one time, with an optional width and fill brush per
 * column. Clear only empties the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class MainColumnPonit
    {
        public DateTime date_time;
        public double r1_value;
        public double r2_value ;
        public double r3_value;
        public double r4_value;
        public Brush fillBrush;
        public double columnWidth = -1;
        /// <summary>
        /// fillBrush is not set here and stays null until assigned. columnWidth is -1 unless it is
        /// passed in.
        /// </summary>
        public MainColumnPonit(DateTime date_time, double r1_value, double r2_value,double r3_value, double r4_value, double columnWidth = -1)
        {
            this.r1_value = r1_value;
            this.r2_value = r2_value;
            this.r3_value = r3_value;
            this.r4_value = r4_value;
            this.date_time = date_time;
            this.columnWidth = columnWidth;
        }
    }

    public class MainColumnDataSet : SeriesDataSet
    {
        public List<MainColumnPonit> points = new List<MainColumnPonit>();

        public override void Clear()
        {
            points.Clear();
        }
    }
}
