namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// A header plot (histogram, graph) that redraws from the summary data.
    /// </summary>
    public interface IGridHeaderReplot
    {
        void Replot();
    }
}
