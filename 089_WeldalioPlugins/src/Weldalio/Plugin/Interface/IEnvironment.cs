namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// A plug-in's string table: the text shown for a resource key in the current UI language.
    /// </summary>
    public interface IEnvironment
    {
        string this[string key] { get; }
    }
}
