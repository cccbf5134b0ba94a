namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// What a full-screen navigation entry shows (BarInformation.ScreenStyle): the market
    /// analysis view or a security grid.
    /// </summary>
    public enum FullScreenStyle
    {
        DataAnalysis,
        SecurityGrid,
    }
}
