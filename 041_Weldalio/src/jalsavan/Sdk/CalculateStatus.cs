namespace Jalsavan.Sdk
{
    /// <summary>
    /// Where the data of a computed contract (a custom arbitrage combination) stands.
    /// </summary>
    public enum CalculateStatus
    {
        None,
        Calculating,
        Completed,
    }
}
