namespace Product.B2B.EvriZo
{
    using Weldalio.NanoApps.LegacyPages;

    /// <summary>
    ///     启用的tab列表
    /// </summary>
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
