namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>What the k-line keeps between openings, as a page sets it (Util dispatcher's getKLineInfo).</summary>
    public enum K_LINE_KEEPER_TYPE
    {
        NOT_KEEP = 0,
        LAST_SELECTED_BLOCK = 1,
    }
}
