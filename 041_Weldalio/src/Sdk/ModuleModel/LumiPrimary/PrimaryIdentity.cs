namespace Weldalio.Sdk.ModuleModel.LumiPrimary
{
    /// <summary>
    /// A read-only copy of the signed-in account as the primary product knows it.
    /// </summary>
    public sealed class PrimaryIdentity
    {
        /// <summary>
        /// Grows with every sign-in change; a credential is valid only for its own epoch.
        /// </summary>
        public long AccountEpoch { get; set; }

        /// <summary>
        /// "login-required", "switching" or "ready".
        /// </summary>
        public string Status { get; set; }

        public string AccountId { get; set; }

        /// <summary>
        /// False when the account turned the host off; null when it is on.
        /// </summary>
        public bool? LumiEnabled { get; set; }
    }
}
