namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Drawing layer of a chart visual: a chart canvas draws higher layers over lower ones.
    /// </summary>
    public enum TrendCandleZIndexValue
    {
        Default,
        GRID,
        MIN_TREND,
        MIN_MA,
        MIN_AUCTION,
        MovingAverage150,
        AveragePrice,
        PolyLine,
        IndicatorLine,
        IndicatorsLine,
        IndicatorLayer,
        _8_SingleIndicator,
        EType_EMargin,
        CONSTKeyPriceLine,
        SelectedIntervalRect,
        TargetLineLayerIndex,
        Software,
        orderLineZIndexValue,
        CreateOrderLine,
        ConditionOrderLine,
        MouseOnPrice,
        TopIndex,
        Max,
    }
}
