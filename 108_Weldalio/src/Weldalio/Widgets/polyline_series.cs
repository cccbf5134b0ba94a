using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class polyline_point : i_series_point
    {
        public double value;
        public DateTime date_time;
        public polyline_point()
        {
            value = 0;
        }
        public polyline_point(double value, DateTime date_time)
        {
            this.value = value;
            this.date_time = date_time;
        }
        public object user_data
        {
            get;
            set;
        }
    }

    public class polyline_series_data : ISeriesData
    {

        public List<polyline_point> points = new List<polyline_point>();
        public bool is_empty
        {
            get { return points.Count == 0; }
        }
        public bool IsMutilSeriesData;
        private double m_stick_width = 5;
        public double stick_width
        {
            set { m_stick_width = value; }
            get { return m_stick_width; }
        }
        private double m_stick_interval = 2;
        public double stick_interval
        {
            set { m_stick_interval = value; }
            get { return m_stick_interval; }
        }
        public double highest
        {
            // NaN values count as 0, so the result is never below 0 when NaN is present; an empty
            // list gives 0.
            get { return points.Count > 0 ? points.Max(cp => double.IsNaN(cp.value) ? 0 : cp.value) : 0; }
        }
        public double lowest
        {
            get
            {
                // NaN is mapped to MaxValue so it never wins; if all values are NaN the result
                // falls back to 0.
                double t = points.Count > 0 ? points.Min(cp => double.IsNaN(cp.value) ? double.MaxValue : cp.value) : 0;
                if (t == double.MaxValue)
                {
                    t = 0;
                }
                return t;
            }
        }
        /// <summary>
        /// Appends into data_1 and returns that same object, so the left operand is changed in
        /// place, not copied.
        /// </summary>
        public static polyline_series_data operator +(polyline_series_data data_1, polyline_series_data data_2)
        {
            foreach (var p in data_2.points)
            {
                data_1.points.Add(p);
            }
            return data_1;
        }

        public double start_position = double.NaN;

    }

    public class big_trade_polyline_series_data : polyline_series_data
    {
    }
}
