namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// What the mouse drags on the candle time belt: nothing, the whole selection, or one of its two
    /// edge sliders.
    /// </summary>
    public enum CandleTimeBeltDragStatus
    {
        None,
        DragRect,
        DragLeftSlider,
        DragRightSlider,
    }
}
