/*
 * Carries a result as independent settable flags, counts and text, with no logic tying them
 * together, so nothing stops combinations such as Success and TimedOut both being true.
 */
namespace Weldalio.Sdk;

public sealed class BsHistoryManualRefreshResult
{
    public bool RequestSent { get; set; }
    public bool Success { get; set; }
    public bool TimedOut { get; set; }
    public bool Late { get; set; }
    public bool Busy { get; set; }
    public bool DiskSucceeded { get; set; }
    public bool Partial { get; set; }
    /// <summary>
    /// Every count starts at zero, so a count that was never set looks the same as a real zero.
    /// </summary>
    public int MissingCount { get; set; }
    public int AccumulatedCount { get; set; }
    public BsHistoryRepairSource Source { get; set; }
    /// <summary>
    /// Both strings start empty rather than null, so readers need no null check unless a caller
    /// assigns null.
    /// </summary>
    public string Message { get; set; } = string.Empty;
    public string FailureReason { get; set; } = string.Empty;
    public int RecordCount { get; set; }
    public int SecurityCount { get; set; }
    public int DateGroupCount { get; set; }
    public int RemovedCount { get; set; }
    public int UpdatedCount { get; set; }
    public int AddedCount { get; set; }
    public int SuccessfulFileCount { get; set; }
    public int FailedFileCount { get; set; }
    public int SpecialPurgedCount { get; set; }
    public int SpecialPurgedFileCount { get; set; }
}
