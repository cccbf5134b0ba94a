namespace Weldalio.Widgets
{
    /// <summary>
    /// Order of the full-speed tick rows. It picks the edge row for the tip offset and the sell or
    /// buy labels. The member name "discending" is used as it is spelled.
    /// </summary>
    public enum Index_sorting
    {
        ascending,
        discending,
        /// <summary>089's new bid/ask board's name for ascending.</summary>
        Ascending = ascending,
        /// <summary>108's new bid/ask board widget's name for ascending (the plug-in's Ascending in the same place).</summary>
        from_top_to_bottom = ascending,
    }
}
