namespace Weldalio.DataModel.Business.Foundation
{
    /// <summary>
    /// Which security an analysis mini chart follows: the linked stock, its index, its industry
    /// block, its bond, a fixed security the user picked, or the block's candles.
    /// </summary>
    public enum AnalysisChartType
    {
        Stock,
        Index,
        Industry,
        Bond,
        Fixed,
        BlockCandle,
        /// <summary>The candles of the pinned security (076's favourites page's index charts).</summary>
        candle
    }
}
