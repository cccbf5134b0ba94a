namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// An indicator pane's data as chart functions read it: its value axis.
    /// </summary>
    public interface IIndicatorOuterDataProvider
    {
        NumericAxis GetYAxis();

        double GetYValueByMouseY(double MouseY);

        bool GetMouseYbyYValue(double YValue, out double mouseY);

        string GetDigit();
    }
}
