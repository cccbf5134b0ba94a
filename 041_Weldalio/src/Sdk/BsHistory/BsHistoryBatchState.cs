namespace Weldalio.Sdk.BsHistory
{
    /// <summary>
    /// State of a BS history batch. Duplicate and Invalid are outcomes other than success.
    /// </summary>
    enum BsHistoryBatchState
    {
        Waiting,
        Complete,
        Duplicate,
        Invalid
    }
}
