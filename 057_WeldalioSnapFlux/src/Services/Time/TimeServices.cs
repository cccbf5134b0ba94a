namespace Weldalio.SnapFlux.Services.Time
{
    // The time services that KLineTranscoder takes (both optional; nothing calls a member of them,
    // so they declare none) and the result of its time-point check.

    /// <summary>Decides whether a candle time may be added after the last one.</summary>
    public interface IGetCanAddTimeManager
    {
    }

    /// <summary>Checks a time point against the market's sessions.</summary>
    public interface ITimeValidator
    {
    }

    /// <summary>A new candle time: a new bar, the current bar again, or out of order.</summary>
    public enum AddTimeResult
    {
        Add,
        Overlay,
        Error,
    }
}
