namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A trend chart group whose main pane's data handler is made by the given factory (002's mini chart group in its
    /// intraday playback mode).
    /// </summary>
    public interface ICreateTrendDataHandler
    {
        CreateDataHandlerDelegate CreateTrendDataHandler { set; }
    }
}
