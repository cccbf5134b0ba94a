namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    /// <summary>The time the warn engine runs by: wall-clock Now, and Unix seconds for debouncing.</summary>
    public interface IClock
    {
        System.DateTime Now { get; }

        long UnixSeconds { get; }
    }
}
