namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// What an item of the quotation page's left list shows.
    /// </summary>
    public enum LeftItemStyle
    {
        Default,
        TimeShareChars,
        KLineChars,
        industry,
        PE,
        IncomingFolw,
    }
}
