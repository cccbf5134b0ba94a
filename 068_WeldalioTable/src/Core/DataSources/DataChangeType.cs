namespace Weldalio.Table.Core.DataSources
{
    /// <summary>
    /// How a table's rows changed: rows added or modified (with their new data), removed, or the
    /// whole source reloaded.
    /// </summary>
    public enum DataChangeType
    {
        Add,
        Modify,
        Remove,
        Reset,
    }
}
