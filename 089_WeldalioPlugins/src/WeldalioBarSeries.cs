using OxyPlot.Series;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The bars of the plug-ins' charts (values on a WeldalioLinearAxis, one bar per label of a
    /// WeldalioCategoryAxis), drawn without an outline; BuildResultTool hands its values to the assistant.
    /// </summary>
    public class WeldalioBarSeries : BarSeries
    {
        public WeldalioBarSeries()
        {
            StrokeThickness = 0;
        }
    }
}
