namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A page that finishes its set-up once it stands in its window (the parent window's events are
    /// only reachable then). Returns whether the page shows in a window of its own ("window").
    /// </summary>
    public interface IPreviewloaded
    {
        bool preview_loaded();
    }
}
