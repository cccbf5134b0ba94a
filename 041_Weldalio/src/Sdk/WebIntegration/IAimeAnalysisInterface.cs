namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// A page object that takes a chart image for the AI analysis page (089's AIME plug-in hands it
    /// over through the browser's dispatchers): whether the page registered for it, and the hand-over.
    /// </summary>
    public interface IAimeAnalysisInterface
    {
        bool IsAimeEventRegistered();

        void AimeAnalysisCallback(string imageUrl, string queryText, bool isCircled = true);
    }
}
