namespace Weldalio.Sdk
{
    /// <summary>
    /// The functions a share code (HuaCode) names in its header's Function, by their names there.
    /// </summary>
    public enum HRemoteFuctions
    {
        /// <summary>A block's stocks shared (Controls.BlockShareWindow).</summary>
        BlockShare,
    }
}
