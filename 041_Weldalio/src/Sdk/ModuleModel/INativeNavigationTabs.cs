namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A page's second-level tabs that the navigation hooks read and restore by key: the key of the
    /// selected tab, and selecting a tab by its key (false when no tab has it or the selection was
    /// refused).
    /// </summary>
    public interface INativeNavigationTabs
    {
        string SelectedNavigationKey { get; }

        bool SelectNavigationKey(string key);
    }
}
