namespace Weldalio.Core.Interfaces.Auth
{
    /// <summary>
    /// Holds the public key, session and passport used to build an auth packet.
    /// </summary>
    public interface IAuthToken
    {
        string BranchID { get; set; }

        IAuthPublicKey AuthPublicKey { get; set; }

        IAuthSession Info { get; set; }

        IAuthPassport AuthPassport { get; set; }

        string ProductValue { get; set; }

        string UserId { get; }

        /// <summary>
        /// Whether the signed-in account is a guest (AuthTokenV1 holds the rule).
        /// </summary>
        bool IsGuest { get; }

        /// <summary>
        /// Clears cached auth bytes so the next packet is built again.
        /// </summary>
        void ClearAuthBytes();

        /// <summary>
        /// The token whose bytes are packed is passed in, and it may differ from this instance.
        /// </summary>
        byte[] GetAuthPackBytes(IAuthToken user_token);
    }
}
