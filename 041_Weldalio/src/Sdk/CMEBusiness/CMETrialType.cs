namespace Weldalio.Sdk.CMEBusiness
{
    /// <summary>
    /// Result of a trial check. Error means the check failed, which is not the same as never having
    /// trialled.
    /// </summary>
    public enum CMETrialType
    {
        /// <summary>
        /// 已试用
        /// </summary>
        Trialed ,
        /// <summary>
        /// 未试用
        /// </summary>
        Untrialed ,
        /// <summary>
        /// 查询错误
        /// </summary>
        Error ,
        // The names the index-futures sub-page asks under: not yet trialled, and trialled with the trial over.
        NotTrialedYet = Untrialed,
        AlreadyTrialedAndInValid = Trialed
    }
}
