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
        AutoShow, // 从全部画线工具弹窗选中工具后各图表的状态（无文件给出其值：取下一个）
        // 063's interval statistics tools step through these while a range is drawn.
        StartOneCreate,
        AfterOneClicked,
        AfterOneCreated,
        StartTwoCreate,
        NotCreate,
    }
}
