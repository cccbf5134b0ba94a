namespace Weldalio.Widgets.ChartCore
{
    public enum DownsamplingMethod
    {
        /// <summary>
        /// Every n-th point, the last point always kept.
        /// </summary>
        NthPoint
    }
}
