/*
 * Holds the candles for candle series together with the stick geometry that lays them out. In
 * american_candle_series each point takes a slot of stick_width + stick_interval pixels, by
 * default 2 and 1, so point i starts at i * 3 after the canvas margin. is_empty is true when there
 * are no points.
 */
using System.Collections.Generic;
using Weldalio.Sdk;


namespace Module.Charting
{
    /// <summary>
    /// 蜡烛图序列数据
    /// </summary>
    public class candle_series_data : ISeriesData
    {
        private double m_stick_width = 2;
        private double m_stick_interval = 1;

        /// <summary>
        /// 一个集合，其元素为蜡烛图的点
        /// </summary>
        public List<candle_point> points = new List<candle_point>();
        /// <summary>
        /// 是否为空
        /// </summary>
        public bool is_empty
        {
            get { return points.Count == 0; }
            
        }
        /// <summary>
        /// 柱体的宽度
        /// </summary>
        public double stick_width
        {
            get
            {
                return m_stick_width;
            }
            // The setter stores any value; the series divide the plot width by the slot sum, so
            // that sum must stay positive.
            set
            {
                m_stick_width = value;
            }
        }
        /// <summary>
        /// 表示相邻柱体之间的间距
        /// </summary>
        public double stick_interval
        {
            get
            {
                return m_stick_interval;
            }
            set
            {
                m_stick_interval = value;
            }
        }
    }
}
