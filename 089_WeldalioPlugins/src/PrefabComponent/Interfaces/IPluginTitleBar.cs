namespace PrefabComponent.Interfaces
{
    /// <summary>
    /// A plug-in title bar that reads its bound texts again (after a language change).
    /// </summary>
    public interface IPluginTitleBar
    {
        void UpdateTarget();
    }
}
