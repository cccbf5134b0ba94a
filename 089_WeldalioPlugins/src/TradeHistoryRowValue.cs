/*
 * A trade-grid cell that carries text, a time, an arrow drawing key and an arrow brush key.
 * TradeSeries draws the text in the arrow brush and adds the arrow only when the key is non-empty.
 * ToString returns the time, not the displayed text.
 */
using System.Windows;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Plugins
{
    public class TradeHistoryRowValue
    {
        public string m_value;
        public string ArrowResourceKey;
        public string ArrowBrushKey;
        public Thickness thickness;
        public string time;

        public WidgetMode mode;

        public TradeHistoryRowValue(string value,string _time, string markkey, Thickness ness, string brushkey)
        {
            m_value = value;
            time = _time;
            ArrowResourceKey = markkey;
            thickness = ness;
            ArrowBrushKey= brushkey;


        }

        public override string ToString()
        {
            return time.ToString();
        }
    }
}
