namespace Weldalio.Sdk
{
    /// <summary>
    /// Where a strategy's stocks come from: a block or a local list.
    /// </summary>
    public enum StratrgyType
    {
        Block = 0,
        Local = 1,
    }
}
