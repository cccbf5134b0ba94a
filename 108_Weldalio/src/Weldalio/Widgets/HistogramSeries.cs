/*
 * Holds column chart points and the series container that derives vertical scale bounds from them.
 * Each column_point records a begin and an end value, a timestamp, optional bid_count_2_value and
 * ask_count_2_value amounts, open and close prices that stay NaN unless a constructor sets them,
 * and a title. column_series_data keeps the points in a list in insertion order. It computes its
 * maxima and minima from end_value, and get_auction_max also adds the ask/bid gap. stick_width and
 * stick_interval are plain settable layout numbers that default to 5 and 2.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// yeah, a column data
    /// </summary>
    public class column_point : i_series_point
    {
        #region properties
        public double begin_value;

        public double end_value;

        /// <summary>
        /// 敞口买方
        /// </summary>
        public double bid_count_2_value;

        /// <summary>
        /// 敞口卖方
        /// </summary>
        public double ask_count_2_value;

        public System.DateTime date_time;

        /// <summary>
        /// 拍板价格值
        /// </summary>
        public double close_price = double.NaN;

        public double open_price = double.NaN;

        public string title = string.Empty;

        public object user_data { get; set; }

        #endregion

        #region constructor
        /// <summary>
        /// Stamps the current local time through DateTime.Now, so the timestamp depends on when the
        /// point is built. Both prices stay NaN.
        /// </summary>
        public column_point()
        {
            begin_value = 0;
            end_value = 0;
            date_time = System.DateTime.Now;
            title = string.Empty;
        }

        public column_point(double begin_value, double end_value, System.DateTime date_time, string title = "")
        {
            this.begin_value = begin_value;
            this.end_value = end_value;
            this.date_time = date_time;
            this.title = title;
        }

        /// <summary>
        /// Leaves title at its string.Empty initializer and both prices at NaN, since only the
        /// count fields are added here.
        /// </summary>
        public column_point(double begin_value, double end_value, double bid_count_2_value, double ask_count_2_value, System.DateTime date_time)
        {
            this.begin_value = begin_value;
            this.end_value = end_value;
            this.date_time = date_time;
            this.bid_count_2_value = bid_count_2_value;
            this.ask_count_2_value = ask_count_2_value;
        }

        /// <summary>
        /// Sets close_price only, so open_price stays NaN. The next overload is the one that sets
        /// both prices.
        /// </summary>
        public column_point(double begin_value, double end_value, System.DateTime date_time, double close_price, string title = "")
        {
            this.begin_value = begin_value;
            this.end_value = end_value;
            this.date_time = date_time;
            this.title = title;
            this.close_price = close_price;
        }

        public column_point(double begin_value, double end_value, System.DateTime date_time, double open_price, double close_price, string title = "")
        {
            this.begin_value = begin_value;
            this.end_value = end_value;
            this.date_time = date_time;
            this.title = title;
            this.close_price = close_price;
            this.open_price = open_price;
        }
        #endregion
    }

    public class column_series_data : ISeriesData
    {
        #region properties
        public List<column_point> points = new List<column_point>();

        public bool is_index
        {
            get;
            set;
        }

        public bool is_empty
        {
            get
            {
                return points.Count == 0;
            }
        }

        /// <summary>
        /// The running maximum starts at 0, so an empty list or one whose end values are all at or
        /// below 0 returns 0. NaN end values never pass the &gt; test and are skipped. Example: end
        /// values -3, 7, 2 give 7, while -3, -1 give 0.
        /// </summary>
        public double get_max()
        {
            double max = 0;
            foreach (var p in points)
            {
                if (p.end_value > max)
                {
                    max = p.end_value;
                }
            }
            return max;
        }

        /// <summary>
        /// Unlike get_max, an empty list returns NaN here. Each point scores its end_value plus the
        /// absolute gap between its ask and bid counts, and the running maximum still starts at 0.
        /// Example: end 10, ask 4, bid 7 scores 10 + 3 = 13.
        /// </summary>
        public double get_auction_max()
        {
            if (points.Count <= 0)
            {
                return double.NaN;
            }
            double max = 0;
            foreach (var p in points)
            {
                double value = p.end_value + System.Math.Abs(p.ask_count_2_value - p.bid_count_2_value);
                if (value > max)
                {
                    max = value;
                }
            }
            return max;
        }

        private double m_stick_width = 5;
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

        private double m_stick_interval = 2;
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

        /// <summary>
        /// 获取线条最大值
        /// </summary>
        public double highest
        {
            get
            {
                if (points.Count <= 0)
                {
                    return 0;
                }
                // A NaN end value counts as 0, so NaN, -2, -5 yields 0 rather than -2.
                double max = points.Max(cp => double.IsNaN(cp.end_value) ? 0 : cp.end_value);
                if (!double.IsNaN(max))
                {
                    return max;
                }
                return 0;
            }
        }

        /// <summary>
        /// 获取线条最小值
        /// </summary>
        public double lowest
        {
            get
            {
                if (points.Count <= 0)
                {
                    return 0;
                }
                // A NaN end value maps to double.MaxValue so it can never be the minimum. Example:
                // NaN, 4, 9 gives 4, and all-NaN leaves MaxValue, which is then replaced by 0.
                double min = points.Min(cp => double.IsNaN(cp.end_value) ? double.MaxValue : cp.end_value);
                if (min == double.MaxValue)
                {
                    min = 0; //所有都是NAN 取0 for scale 
                }
                return min;
            }
        }
        #endregion
    }
}
