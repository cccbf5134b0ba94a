/*
 * Holds data for a column series: main_column_point carries four values, r1_value to r4_value,
 * with a date, and main_column_series_data collects the points together with a bar width and gap.
 */
using System;
using System.Collections.Generic;
using Weldalio.UI;
using System.Windows;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class main_column_point : i_series_point
    {
        public double r1_value;
        public double r2_value;
        public double r3_value;
        public double r4_value;
        public DateTime date_time;
        /// <summary>
        /// Default point: all four values 0 and the date set to the current time.
        /// </summary>
        public main_column_point()
        {
            r1_value = 0;
            r2_value = 0;
            r3_value = 0;
            r4_value = 0;
            date_time = System.DateTime.Now;
        }
        public main_column_point(double r1_value, double r2_value, double r3_value
            , double r4_value, DateTime date_time)
        {
            this.r1_value = r1_value;
            this.r2_value = r2_value;
            this.r3_value = r3_value;
            this.r4_value = r4_value;
            this.date_time = date_time;
        }

        public object user_data { get; set; }
    }
    public class main_column_series_data : ISeriesData
    {
        public List<main_column_point> points = new List<main_column_point>();

        /// <summary>
        /// True when the list holds no points.
        /// </summary>
        public bool is_empty
        {
            get { return points.Count == 0; }
        }

        /// <summary>
        /// Bar width and gap default to 5 and 2 pixels until a caller sets other sizes.
        /// </summary>
        private double m_stick_width = 5;
        public double stick_width { get { return m_stick_width; } set { m_stick_width = value; } }

        private double m_stick_interval = 2;
        public double stick_interval { get { return m_stick_interval; } set { m_stick_interval = value; } }
    }

}
