namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A module the ModuleHost can register by type, without a MEF export.
    /// </summary>
    public interface IModule
    {
        ModuleKey key { get; }

        string WidgetKey { get; }
    }
}
