namespace Weldalio
{
    /// <summary>
    /// The layer a chart visual is placed on (IChartCanvas.AdjustVisuals); VisualLevelManager ranks
    /// the layers it lists. It stands in the root namespace, as IMenuItem does: its users in the
    /// chart handlers, components and managers' namespaces all see it there. The members are the
    /// names the callers use: Default first, then VisualLevelManager's list in its
    /// order, then the others in name order.
    /// </summary>
    public enum VisualLevelType
    {
        Default,
        Axis,
        CrossLine,
        Candle,
        AfterVisual,
        Drag,
        CandleTitleInfo,
        TrendTitleInfo,
        MainCustomIndicatorVisual,
        Cursor,
        MiniCrossLine,
        ViceBrushes,
        ViceHorizontalLine,
        Indicator,
        ViceCustomIndicatorVisual,
        RightClickMenuVisual,
        AfterPlotDrawings,
        backgroundImage,
        FunctionComponentsMiddleRectangle,
        IndicatorCacheMainLineI2,
        LEVEL_16,
        Level6,
        OnDrawlineCanvas,
        Top,
    }
}
