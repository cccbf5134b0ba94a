namespace Weldalio.Sdk
{
    /// <summary>
    /// Outcome of an update prompt: update now, later, or the result of the attempt.
    /// </summary>
    internal enum UpdateStatues
    {
        Now = 0,
        Later = 1,
        Success = 2,
        Failed = 3,
    }
}
