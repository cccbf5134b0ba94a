namespace Weldalio.Widgets.NewSecurityGrid
{
    /// <summary>
    /// Why a paint grid asks for its securities again: a scroll bar move lets a grid with its
    /// whole list cached answer from the cache.
    /// </summary>
    public enum SecuritiesRequestSource
    {
        NotSpecified,
        ScrollBarChanged,
    }
}
