namespace Weldalio.Plugins
{
    public class SummaryRankMTSecureSettings
    {
    }
}
