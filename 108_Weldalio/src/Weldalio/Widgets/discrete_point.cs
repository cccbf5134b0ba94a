/*
 * Holds one marker for discrete_series: the date it is placed at, an associated url string and
 * free user_data. The parameterless constructor uses an empty url and the current time.
 */
using System;
using Weldalio.Sdk;
using System.Windows;

namespace Weldalio.Widgets
{
    public class discrete_point : i_series_point
    {
        public string url;

        public DateTime date_time;

        public discrete_point()
        {
            url = string.Empty;
            date_time = DateTime.Now;
        }

        public discrete_point(string url, DateTime date_time)
        {
            this.url = url;
            this.date_time = date_time;
        }

        

        public object user_data
        {
            get;
            set;
        }
    }
}
