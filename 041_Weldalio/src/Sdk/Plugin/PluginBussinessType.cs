namespace Weldalio.Sdk.Plugin
{
    /// <summary>
    /// The business a plug-in serves, which a host page sets (the super trader page sets StockPad on
    /// its trade history) and the plug-in passes on in its trading-detail messages. The default, 0,
    /// is a plug-in on an ordinary page.
    /// </summary>
    public enum PluginBussinessType
    {
        StockPad = 1
    }

    /// <summary>
    /// A plug-in whose business type its host page sets.
    /// </summary>
    public interface IPluginBusinessTypeSettable
    {
        PluginBussinessType BusinessType { get; set; }
    }
}
