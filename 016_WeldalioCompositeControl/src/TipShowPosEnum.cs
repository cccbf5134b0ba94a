namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Where MessageTipWindowShow.GlobalTipShow puts its tip: the screen's work-area corner, or over the window the
    /// user works in (the formula editor's).
    /// </summary>
    public enum TipShowPosEnum
    {
        Default = 0,
        ShowOnEditor = 1,
    }
}
