/*
 * Orders polyline_point values by date_time, earliest first, as an IComparer for sorting and
 * searching.
 */
using System.Collections.Generic;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using Weldalio.UI;
using Weldalio.Widgets;
using System.Windows.Threading;
using System.Security.Cryptography;

namespace Weldalio.Widgets
{
    public class polyline_point_date_compare : IComparer<polyline_point>
    {
        #region IComparer<polyline_point> 成员

        /// <summary>
        /// Ticks are compared rather than subtracted, so the result is only -1, 0 or 1 and no
        /// long-to-int overflow occurs.
        /// </summary>
        public int Compare(polyline_point x, polyline_point y)
        { 
            long temp_x = x.date_time.Ticks;
            long temp_y = y.date_time.Ticks;
            
            if (temp_x > temp_y)
            {
                return 1;
            }
            else if (temp_x < temp_y)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
