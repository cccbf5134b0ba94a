// TrendAndMaPack's overlay records: the part of the pack that was not shipped with 108, written from the callers in
// TrendAndMaPack.cs and its partials (051's Module.Charting copy is the guide) (README, issue 26 w7a).
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack
    {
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
            public Subscriptor sub;
            public Label slabel;
            public double base_value;
            public Dictionary<string, double> over_mulity_date_basevalue = new Dictionary<string, double>();
            public int color_index = -1;
        }

        public bool IsNeedCollectData { get; set; }
    }
}
