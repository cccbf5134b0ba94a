namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// What a full-screen navigation entry shows (BarInformation.ScreenStyle): the market
    /// analysis view or a security grid. No file gives the numbers (in order, from 0).
    /// </summary>
    public enum FullScreenStyle
    {
        DataAnalysis,
        SecurityGrid,
    }
}
