using System;
using System.Windows;

namespace Weldalio.Widgets {
    /// <summary>
    /// One cell value paired with the resource key of its text brush, so the view can recolor it
    /// when the theme changes.
    /// </summary>
    public class BigTradeItemDataValue {
        public String m_value;
        public String foreground_key;

        public BigTradeItemDataValue(String value, String brushkey) {
            m_value = value;
            foreground_key = brushkey;
        }

        /// <summary>
        /// The display text is m_value itself, so a null value makes ToString throw.
        /// </summary>
        public override String ToString() {
            return m_value.ToString();
        }
    }

    /// <summary>
    /// One row of the history list. ToString returns the time rather than the value, so anything
    /// that falls back to ToString shows the time.
    /// </summary>
    public class BigTradeRowValue {
        public String m_value;
        public String mark_key;
        public String foreground_key;
        public Thickness thickness;
        public String time;
        public Double fontkey;

        public BigTradeRowValue(String value, String markkey, Thickness ness, String brushkey, String _time, Double _fontkey) {
            m_value = value;
            mark_key = markkey;
            thickness = ness;
            foreground_key = brushkey;
            time = _time;
            fontkey = _fontkey;
        }

        public override String ToString() {
            return time.ToString();
        }
    }
}
