namespace Weldalio.Widgets
{
    /// <summary>
    /// The order in which FuturesBidAskBoardWidget numbers one side of its board: the bid side counts its levels
    /// up from 1, the ask side down to 1 (as the bid/ask boards' own index_sorting does).
    /// </summary>
    public enum IndexSort
    {
        ascending,
        discending,
    }
}
