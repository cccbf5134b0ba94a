namespace Weldalio.Plugins
{
    /// <summary>
    /// The boards the industry and concept rankings list; each value is the id of the block whose
    /// sorted members are requested (Blocks.hy_index_bk and Blocks.gn_index_bk).
    /// </summary>
    public enum IndustryAndConcept
    {
        Industry = 52831,
        Concept = 52830,
    }
}
