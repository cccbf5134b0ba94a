/*
 * Holds the discrete markers and their slot sizes, and looks up or assigns url strings by date.
 * Lookups match DateTime exactly and stop at the first hit, while the two fill methods update
 * every matching point. The trend fill also gives the url to points at fixed times of day when the
 * given time falls in set ranges around them.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class discrete_series_data : ISeriesData
    {
        public List<discrete_point> points = new List<discrete_point>();

        private double m_stick_width = 5.0;

        private double m_stick_interval = 2.0;

        public bool is_empty
        {
            get
            {
                return points.Count == 0;
            }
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

        /// <summary>
        /// Returns true and sets url from the first point whose date equals t exactly; when nothing
        /// matches, url is left as passed.
        /// </summary>
        public bool to_find_url(DateTime t, ref string url)
        {
            if (!is_empty)
            {
                foreach (discrete_point point in points)
                {
                    if (t == point.date_time)
                    {
                        url = point.url;
                        return true;
                    }
                }
            }
            return false;
        }

        public bool to_find_time(DateTime t)
        {
            if (!is_empty)
            {
                foreach (discrete_point point in points)
                {
                    if (t == point.date_time)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Assigns url to every point dated exactly t, so duplicates all change.
        /// </summary>
        public void fill_candle_detaildata(DateTime t, string url)
        {
            if (is_empty)
            {
                return;
            }
            foreach (discrete_point point in points)
            {
                if (t == point.date_time)
                {
                    point.url = url;
                }
            }
        }

        /// <summary>
        /// An exact date match comes first; otherwise only the hours and minutes of t are compared,
        /// ignoring the date. A 9:30 point takes url for any t before 9:30, an 11:30 point for t
        /// from 11:30 through 12:59, and a 15:00 point for any t after 15:00. For example, t at
        /// 12:15 updates the 11:30 point.
        /// </summary>
        public void fill_trend_detaildata(DateTime t, string url)
        {
            if (is_empty)
            {
                return;
            }
            foreach (discrete_point point in points)
            {
                if (t == point.date_time)
                {
                    point.url = url;
                }
                else if (point.date_time.Hour == 9 && point.date_time.Minute == 30)
                {
                    if (t.Hour < point.date_time.Hour || (t.Hour == point.date_time.Hour && t.Minute < point.date_time.Minute))
                    {
                        point.url = url;
                    }
                }
                else if (point.date_time.Hour == 11 && point.date_time.Minute == 30)
                {
                    if ((t.Hour == 11 && t.Minute >= 30 && t.Minute <= 59) || (t.Hour == 12 && t.Minute >= 0 && t.Minute <= 59))
                    {
                        point.url = url;
                    }
                }
                else if (point.date_time.Hour == 15 && point.date_time.Minute == 0 && (t.Hour > point.date_time.Hour || (t.Hour == point.date_time.Hour && t.Minute > point.date_time.Minute)))
                {
                    point.url = url;
                }
            }
        }
    }
}
