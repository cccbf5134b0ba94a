/*
 * Pairs a value string with the theme brush key for its foreground; event_color_convert reads the
 * key, and ToString returns the value.
 */
using System;

namespace Weldalio.Widgets
{
    public class ChartItemDataValue
    {
        public String m_value; //数值
        public String foreground_key;


        public ChartItemDataValue(String value, String brushkey)
        {
            this.m_value = value;
            this.foreground_key = brushkey;
        }

        public override String ToString()
        {
            return m_value.ToString();
        }
    }

}
