namespace Weldalio.UI.StandardWindows
{
    /// <summary>
    /// The pop-up windows' standard widths (BusinessWindow.WindowWidthKey). Small is the standard
    /// dialog's width (DialogWindow's MinWidth).
    /// </summary>
    public static class PopWindowWidthKeys
    {
        public const double Small = 320;
    }
}
