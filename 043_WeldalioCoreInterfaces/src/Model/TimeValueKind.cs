namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// How an end of a time range was given: a time stamp, a date, an offset or a count.
    /// </summary>
    public enum TimeValueKind
    {
        Unknown = 0,
        Time,
        DateTime,
        NegativeOffset,
        OffsetCount,
        Count,
        Absolute,
        ReleatedOffset,
        V2Time
    }
}
