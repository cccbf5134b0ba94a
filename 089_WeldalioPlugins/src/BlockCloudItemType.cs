namespace Weldalio.Plugins
{
    /// <summary>
    /// Which blocks the block cloud shows: the Jalsavan indexes, the industries or the concepts.
    /// </summary>
    public enum BlockCloudItemType
    {
        JalsavanIndex,
        IndustryIndex,
        ConceptIndex
    }
}
