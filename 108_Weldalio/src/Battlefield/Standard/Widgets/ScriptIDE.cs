using System.Windows.Controls;
using System.Windows.Media;

namespace Battlefield.Standard.Widgets
{
    /// <summary>
    /// The script box under a chart (Chart docks it at the bottom, 128 high): a plain multi-line
    /// editor for the chart's script, in a fixed-width font, taking returns and tabs, scrolling
    /// both ways.
    /// </summary>
    internal class ScriptIDE : TextBox
    {
        public ScriptIDE()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            TextWrapping = System.Windows.TextWrapping.NoWrap;
            FontFamily = new FontFamily("Consolas");
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }
}
