namespace Weldalio.Interface
{
    /// <summary>
    /// The option ranking grid: it sorts by running its own filter again (OnFilterChanged), which the
    /// grid's sort function asks of it instead of a host refresh.
    /// </summary>
    public interface IOptionRankSecurityInterface
    {
        void OnFilterChanged();
    }
}
