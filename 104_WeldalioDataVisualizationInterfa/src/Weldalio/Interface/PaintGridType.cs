namespace Weldalio.Interface
{
    /// <summary>
    /// The kind of security grid the paint-grid agent makes. The option boards name the grids by
    /// their use: the option watch board's list is the option watch grid, the option page's call and
    /// put grids (quotation page, single link) are the option page grid.
    /// </summary>
    public enum PaintGridType
    {
        BIGGRID = 0,
        OptionPageGrid = 1,
        OptionRankGrid = 2,
        OptionWatchGrid = 3,
        List = OptionWatchGrid,
        QuotationPage = OptionPageGrid,
        SingleLink = OptionPageGrid,
    }
}
