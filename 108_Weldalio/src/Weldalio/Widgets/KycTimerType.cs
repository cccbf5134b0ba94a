namespace Weldalio.Widgets
{
    /// <summary>
    /// The KYC timers KycTimerHandler keeps, one per kind.
    /// </summary>
    public enum KycTimerType
    {
        Calculator = 0,
        SecurityList = 1
    }
}
