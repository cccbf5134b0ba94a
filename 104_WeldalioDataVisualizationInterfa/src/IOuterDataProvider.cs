namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The data a chart function reads from its chart group: the trend, candle or tick collection
    /// that is set (at most one is expected), and the indicator collection.
    /// </summary>
    public interface IOuterDataProvider
    {
        ITrendOuterDataProvider trendDataCollection { get; set; }

        ICandleOuterDataProvider candleDataCollection { get; set; }

        ITickOuterDataProvider tickDataCollection { get; set; }

        IIndicatorOuterDataProvider indicatorCollection { get; set; }

        IBaseOuterDataProvider CurDataCollection { get; }

        bool IsTrend { get; }

        bool IsCandle { get; }

        bool IsTick { get; }

        // 063's measuring tool and position line read the collections under these names.
        ICandleOuterDataProvider CandleDataCollection { get; }

        ITrendOuterDataProvider TrendDataCollection { get; }

        IIndicatorOuterDataProvider IndicatorCollection { get; }
    }
}
