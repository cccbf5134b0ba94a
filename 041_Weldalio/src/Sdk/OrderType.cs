namespace Weldalio.Sdk
{
    /// <summary>
    /// Explicit values keep the numeric codes stable.
    /// </summary>
    public enum OrderType
    {
        Normal = 0,
        Condition = 1
    }
}
