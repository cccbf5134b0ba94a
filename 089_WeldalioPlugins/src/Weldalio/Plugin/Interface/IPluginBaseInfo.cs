namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// The points a plug-in costs, shown in a floating plug-in's header.
    /// </summary>
    public interface IPluginBaseInfo
    {
        int PluginCost { get; }
    }
}
