// TrendAndMaPack's overlay records, which TrendAndMaPack.cs and its partials use (as 051's Module.Charting
// copy does).
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack
    {
        /// <summary>
        /// An overlaid security's range over the trend: the overlay axis' max and min, and the day's high,
        /// low and previous close (NaN until known), as in 051's TrendAndMaPack.MulityReplies. (TrendAndMaPack.DataReceived names it linse_info)
        /// </summary>
        internal class lap_info
        {
            public double lap_max = double.NaN;
            public double lap_min = double.NaN;
            public double high = double.NaN;
            public double low = double.NaN;
            public double pre = double.NaN;
        }

        /// <summary>Handles one push of an overlaid security on the UI thread (TrendAndMaPack.DataReceived).</summary>
        partial void data_received_cb_extend1(DataPushJob push_job, DataResponse data1, bool is_auction);

        /// <summary>
        /// An overlay push handed from the push thread to the UI thread: Run runs the pack's handling of
        /// it there, with whether it came in the auction.
        /// </summary>
        private class OverlapPushCall
        {
            public DataPushJob push_job;
            public TrendAndMaPack owner_pack;
            public DataResponse data1;
            public bool is_auction;

            public void Run()
            {
                owner_pack.data_received_cb_extend1(push_job, data1, is_auction);
            }
        }

        /// <summary>What an overlay's trend reply and its pushes are handled with: the security, the chart's times, its range and its line's data.</summary>
        private class OverlapUserData
        {
            public code_to_name ctn;
            public List<System.DateTime> date_times;
            public lap_info linfo;
            public polyline_series_data series_data;
        }

        /// <summary>An overlaid security's line on the trend chart, with the base value its percentages start from.</summary>
        public class linse_series_to_security
        {
            public linse_series_to_security(Security se, polyline_series seri, double base_va, string na)
            {
                security = se;
                series = seri;
                base_value = base_va;
                name = na;
            }

            public Security security;
            public string name;
            public polyline_series series;
            public double base_value;
        }

        /// <summary>An overlaid security: its name, line, feed, label and the base value of each day drawn.</summary>
        public class code_to_name
        {
            public code_to_name(Security se, string name)
            {
                _se = se;
                _name = name;
            }

            public Security _se;
            public string _name;
            public polyline_series data;
            public Weldalio.Core.Protocols.DataPushJob sub;
            public Label slabel;
            public double base_value;
            public Dictionary<string, double> over_mulity_date_basevalue = new Dictionary<string, double>();
            public int color_index = -1;
        }

        public bool IsNeedCollectData { get; set; }
    }
}
