/*
 * Defines a data point with four values and a time, plus a series-data container that holds a list
 * of these points along with bar width and spacing values. A point made with the parameterless
 * constructor has all four values at 0 and the time set to DateTime.Now. is_empty reports an empty
 * point list.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.Charting {
    public class main_column_point : i_series_point {
        public double   r1_value;
        public double   r2_value;
        public double   r3_value;
        public double   r4_value;
        public DateTime date_time;

        public main_column_point() {
            r1_value = 0;
            r2_value = 0;
            r3_value = 0;
            r4_value = 0;
            date_time = DateTime.Now;
        }

        public main_column_point( double r1_value, double r2_value, double r3_value, double r4_value, DateTime date_time ) {
            this.r1_value = r1_value;
            this.r2_value = r2_value;
            this.r3_value = r3_value;
            this.r4_value = r4_value;
            this.date_time = date_time;
        }

        public object user_data { get; set; }
    }
    public class main_column_series_data : ISeriesData {
        public List< main_column_point >   points = new List< main_column_point >();
        /// <summary>
        /// The bar width and gap default to 5 and 2.
        /// </summary>
        double m_stick_width    = 5;
        double m_stick_interval = 2;

        public bool is_empty {
            get {
                return points.Count == 0;
            }
        }

        public double stick_width {
            get {
                return m_stick_width;
            }

            set {
                m_stick_width = value;
            }
        }

        public double stick_interval {
            get {
                return m_stick_interval;
            }

            set {
                m_stick_interval = value;
            }
        }
    }
}
