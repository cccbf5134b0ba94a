using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// A menu entry that is one of several options that can be on at the same time: a click
    /// checks or unchecks it (its Checked/Unchecked events and IsChecked carry the state).
    /// </summary>
    public class MultipleSelectMenuItem : MenuItem
    {
        public MultipleSelectMenuItem()
        {
            IsCheckable = true;
        }
    }
}
