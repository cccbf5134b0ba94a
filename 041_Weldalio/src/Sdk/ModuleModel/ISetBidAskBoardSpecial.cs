namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Marks a bid/ask board (NewBidAskBoardWidget, NewBidAskBoardMTPlugin) as the special board a
    /// page may configure; no caller reads a member through it.
    /// </summary>
    public interface ISetBidAskBoardSpecial
    {
    }
}
