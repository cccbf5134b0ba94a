/*
 * Holds the points of the auction polyline, with a lead-price list and the is_index and has_lead
 * flags carried alongside for drawing code. Stick width and interval default to 5 and 2 and are
 * plain stored values.
 */
using System.Collections.Generic;
using Weldalio.Sdk;


namespace Weldalio.Widgets
{
    /// <summary>
    /// 集合竞价量数据列表
    /// </summary>
    public class acuction_series_data : ISeriesData
    {
        public List<polyline_point> points = new List<polyline_point>();
        /// <summary>An index's lead-price line over the auction (108's trend packs fill it), drawn while is_index and has_lead.</summary>
        public List<polyline_point> pointsLeadPrice = new List<polyline_point>();
        public bool is_index;
        public bool has_lead;
        private double m_stick_width = 5;
        private double m_stick_interval = 2;
        /// <summary>
        /// Checks only points, so data holding only lead-price points still counts as empty.
        /// </summary>
        public bool is_empty
        {
            get { return points.Count == 0; }
            
        }

        public double stick_width
        {
            get
            {
                return m_stick_width;
            }
            set
            {
                m_stick_width = value;
            }
        }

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
