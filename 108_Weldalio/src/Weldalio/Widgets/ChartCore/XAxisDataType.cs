namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// What the X values are: times (Unix milliseconds) or plain numbers.
    /// </summary>
    public enum XAxisDataType
    {
        DateTime,
        Number
    }
}
