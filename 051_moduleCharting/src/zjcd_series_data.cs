/*
 * Carries the points and bar geometry for zjcd_series; each bar slot spans width plus gap, 5 + 2 =
 * 7 by default.
 */
using System.Collections.Generic;

namespace Module.Charting
{
   public class zjcd_series_data : ISeriesData
    {
        // 是否没有数据
        public bool is_empty 
        {
            get
            {
                // Only an empty list counts; a list of non-buy points is not empty, yet draws
                // nothing.
                return points.Count == 0;
            }
        }

        // 柱子宽度
        public double stick_width
        {
            get { return m_stick_width; }
            set { m_stick_width = value; }
        }

        // 柱子相对柱子的间隔宽度
        public double stick_interval
        {
            get { return m_stick_interval; }
            set { m_stick_interval = value; }
        }

       
        public List<zjcd_point> points  = new List<zjcd_point>();

        double m_stick_width = 5;

        double m_stick_interval = 2;
    }
}
