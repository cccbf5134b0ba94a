namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Drawing progress for a drawline, from no drawing through placing extra points to finished
    /// and selected.
    /// </summary>
    public enum DrawLineState
    {
        None,
        ButtonClickNotStart,//準備畫線"Prepare to draw"
        Drawing,
        DrawingThirdPoint,
        DrawingFourthPoint,
        OverAndSelected,
    }
}
