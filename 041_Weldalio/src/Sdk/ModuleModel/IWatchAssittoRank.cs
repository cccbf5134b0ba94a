namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A watch-assist list placed in the ranking page, which tells it so.
    /// </summary>
    public interface IWatchAssittoRank
    {
        bool Isrank { set; }
    }
}
