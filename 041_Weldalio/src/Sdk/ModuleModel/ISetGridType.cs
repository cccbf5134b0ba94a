namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Which limit-up list a limit-up grid shows (101's LimitUpperGridWidget; 076's yesterday-limit-up
    /// page sets one on each of its three grids): the widget's kinds in the order it first names them;
    /// the page's names for the same lists stand beside them, then its run of two boards.
    /// </summary>
    public enum LimitUpperType
    {
        TodayLimit,
        BreakLimit,
        Yestoday,
        Consect2Board,
        /// <summary>昨日涨停个股: yesterday's limit-ups.</summary>
        YestardayUpper = Yestoday,
        /// <summary>今日涨停个股: today's limit-ups.</summary>
        AllUpper = TodayLimit,
    }

    /// <summary>
    /// A grid whose limit-up list is chosen by its page.
    /// </summary>
    public interface ISetGridType
    {
        LimitUpperType limitUpperType { get; set; }
    }
}
