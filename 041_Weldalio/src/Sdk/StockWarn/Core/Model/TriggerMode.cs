namespace Weldalio.Sdk.StockWarn.Core.Model;

/// <summary>
/// The bits of a rule's trigger mode (ModeCodec's PopWindow 1, Alert 2, EarlyWaring 4, ContinuousMonit 8).
/// </summary>
public static class TriggerMode
{
    /// <summary>Keeps watching after a trigger instead of closing the rule.</summary>
    public const int Continuous = 8;
}
