namespace Weldalio.PPC
{
    /// <summary>
    /// What a push strategy asks the channel's host for (PersonalizedPushChannel.CallStrategy).
    /// </summary>
    public enum CallStrategyEnmu
    {
        /// <summary>
        /// The signed-in user, as a PrincipalData in JSON.
        /// </summary>
        GetPrincipalInfo,
    }
}
